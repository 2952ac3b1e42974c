// Stand-in for the XSI runtime (XSIXNARuntime): a shader point light.
using Microsoft.Xna.Framework;

namespace XSIXNARuntime
{
    /// <summary>
    /// A point light of the shader abstraction container.
    /// </summary>
    public class XSISASPointLight
    {
        public Vector4 Position { get; set; }
    }
}
