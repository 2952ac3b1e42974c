/*
 * Directional light whose direction is stored as the forward vector of its world matrix, and which
 * can be edited in a property grid through the attributes on Direction.
 */
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using Microsoft.Xna.Framework;
using CyreDex;
using CyreDex.Components;
using CyreDex.Helper;

namespace SampleCommon
{
    public class DirectionalLight : Light
    {
        [Editor(typeof(DirectionEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(VectorConverter))]
        [Category("Light")]
        [DisplayName("Direction")]
        [Description("Direction in three-dimensional space the light is shining")]
        public Vector3 Direction
        {
            get { return worldMatrix.Forward; }
            set
            {
                Vector3 position = worldMatrix.Translation;
                Vector3 forward = value;
                Vector3 up = Vector3.Up;

                // Up must not be parallel to forward, so for straight up or down the up vector
                // becomes Right crossed with forward; for Down (0,-1,0) that gives (0,0,-1).
                if ((forward == Vector3.Up) ||
                    (forward == Vector3.Down))
                {
                    Vector3 right = Vector3.Right;
                    Vector3.Cross(ref right, ref forward, out up);
                }

                Matrix.CreateWorld(ref position, ref forward, ref up, out worldMatrix);
            }
        }
    }
}
