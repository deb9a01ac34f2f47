// Stand-in for XNA 3.1 Microsoft.Xna.Framework.Graphics.Effect: parameters accept values, nothing is drawn.
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>
    /// An effect; subclasses (SunBurn's) keep their type through Clone.
    /// </summary>
    public class Effect
    {
        private EffectParameterCollection parameters = new EffectParameterCollection();

        /// <summary>Makes an effect (content makes effects by reflection).</summary>
        public Effect()
        {
        }

        /// <summary>Gets the parameters; any name gives a parameter.</summary>
        public EffectParameterCollection Parameters
        {
            get { return this.parameters; }
        }

        /// <summary>
        /// Returns a member-wise copy of the same type with its own parameters.
        /// </summary>
        public virtual Effect Clone(GraphicsDevice device)
        {
            Effect clone = (Effect)this.MemberwiseClone();
            clone.parameters = new EffectParameterCollection();
            return clone;
        }
    }

    /// <summary>
    /// An effect's parameters by name, made on first use.
    /// </summary>
    public class EffectParameterCollection
    {
        private Dictionary<string, EffectParameter> parameters = new Dictionary<string, EffectParameter>();

        internal EffectParameterCollection()
        {
        }

        /// <summary>Gets the parameter with this name, making it if needed (never null).</summary>
        public EffectParameter this[string name]
        {
            get
            {
                EffectParameter parameter;
                if (!this.parameters.TryGetValue(name, out parameter))
                {
                    parameter = new EffectParameter();
                    this.parameters.Add(name, parameter);
                }
                return parameter;
            }
        }
    }

    /// <summary>
    /// An effect parameter; values are accepted and not used.
    /// </summary>
    public class EffectParameter
    {
        internal EffectParameter()
        {
        }

        /// <summary>Sets a float value.</summary>
        public void SetValue(float value)
        {
        }

        /// <summary>Sets an int value.</summary>
        public void SetValue(int value)
        {
        }

        /// <summary>Sets a Vector3 value.</summary>
        public void SetValue(Vector3 value)
        {
        }

        /// <summary>Sets a texture.</summary>
        public void SetValue(Texture value)
        {
        }
    }
}
