// Stand-in for XNA 3.1 (Microsoft.Xna.Framework.Graphics): effects, which draw nothing but keep their parameters.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>
    /// An effect whose parameters and techniques come into being on first use by name and keep the values set.
    /// </summary>
    public class Effect : GraphicsResource
    {
        private readonly EffectParameterCollection m_parameters = new EffectParameterCollection();
        private readonly EffectTechniqueCollection m_techniques = new EffectTechniqueCollection();

        internal Effect(GraphicsDevice graphicsDevice)
            : base(graphicsDevice)
        {
            CurrentTechnique = new EffectTechnique(null);
        }

        public EffectParameterCollection Parameters
        {
            get { return m_parameters; }
        }

        public EffectTechniqueCollection Techniques
        {
            get { return m_techniques; }
        }

        public EffectTechnique CurrentTechnique { get; set; }

        /// <summary>A copy with the same parameter values, techniques and current technique.</summary>
        public virtual Effect Clone(GraphicsDevice device)
        {
            Effect copy = new Effect(device);
            m_parameters.CopyTo(copy.m_parameters);
            m_techniques.CopyTo(copy.m_techniques);
            if (CurrentTechnique != null && CurrentTechnique.Name != null)
            {
                copy.CurrentTechnique = copy.m_techniques[CurrentTechnique.Name];
            }
            return copy;
        }

        public void Begin()
        {
        }

        public void End()
        {
        }

        public void CommitChanges()
        {
        }
    }

    /// <summary>
    /// A pool of shared effect parameters; the game passes none.
    /// </summary>
    public class EffectPool
    {
        private EffectPool()
        {
        }
    }

    /// <summary>
    /// The fixed-function effect; keeps its matrices, texture and switches.
    /// </summary>
    public class BasicEffect : Effect
    {
        public BasicEffect(GraphicsDevice device, EffectPool effectPool)
            : base(device)
        {
        }

        public Matrix World { get; set; }

        public Matrix View { get; set; }

        public Matrix Projection { get; set; }

        public Texture2D Texture { get; set; }

        public bool TextureEnabled { get; set; }

        public bool VertexColorEnabled { get; set; }
    }

    /// <summary>
    /// A named effect parameter that keeps the last value set.
    /// </summary>
    public sealed class EffectParameter
    {
        private object m_value;

        internal EffectParameter()
        {
        }

        /// <summary>The last value set (a Matrix[] is copied).</summary>
        internal object Value
        {
            get { return m_value; }
            set { m_value = value; }
        }

        public void SetValue(bool value)
        {
            m_value = value;
        }

        public void SetValue(float value)
        {
            m_value = value;
        }

        public void SetValue(int value)
        {
            m_value = value;
        }

        public void SetValue(Vector2 value)
        {
            m_value = value;
        }

        public void SetValue(Vector3 value)
        {
            m_value = value;
        }

        public void SetValue(Vector4 value)
        {
            m_value = value;
        }

        public void SetValue(Matrix value)
        {
            m_value = value;
        }

        public void SetValue(Matrix[] value)
        {
            m_value = value == null ? null : value.Clone();
        }

        public void SetValue(Texture value)
        {
            m_value = value;
        }
    }

    /// <summary>
    /// An effect's parameters by name; an unknown name adds a parameter.
    /// </summary>
    public sealed class EffectParameterCollection
    {
        private readonly Dictionary<string, EffectParameter> m_parameters = new Dictionary<string, EffectParameter>();

        internal EffectParameterCollection()
        {
        }

        public EffectParameter this[string name]
        {
            get
            {
                EffectParameter parameter;
                if (!m_parameters.TryGetValue(name, out parameter))
                {
                    parameter = new EffectParameter();
                    m_parameters.Add(name, parameter);
                }
                return parameter;
            }
        }

        internal void CopyTo(EffectParameterCollection other)
        {
            foreach (KeyValuePair<string, EffectParameter> entry in m_parameters)
            {
                other[entry.Key].Value = entry.Value.Value;
            }
        }
    }

    /// <summary>
    /// A technique of one pass.
    /// </summary>
    public sealed class EffectTechnique
    {
        private readonly EffectPassCollection m_passes = new EffectPassCollection();

        internal EffectTechnique(string name)
        {
            Name = name;
        }

        internal string Name { get; private set; }

        public EffectPassCollection Passes
        {
            get { return m_passes; }
        }
    }

    /// <summary>
    /// An effect's techniques by name; an unknown name adds a technique.
    /// </summary>
    public sealed class EffectTechniqueCollection
    {
        private readonly Dictionary<string, EffectTechnique> m_techniques = new Dictionary<string, EffectTechnique>();

        internal EffectTechniqueCollection()
        {
        }

        public EffectTechnique this[string name]
        {
            get
            {
                EffectTechnique technique;
                if (!m_techniques.TryGetValue(name, out technique))
                {
                    technique = new EffectTechnique(name);
                    m_techniques.Add(name, technique);
                }
                return technique;
            }
        }

        internal void CopyTo(EffectTechniqueCollection other)
        {
            foreach (string name in m_techniques.Keys)
            {
                if (!other.m_techniques.ContainsKey(name))
                {
                    other.m_techniques.Add(name, new EffectTechnique(name));
                }
            }
        }
    }

    /// <summary>
    /// A pass; Begin and End do nothing.
    /// </summary>
    public sealed class EffectPass
    {
        internal EffectPass()
        {
        }

        public void Begin()
        {
        }

        public void End()
        {
        }
    }

    /// <summary>
    /// A technique's passes.
    /// </summary>
    public sealed class EffectPassCollection : ReadOnlyCollection<EffectPass>
    {
        internal EffectPassCollection()
            : base(new[] { new EffectPass() })
        {
        }
    }
}
