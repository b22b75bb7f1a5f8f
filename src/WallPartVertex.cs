/*
 * Vertex for a flat quad in the XY plane: normal +Z, tangent +X, binormal +Y, and texture
 * coordinates equal to position X and Y times texScale. Sequential layout keeps the field order.
 */
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Charge
{
    [StructLayout(LayoutKind.Sequential)] 
    struct WallPartVertex
    {
        public Vector3 position;
        public Vector3 normal;
        public Vector3 binormal;
        public Vector3 tangent;
        public Vector2 tex;

        public WallPartVertex(Vector3 pos, float texScale)
        {
            position = pos;
            normal = new Vector3(0.0f, 0.0f, 1.0f);
            binormal = new Vector3(0.0f, 1.0f, 0.0f);
            tangent = new Vector3(1.0f, 0.0f, 0.0f);
            tex = new Vector2(position.X, position.Y) * texScale;
        }
    }
}
