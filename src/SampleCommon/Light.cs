using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SampleCommon
{
    /// <summary>
    /// Abstract class defining a single light source.  The light object transform
    /// orients the location and direction of the light in the scene.
    /// </summary>
    public abstract class Light
    {
        /// <summary>
        /// Gets or sets the color of the light
        /// </summary>
        public Vector3 Color
        {
            get { return color; }
            set { color = value; }
        }
        /// <summary>
        /// Color of the light
        /// </summary>
        protected Vector3 color = Vector3.Zero;

        /// <summary>
        /// Transform of the light object
        /// </summary>
        protected Matrix worldMatrix = Matrix.Identity;
        /// <summary>
        /// Initializes a new instance of the Light class.
        /// </summary>
        public Light()
        {
        }

        /// <summary>
        /// Gets the transform that orients the light.
        /// </summary>
        /// <param name="worldMatrix">Transform matrix used to orient the light</param>
        public void GetWorldMatrix(out Matrix worldMatrix)
        {
            // Returns a copy, since Matrix is a struct; changes to the result do not affect the
            // light.
            worldMatrix = this.worldMatrix;
        }

        /// <summary>
        /// Sets the transform that orients the light.
        /// </summary>
        /// <param name="worldMatrix">Transform matrix used to orient the light</param>
        public void SetWorldMatrix(ref Matrix worldMatrix)
        {
            this.worldMatrix = worldMatrix;
        }
    }

    /// <summary>
    /// Defines a point light object.  It emits light from a single point location 
    /// with a decrease in intentisy related to distance from the light.
    /// </summary>
    public class PointLight : Light
    {
        /// <summary>
        /// Range from light position that will be effected by the light
        /// </summary>
        protected float range;

        /// <summary>
        /// Gets or sets the position of the light
        /// </summary>
        public Vector3 Position
        {
            // Only the translation row is changed, so setting Position keeps the spotlight's
            // direction.
            get { return worldMatrix.Translation; }
            set { worldMatrix.Translation = value; }
        }

        /// <summary>
        /// Gets or sets the range of the light
        /// </summary>
        public float Range
        {
            get { return range; }
            set { range = value; }
        }

        /// <summary>
        /// Initializes a new instance of the PointLight class.
        /// </summary>
        public PointLight()
        {
        }
    }

    /// <summary>
    /// Defines a spotlight light object.  It emits light from a single point location 
    /// with a decrease in intentisy related to distance from the light.  Additionaly
    /// it has a specific direction in which it emits light in a cone shaped pattern.
    /// </summary>
    public class SpotLight : PointLight
    {
        /// <summary>
        /// inner beam angle for the spotlight
        /// </summary>
        protected float innerCone;
        /// <summary>
        /// outer beam angle for the spotlight
        /// </summary>
        protected float outerCone;

        /// <summary>
        /// Gets or sets the inner angle of the emission cone for the spotlight
        /// </summary>
        public float InnerCone
        {
            get { return innerCone; }
            set { innerCone = value; }
        }

        /// <summary>
        /// Gets or sets the outer angle of the emission cone for the spotlight
        /// </summary>
        public float OuterCone
        {
            get { return outerCone; }
            set { outerCone = value; }
        }

        /// <summary>
        /// Gets or sets the direction the spotlight emits light
        /// </summary>
        public Vector3 Direction
        {
            // The orientation's Forward vector; it is only meaningful once Direction has been set
            // or a world matrix supplied.
            get { return worldMatrix.Forward; }
            set
            {
                Vector3 position = worldMatrix.Translation;
                Vector3 forward = value;
                Vector3 up = Vector3.Up;

                // An up vector parallel to forward gives a degenerate cross product in
                // CreateWorld, so a substitute up is taken perpendicular to the vertical axis. The
                // test is exact equality, so only exactly (0,1,0) or (0,-1,0) triggers it.
                if ((forward == Vector3.Up) || (forward == Vector3.Down))
                {
                   Vector3 right = Vector3.Right;
                    Vector3.Cross(ref right,
                                  ref forward,
                                  out up);
                }

                // Rebuilds the matrix around the existing position; CreateWorld expects forward to
                // be non-zero.
                Matrix.CreateWorld(ref position, 
                                   ref forward, 
                                   ref up, 
                                   out this.worldMatrix);
            }
        }

        /// <summary>
        /// Initializes a new instance of the SpotLight class.
        /// </summary>
        public SpotLight()
        {
        }
    }
}
