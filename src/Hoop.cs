/*
 * Builds, draws and tests a torus-shaped hoop the player must fly through. The constructor sets
 * both radii, fills verts through SetupVerts and CreateVert, and wraps them with a specular
 * material whose textures LoadContent assigns. Draw renders one triangle strip per band around the
 * tube, CullTest bounds it with a box, and CheckCollisions marks the hoop passed.
 */
using System;
using System.Linq;
using Xen;
using Xen.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Xen.Ex.Material;


namespace Charge
{
    struct HoopVertex
    {
        public Vector3 position;
        public Vector3 normal;
        public Vector3 binormal;
        public Vector3 tangent;
        public Vector2 tex;

        public HoopVertex( Vector3 pos, Vector3 nor, Vector3 bi, Vector3 tan, float texScale)
        {
            position = pos;
            normal = nor;
            binormal = bi;
            tangent = tan;
            tex = new Vector2(1, 1) * texScale;
        }
    }

    class Hoop : DrawableObject, IDraw, ICullable, IContentOwner
    {
        public const int VERTS_ROUND = 32;
        public const int VERTS_SEGMENT = 16;
        /// <summary>
        /// Each of the 16 bands holds 32 vertex pairs, one vertex on each of its edges: 32 * 16 * 2
        /// = 1024.
        /// </summary>
        public const int NUM_VERTS = 1024; // VERTS_ROUND * VERTS_SEGMENT * 2;

        public Light HoopLight;

        HoopVertex[] verts;

        // radius: radius of the ring, from the center to the middle of the tube
        float radius;
        // loopRadius: cross-section radius of the tube
        float loopRadius;

        public bool bPast;

        public void CreateVert( int arrayIdx, int roundIdx, int segIdx )
        {
            float texScale = 0.5f;

            // th is the angle around the tube's cross-section, mirrored by the next line, and rh
            // the angle around the ring, whose axis is Y. segIdx 0 gives th = 2π, the top of the
            // tube, where Y = loopRadius and outRad = radius.
            float th = 2 * (float)Math.PI * segIdx / VERTS_SEGMENT;
            th = 2*(float)Math.PI - th;
            float rh = 2 * (float)Math.PI * roundIdx / VERTS_ROUND;

            float outRad = radius + loopRadius * (float)Math.Sin(th);

            Vector3 pos = new Vector3(outRad * (float)Math.Sin(rh),
                                      loopRadius * (float)Math.Cos(th),
                                      outRad * (float)Math.Cos(rh));

            Vector3 normal = new Vector3( radius * (float)Math.Sin( rh ), 0, radius * (float)Math.Cos( rh ) );
            normal = pos - normal;
            normal.Normalize();

            Vector3 tangent = new Vector3(radius * (float)Math.Cos(rh), 0, -radius * (float)Math.Sin(rh));
            tangent.Normalize();

            Vector3 binormal = Vector3.Cross(normal, tangent);
            binormal.Normalize();

            verts[arrayIdx] = new HoopVertex( pos, normal, binormal, tangent, texScale);
        }

        public void SetupVerts()
        {
            for (int segIdx = 0; segIdx < VERTS_SEGMENT; segIdx++)
            {
                for (int roundIdx = 0; roundIdx < VERTS_ROUND; roundIdx++)
                {
                    // Band segIdx takes 64 slots: even ones on its own edge, odd ones on the
                    // segIdx + 1 edge, the zigzag a triangle strip needs. For segIdx 15 the far
                    // edge uses 16, whose angle matches 0, closing the tube.
                    int idx = 2*(segIdx * VERTS_ROUND + roundIdx);
                    CreateVert( idx, roundIdx, segIdx );
                    int pSegIdx = segIdx + 1;
                    if (pSegIdx > VERTS_SEGMENT)
                    {
                        pSegIdx = 0;
                    }

                    CreateVert( idx + 1, roundIdx, pSegIdx );
                }
            }
        }

        public Hoop(ContentRegister content, Vector3 pos, float rad, float loopRad )
        {
            HoopLight = new Light();

            lights = new MaterialLightCollection();
            UpdateLights();

            // The radii must be set before SetupVerts, since CreateVert reads them.
            radius = rad;
            loopRadius = loopRad;

            verts = new HoopVertex[NUM_VERTS];
            SetupVerts();

            vertices = new Vertices<HoopVertex>(verts);

            material = new MaterialShader(lights);

            material.UsePerPixelSpecular = true;
            material.SpecularColour = new Vector3(1, 1, 1);
            material.DiffuseColour = new Vector3(0.9f, 0.5f, 0.5f);
            material.EmissiveColour = new Vector3(0.1f, 0, 0);
            material.SpecularPower = 64;
            material.TextureMapSampler = Xen.Graphics.State.TextureSamplerState.AnisotropicHighFiltering;
            material.NormalMapSampler = Xen.Graphics.State.TextureSamplerState.AnisotropicLowFiltering;

            content.Add(this);

            closestLights[0] = null;
            closestLights[1] = null;

            position = pos;
            bPast = false;
        }

        public void LoadContent(ContentRegister content, DrawState state, ContentManager manager)
        {
            material.TextureMap = manager.Load<Texture2D>("Materials/box");
            material.NormalMap = manager.Load<Texture2D>("Materials/box_normal");

        }

        public bool CullTest(ICuller culler)
        {
            // A cube of half-width radius + loopRadius encloses the hoop, which reaches only
            // loopRadius above and below its centre; radius 10 and loopRadius 1 give ±11.
            Vector3 low = position - new Vector3(radius + loopRadius);
            Vector3 high = position + new Vector3(radius + loopRadius);

            bool test = culler.TestBox(low, high);

            return test;
        }

        public void Draw(DrawState state)
        {
            UpdateMatrix();
            UpdateLights();

            state.PushWorldMatrix(ref worldmatrix);

            material.Bind(state);
            for (int i = 0; i < VERTS_SEGMENT; i++)
            {
                // Band i begins at i * 64 in verts; the count is Math.Min(64, 1022 - 64 * i),
                // which is 64 for every band but i = 15, where it is 62.
                vertices.Draw(state, null, PrimitiveType.TriangleStrip, Math.Min(VERTS_ROUND*2, NUM_VERTS - 2 - i*2*VERTS_ROUND), 0, i*2*VERTS_ROUND);
            }

            state.PopWorldMatrix();
        }

        public void UnloadContent(ContentRegister content, DrawState state)
        {

        }

        public bool CheckCollisions( Vector3 playerPos )
        {
            // Tested until passed, for hoops above Y = 0, once the player is higher than the
            // centre. A horizontal distance beyond radius returns true; otherwise bPast is set.
            // With the hoop at (0, 50, 0) and radius 10, (6, 51, 8) is 10 away and passes, while
            // (9, 51, 9) is about 12.7 away and returns true.
            if (!bPast && position.Y > 0 && playerPos.Y > position.Y)
            {
                // check if the player is off
                Vector2 groundPos = new Vector2(playerPos.X - position.X, playerPos.Z - position.Z);
                float len = groundPos.Length();

                if (len > radius)
                {
                    return true;
                }

                bPast = true;
            }

            return false;
        }
        
    }
}
