// Stand-in for XNA 3.1 Microsoft.Xna.Framework.GameServiceContainer.
using System;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// The game's services, one provider per type.
    /// </summary>
    public class GameServiceContainer : IServiceProvider
    {
        private Dictionary<Type, object> services = new Dictionary<Type, object>();

        /// <summary>Registers a service provider for a type.</summary>
        public void AddService(Type serviceType, object provider)
        {
            this.services.Add(serviceType, provider);
        }

        /// <summary>Gets the provider of a type, or null.</summary>
        public object GetService(Type serviceType)
        {
            object provider;
            this.services.TryGetValue(serviceType, out provider);
            return provider;
        }
    }
}
