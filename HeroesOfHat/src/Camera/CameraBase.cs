namespace HeroesOfHat.Camera
{
    using System;

    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;

    using Triangle;

    /// <summary>
    /// Base camera that rebuilds its view matrix and frustum from a position and a target each
    /// update.
    /// </summary>
    public abstract class CameraBase
    {
        protected Vector3 cameraPosition;
        protected Vector3 cameraTarget;

        public Matrix viewMatrix;
        public Matrix projectionMatrix;

        protected BoundingFrustum boundingFrustum;

        public CameraBase(GraphicsDevice graphics)
        {
            // 45 degree field of view. Anything nearer than 1 or farther than 1000 units is
            // clipped.
            projectionMatrix = Matrix.CreatePerspectiveFieldOfView(
                MathHelper.PiOver4, graphics.Viewport.AspectRatio, 1f, 1000f);
            // Placeholder frustum; it only becomes valid after the first Update.
            boundingFrustum = new BoundingFrustum(Matrix.Identity);
        }

        public virtual void Update(GameTime gameTime)
        {
            // Create View Matrix based on position and LookAt
            Vector3 lookAt = Vector3.Normalize(cameraPosition - cameraTarget);
            // Built from world up, so this has no defined value when the camera looks straight up
            // or down the Y axis.
            Vector3 tangent = Vector3.Normalize(Vector3.Cross(Vector3.Up, lookAt));
            Vector3 bitangent = Vector3.Cross(lookAt, tangent);
            // The camera axes go into the columns, giving the transpose of the camera rotation,
            // which is the inverse needed for a view matrix.
            viewMatrix.M11 = tangent.X;
            viewMatrix.M12 = bitangent.X;
            viewMatrix.M13 = lookAt.X;
            viewMatrix.M14 = 0;
            viewMatrix.M21 = tangent.Y;
            viewMatrix.M22 = bitangent.Y;
            viewMatrix.M23 = lookAt.Y;
            viewMatrix.M24 = 0;
            viewMatrix.M31 = tangent.Z;
            viewMatrix.M32 = bitangent.Z;
            viewMatrix.M33 = lookAt.Z;
            viewMatrix.M34 = 0;
            // Translation is the camera position projected onto each axis and negated, which moves
            // the camera to the origin.
            viewMatrix.M41 = -Vector3.Dot(tangent, cameraPosition);
            viewMatrix.M42 = -Vector3.Dot(bitangent, cameraPosition);
            viewMatrix.M43 = -Vector3.Dot(lookAt, cameraPosition);
            viewMatrix.M44 = 1;

            // View times projection, in that order, so the frustum matches what is rendered.
            boundingFrustum.Matrix = viewMatrix * projectionMatrix;

            
        }

        #region Getters and Setters

        /// <summary>
        /// Get and set the position of the camera
        /// </summary>
        public Vector3 Position
        {
            get { return cameraPosition; }
            set { cameraPosition = value; }
        }

        /// <summary>
        /// Get and Set the position the camera is looking at
        /// </summary>
        public Vector3 LocationToWatch
        {
            get { return cameraTarget; }

            set
            {
                cameraTarget = value;
                // Boxes are offset from the target rather than centred on it. Example: target
                // (0,0,0) gives a view box from (-80,-120,-120) to (80,20,10).
                ViewBox = new BoundingBox(
                    new Vector3(cameraTarget.X - 80, cameraTarget.Y - 120, cameraTarget.Z - 120),
                    new Vector3(cameraTarget.X + 80, cameraTarget.Y + 20, cameraTarget.Z + 10));
                UpdateBox = new BoundingBox(
                    new Vector3(cameraTarget.X - 40, cameraTarget.Y - 40, cameraTarget.Z - 5),
                    new Vector3(cameraTarget.X + 40, cameraTarget.Y + 20, cameraTarget.Z + 5));
            }
        }

        /// <summary>
        /// Gets the view matrix
        /// </summary>
        public Matrix ViewMatrix
        {
            get { return viewMatrix; }
        }

        /// <summary>
        /// Gets the projection matrix
        /// </summary>
        public Matrix ProjectionMatrix
        {
            get { return projectionMatrix; }
        }

        /// <summary>
        /// Gets the bounding frustum
        /// </summary>
        public BoundingFrustum ViewFrustum
        {
            get { return boundingFrustum; }
        }

        /// <summary>
        /// Gets and Sets the bounding box around the viewable space.
        /// </summary>
        public BoundingBox ViewBox { get; private set; }

        /// <summary>
        /// Gets and sets the bounding box around where the camera looks
        /// </summary>
        public BoundingBox UpdateBox { get; private set; }

        #endregion Getters and Setters
    }
}
