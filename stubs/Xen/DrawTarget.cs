/*
 * Stand-in for Xen's draw targets and camera. Xen is a renderer and is not rebuilt: a draw target
 * hands every item that passes its cull test to that item's Draw, against the camera's frustum,
 * and the screen target clears the screen first; no 3D is drawn.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Xen
{
    public interface IDraw
    {
        void Draw(DrawState state);
    }

    public interface ICullable
    {
        bool CullTest(ICuller culler);
    }

    public interface ICuller
    {
        bool TestBox(Vector3 min, Vector3 max);
    }

    public class DrawTarget : ICuller
    {
        private List<IDraw> items = new List<IDraw>();
        private Camera.Camera3D camera;

        public DrawTarget(Camera.Camera3D camera)
        {
            this.camera = camera;
        }

        public void Add(IDraw item)
        {
            items.Add(item);
        }

        public bool TestBox(Vector3 min, Vector3 max)
        {
            return camera.Frustum.Contains(new BoundingBox(min, max)) != ContainmentType.Disjoint;
        }

        public virtual void Draw(DrawState state)
        {
            foreach (IDraw item in items)
            {
                ICullable cullable = item as ICullable;
                if (cullable == null || cullable.CullTest(this))
                    item.Draw(state);
            }
        }
    }

    public class ClearBuffer
    {
        public Color ClearColour { get; set; }
    }

    public class DrawTargetScreen : DrawTarget
    {
        private ClearBuffer clearBuffer = new ClearBuffer();

        public DrawTargetScreen(Application application, Camera.Camera3D camera)
            : base(camera)
        {
        }

        public ClearBuffer ClearBuffer
        {
            get { return clearBuffer; }
        }

        public override void Draw(DrawState state)
        {
            state.Device.Clear(clearBuffer.ClearColour);
            base.Draw(state);
        }
    }
}

namespace Xen.Camera
{
    public class Camera3D
    {
        private Matrix view = Matrix.Identity;
        private Matrix projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4, 16.0f / 9.0f, 1.0f, 10000.0f);

        public void LookAt(Vector3 target, Vector3 eye, Vector3 up)
        {
            view = Matrix.CreateLookAt(eye, target, up);
        }

        internal BoundingFrustum Frustum
        {
            get { return new BoundingFrustum(view * projection); }
        }
    }
}
