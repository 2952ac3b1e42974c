using Microsoft.Xna.Framework;

namespace CyreDex.Camera
{
    /// <summary>
    /// A camera that follows a target on a damped spring. Its desired position is
    /// DesiredPositionOffset (x right, y up, z behind) in the target's frame built from
    /// ChaseDirection and Up; it looks at the target plus LookAtOffset in the same frame.
    /// </summary>
    public class ChaseCamera
    {
        // Critically damped (damping = 2 * sqrt(stiffness * mass)): it settles in about half a
        // second without overshooting.
        private const float Stiffness = 100f;
        private const float Damping = 20f;
        private const float Mass = 1f;
        private const float FieldOfView = MathHelper.Pi / 4;

        private Vector3 m_velocity;

        public ChaseCamera()
        {
            ChaseDirection = Vector3.Forward;
            Up = Vector3.Up;
            DesiredPositionOffset = new Vector3(0, 10, 30);
            LookAtOffset = new Vector3(0, 2, 0);
            AspectRatio = 16f / 9f;
            NearPlaneDistance = 1f;
            FarPlaneDistance = 20000f;
            Reset();
        }

        /// <summary>
        /// Position of the followed object.
        /// </summary>
        public Vector3 ChasePosition { get; set; }

        /// <summary>
        /// Direction the followed object faces (unit length).
        /// </summary>
        public Vector3 ChaseDirection { get; set; }

        /// <summary>
        /// Up of the followed object (unit length).
        /// </summary>
        public Vector3 Up { get; set; }

        public Vector3 DesiredPositionOffset { get; set; }

        public Vector3 LookAtOffset { get; set; }

        public float AspectRatio { get; set; }

        public float NearPlaneDistance { get; private set; }

        public float FarPlaneDistance { get; private set; }

        /// <summary>
        /// Where the camera is; setting it lets the spring pull the camera from there.
        /// </summary>
        public Vector3 Position { get; set; }

        public Matrix View { get; private set; }

        public Matrix Projection { get; private set; }

        /// <summary>
        /// The camera's own world matrix, the inverse of View.
        /// </summary>
        public Matrix World { get; private set; }

        /// <summary>
        /// Moves the camera one spring step toward its desired position.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;

            Vector3 force = (Position - ToWorld(DesiredPositionOffset)) * -Stiffness - m_velocity * Damping;
            m_velocity += force * (elapsed / Mass);
            Position += m_velocity * elapsed;

            UpdateMatrices();
        }

        /// <summary>
        /// Puts the camera at its desired position at rest.
        /// </summary>
        private void Reset()
        {
            Position = ToWorld(DesiredPositionOffset);
            m_velocity = Vector3.Zero;
            UpdateMatrices();
        }

        public BoundingFrustum GetFrustum()
        {
            return new BoundingFrustum(View * Projection);
        }

        private Vector3 ToWorld(Vector3 offset)
        {
            Vector3 right = Vector3.Normalize(Vector3.Cross(ChaseDirection, Up));
            return ChasePosition + right * offset.X + Up * offset.Y - ChaseDirection * offset.Z;
        }

        private void UpdateMatrices()
        {
            View = Matrix.CreateLookAt(Position, ToWorld(LookAtOffset), Up);
            Projection = Matrix.CreatePerspectiveFieldOfView(FieldOfView, AspectRatio, NearPlaneDistance, FarPlaneDistance);
            World = Matrix.Invert(View);
        }
    }
}
