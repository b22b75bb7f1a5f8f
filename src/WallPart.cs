/*
 * A square, lit wall panel of side 2×half, centred on its position and facing +Z, drawn as one
 * textured, normal-mapped quad. The constructor builds the corners and the material, then
 * registers with the content register, whose LoadContent call fetches both texture maps. Each Draw
 * refreshes the matrix and lights, pushes the matrix, binds the material, draws, then pops.
 */
using Xen;
using Xen.Graphics;
using Xen.Ex.Material;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Charge
{
    class WallPart : DrawableObject, Xen.IDraw, Xen.ICullable, Xen.IContentOwner
    {
        private float halfsize;

        public WallPart(ContentRegister content, float half)
        {
            lights = new MaterialLightCollection();
            UpdateLights();

            halfsize = half;

            WallPartVertex[] verticesData = new WallPartVertex[4];
            // Maps corner coordinates ±half onto ±0.5, so the texture spans one unit across the
            // panel; with half = 2, a corner at X = 2 gets u = 0.5.
            float texScale = 0.5f / half;
            // Corners go top-right, bottom-right, bottom-left, top-left, so the four-vertex fan
            // gives two triangles sharing the first corner.
            verticesData[0] = new WallPartVertex(new Vector3( halfsize,  halfsize, 0.0f), texScale);
            verticesData[1] = new WallPartVertex(new Vector3( halfsize, -halfsize, 0.0f), texScale);
            verticesData[2] = new WallPartVertex(new Vector3(-halfsize, -halfsize, 0.0f), texScale);
            verticesData[3] = new WallPartVertex(new Vector3(-halfsize,  halfsize, 0.0f), texScale);

            this.vertices = new Xen.Graphics.Vertices<WallPartVertex>(verticesData);


            material = new MaterialShader(lights);
            material.UsePerPixelSpecular = true;
            material.SpecularColour = new Vector3(1.0f, 1.0f, 1.0f);
            material.DiffuseColour = new Vector3(0.6f, 0.6f, 0.6f);
            material.SpecularPower = 64;
            material.TextureMapSampler = Xen.Graphics.State.TextureSamplerState.AnisotropicHighFiltering;
            material.NormalMapSampler = Xen.Graphics.State.TextureSamplerState.AnisotropicLowFiltering;

            content.Add(this);
        }

        public void LoadContent(ContentRegister content, DrawState state, ContentManager manager)
        {
            material.TextureMap = manager.Load<Texture2D>("Materials/box");
            material.NormalMap = manager.Load<Texture2D>("Materials/box_normal");
        }

        public bool CullTest(ICuller culler)
        {
            // A cube extending halfsize on every axis: position (0,0,5) with half 2 tests
            // (-2,-2,3) to (2,2,7).
            Vector3 min = position + new Vector3(-halfsize, -halfsize, -halfsize);
            Vector3 max = position + new Vector3( halfsize,  halfsize,  halfsize);

            bool visible = culler.TestBox(min, max);

            return visible;
        }

        public void Draw(DrawState state)
        {
            this.UpdateMatrix();
            this.UpdateLights();
            state.PushWorldMatrix(ref this.worldmatrix);

            this.material.Bind(state);
            this.vertices.Draw(state, null, Microsoft.Xna.Framework.Graphics.PrimitiveType.TriangleFan);

            state.PopWorldMatrix();            
        }

        public void UnloadContent(ContentRegister content, DrawState state)
        {
        }
    }
}
