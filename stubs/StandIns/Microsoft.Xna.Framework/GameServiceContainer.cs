// Stand-in for XNA 4.0 (Microsoft.Xna.Framework.GameServiceContainer and IGraphicsDeviceService): the
// game's services by type; the GraphicsDeviceManager registers itself as the device service.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework
{
    public class GameServiceContainer : IServiceProvider
    {
        private readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

        public void AddService(Type type, object provider) => services.Add(type, provider);
        public object GetService(Type type) => services.TryGetValue(type, out object provider) ? provider : null;
    }
}

namespace Microsoft.Xna.Framework.Graphics
{
    public interface IGraphicsDeviceService
    {
        GraphicsDevice GraphicsDevice { get; }
    }
}
