// Stand-in for the XSI runtime (XSIXNARuntime): the shader abstraction container.
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace XSIXNARuntime
{
    /// <summary>
    /// Keeps the point lights and the camera matrices handed to XSI shaders.
    /// </summary>
    public class XSISASContainer
    {
        private readonly List<XSISASPointLight> m_pointLights = new List<XSISASPointLight>();

        public List<XSISASPointLight> PointLights
        {
            get { return m_pointLights; }
        }

        public Matrix View { get; set; }
        public Matrix Projection { get; set; }

        /// <summary>
        /// Derives the shader's camera matrices; nothing reads them in this stand-in, so there is nothing to do.
        /// </summary>
        public void ComputeViewAndProjection()
        {
        }
    }
}
