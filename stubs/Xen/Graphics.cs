/*
 * Stand-in for Xen's vertex buffers, sampler states and material shader. Xen is a renderer and is
 * not rebuilt: these keep what they are given and draw nothing.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Xen.Graphics
{
    public interface IVertices
    {
        void Draw(DrawState state, object indices, PrimitiveType primitiveType);
        void Draw(DrawState state, object indices, PrimitiveType primitiveType, int primitiveCount, int startIndex, int vertexOffset);
    }

    public class Vertices<T> : IVertices where T : struct
    {
        private T[] data;

        public Vertices(T[] data)
        {
            this.data = data;
        }

        public void Draw(DrawState state, object indices, PrimitiveType primitiveType)
        {
        }

        public void Draw(DrawState state, object indices, PrimitiveType primitiveType, int primitiveCount, int startIndex, int vertexOffset)
        {
        }
    }
}

namespace Xen.Graphics.State
{
    public class TextureSamplerState
    {
        public static readonly TextureSamplerState AnisotropicHighFiltering = new TextureSamplerState();
        public static readonly TextureSamplerState AnisotropicLowFiltering = new TextureSamplerState();
    }
}

namespace Xen.Ex.Material
{
    public interface IMaterialPointLight
    {
        float ConstantAttenuation { get; set; }
    }

    public class MaterialLightCollection
    {
        private List<IMaterialPointLight> pointLights = new List<IMaterialPointLight>();

        public Vector3 AmbientLightColour { get; set; }

        /// <summary>
        /// Keeps none of its arguments: the returned light holds only ConstantAttenuation, whereas
        /// a Xen point light takes the position, falloff and colours given here.
        /// </summary>
        public IMaterialPointLight AddPointLight(bool specularEnabled, Vector3 position, float halfFalloffDistance, Color colour, Color specularColour)
        {
            IMaterialPointLight light = new PointLight();
            pointLights.Add(light);
            return light;
        }

        public void RemoveAllLights()
        {
            pointLights.Clear();
        }

        private class PointLight : IMaterialPointLight
        {
            public float ConstantAttenuation { get; set; }
        }
    }

    public class MaterialShader
    {
        private MaterialLightCollection lights;

        public MaterialShader(MaterialLightCollection lights)
        {
            this.lights = lights;
        }

        public bool UsePerPixelSpecular { get; set; }
        public Vector3 SpecularColour { get; set; }
        public Vector3 DiffuseColour { get; set; }
        public Vector3 EmissiveColour { get; set; }
        public float SpecularPower { get; set; }
        public Xen.Graphics.State.TextureSamplerState TextureMapSampler { get; set; }
        public Xen.Graphics.State.TextureSamplerState NormalMapSampler { get; set; }
        public Texture2D TextureMap { get; set; }
        public Texture2D NormalMap { get; set; }

        /// <summary>
        /// Binds nothing to the device, unlike Xen, where Bind sets this shader up for the draws
        /// that follow.
        /// </summary>
        public void Bind(DrawState state)
        {
        }
    }
}
