// Stand-in for the XSI runtime (XSIXNARuntime): a model's animation data (the Model.Tag of an XSI model).
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace XSIXNARuntime
{
    /// <summary>
    /// A model's animation clips by name and its bone transforms. With no key frames the pose is the bind pose,
    /// so every skinning transform is the identity.
    /// </summary>
    public class XSIAnimationData
    {
        private readonly Dictionary<string, XSIAnimationContent> m_clips = new Dictionary<string, XSIAnimationContent>();

        public Dictionary<string, XSIAnimationContent> RuntimeAnimationContentDictionary
        {
            get { return m_clips; }
        }

        public Matrix[] BoneTransforms { get; private set; }

        /// <summary>
        /// Sizes the bone transforms to the model's bones, in the bind pose.
        /// </summary>
        public void ResolveBones(Model model)
        {
            BoneTransforms = new Matrix[model.Bones.Count];
            ComputeBoneTransforms(BoneTransforms);
        }

        /// <summary>
        /// Overwrites the bone matrices with the current (bind) pose and keeps them as BoneTransforms.
        /// </summary>
        public void ComputeBoneTransforms(Matrix[] bones)
        {
            for (int i = 0; i < bones.Length; i++)
            {
                bones[i] = Matrix.Identity;
            }
            BoneTransforms = bones;
        }
    }
}
