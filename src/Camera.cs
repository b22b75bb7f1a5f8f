/*
 * Holds a camera's eye position, look-at point and view and projection matrices as plain settable
 * values. Nothing here derives the matrices from the position or look-at point, so whoever sets
 * one of them must keep the others consistent.
 */
#region Using Statements

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
#endregion

namespace Charge
{
    public class Camera
    {
        #region Private Variables

        private Matrix cameraProjectionMatrix;
        private Matrix cameraViewMatrix;
        /// <summary>
        /// By default the eye sits 60 units up and 120 units back from the origin, and it looks at
        /// the origin set just below.
        /// </summary>
        private Vector3 cameraPosition = new Vector3( 0.0f, 60.0f, 120.0f );
        private Vector3 cameraLookAt = new Vector3( 0.0f, 0.0f, 0.0f );

        #endregion

        #region Public Properties
        public Vector3 CameraPosition
        {
            set { cameraPosition = value; }
            get { return cameraPosition; }
        }
        public Vector3 CameraLookAt
        {
            set { cameraLookAt = value; }
            get { return cameraLookAt; }
        }

        public Matrix CameraProjectionMatrix
        {
            set { cameraProjectionMatrix = value; }
            get { return cameraProjectionMatrix; }
        }

        public Matrix CameraViewMatrix
        {
            set { cameraViewMatrix = value; }
            get { return cameraViewMatrix; }
        }
        #endregion
    }
}
