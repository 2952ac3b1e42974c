// Stand-in for XNA 3.1 (Microsoft.Xna.Framework.Graphics): models, their bones, meshes and mesh parts.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>
    /// A placeholder model: no meshes, a Root bone, and a child of Root for each other bone name asked for.
    /// </summary>
    public class Model
    {
        private readonly ModelBoneCollection m_bones = new ModelBoneCollection();
        private readonly ModelMeshCollection m_meshes = new ModelMeshCollection();

        internal Model()
        {
        }

        public ModelBone Root
        {
            get { return m_bones[0]; }
        }

        public ModelBoneCollection Bones
        {
            get { return m_bones; }
        }

        public ModelMeshCollection Meshes
        {
            get { return m_meshes; }
        }

        public object Tag { get; set; }

        /// <summary>
        /// Each bone's transform times its parents' (parents come first). Fills as many entries as the array
        /// holds: a bone named after the array was sized has no entry.
        /// </summary>
        public void CopyAbsoluteBoneTransformsTo(Matrix[] destinationBoneTransforms)
        {
            if (destinationBoneTransforms == null)
            {
                throw new ArgumentNullException("destinationBoneTransforms");
            }
            int count = Math.Min(destinationBoneTransforms.Length, m_bones.Count);
            for (int i = 0; i < count; i++)
            {
                ModelBone bone = m_bones[i];
                destinationBoneTransforms[i] = bone.Parent == null
                    ? bone.Transform
                    : bone.Transform * destinationBoneTransforms[bone.Parent.Index];
            }
        }
    }

    /// <summary>
    /// A bone: a transform relative to its parent.
    /// </summary>
    public sealed class ModelBone
    {
        internal ModelBone(string name, int index, ModelBone parent)
        {
            Name = name;
            Index = index;
            Parent = parent;
            Transform = Matrix.Identity;
        }

        internal string Name { get; private set; }

        internal ModelBone Parent { get; private set; }

        public int Index { get; private set; }

        public Matrix Transform { get; set; }
    }

    /// <summary>
    /// A model's bones, Root first; the name indexer adds a child of Root on first use of a name.
    /// </summary>
    public sealed class ModelBoneCollection : ReadOnlyCollection<ModelBone>
    {
        internal ModelBoneCollection()
            : base(new List<ModelBone>())
        {
            Items.Add(new ModelBone("Root", 0, null));
        }

        public ModelBone this[string boneName]
        {
            get
            {
                ModelBone bone = Items.FirstOrDefault(b => b.Name == boneName);
                if (bone == null)
                {
                    bone = new ModelBone(boneName, Items.Count, Items[0]);
                    Items.Add(bone);
                }
                return bone;
            }
        }
    }

    /// <summary>
    /// A mesh: buffers, parts and the bone it hangs from (placeholder models have none).
    /// </summary>
    public sealed class ModelMesh
    {
        private readonly ModelMeshPartCollection m_meshParts = new ModelMeshPartCollection();

        internal ModelMesh()
        {
        }

        public string Name { get; private set; }

        public ModelBone ParentBone { get; private set; }

        public VertexBuffer VertexBuffer { get; private set; }

        public IndexBuffer IndexBuffer { get; private set; }

        public ModelMeshPartCollection MeshParts
        {
            get { return m_meshParts; }
        }

        /// <summary>The effects of the parts.</summary>
        public ModelEffectCollection Effects
        {
            get { return new ModelEffectCollection(m_meshParts.Select(p => p.Effect).ToList()); }
        }

        public void Draw()
        {
        }
    }

    /// <summary>
    /// A part of a mesh: a range of its buffers drawn with one effect.
    /// </summary>
    public sealed class ModelMeshPart
    {
        internal ModelMeshPart()
        {
        }

        public Effect Effect { get; set; }

        public VertexDeclaration VertexDeclaration { get; private set; }

        public int StreamOffset { get; private set; }

        public int BaseVertex { get; private set; }

        public int VertexStride { get; private set; }

        public int NumVertices { get; private set; }

        public int StartIndex { get; private set; }

        public int PrimitiveCount { get; private set; }
    }

    /// <summary>
    /// A model's meshes.
    /// </summary>
    public sealed class ModelMeshCollection : ReadOnlyCollection<ModelMesh>
    {
        internal ModelMeshCollection()
            : base(new List<ModelMesh>())
        {
        }
    }

    /// <summary>
    /// A mesh's parts.
    /// </summary>
    public sealed class ModelMeshPartCollection : ReadOnlyCollection<ModelMeshPart>
    {
        internal ModelMeshPartCollection()
            : base(new List<ModelMeshPart>())
        {
        }
    }

    /// <summary>
    /// A mesh's effects.
    /// </summary>
    public sealed class ModelEffectCollection : ReadOnlyCollection<Effect>
    {
        internal ModelEffectCollection(IList<Effect> effects)
            : base(effects)
        {
        }
    }
}
