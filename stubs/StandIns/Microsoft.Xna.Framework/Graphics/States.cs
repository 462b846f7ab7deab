// Stand-in for XNA 4.0 (Microsoft.Xna.Framework.Graphics BlendState, SamplerState, DepthStencilState,
// RasterizerState, Effect, SpriteSortMode): the state objects SpriteBatch.Begin takes. The blend
// decides how SpriteBatch mixes a pixel; ScissorTestEnable clips to GraphicsDevice.ScissorRectangle.
namespace Microsoft.Xna.Framework.Graphics
{
    public enum SpriteSortMode
    {
        Deferred = 0,
        Immediate = 1,
        Texture = 2,
        BackToFront = 3,
        FrontToBack = 4,
    }

    public class BlendState
    {
        /// <summary>Premultiplied colour over what is there (XNA's default).</summary>
        public static readonly BlendState AlphaBlend = new BlendState();
        public static readonly BlendState Opaque = new BlendState();
        public static readonly BlendState Additive = new BlendState();
        public static readonly BlendState NonPremultiplied = new BlendState();
    }

    public class SamplerState
    {
        public static readonly SamplerState PointClamp = new SamplerState();
        public static readonly SamplerState PointWrap = new SamplerState();
        public static readonly SamplerState LinearClamp = new SamplerState();
        public static readonly SamplerState LinearWrap = new SamplerState();
    }

    public class DepthStencilState
    {
        public static readonly DepthStencilState None = new DepthStencilState();
        public static readonly DepthStencilState Default = new DepthStencilState();
    }

    public class RasterizerState
    {
        public static readonly RasterizerState CullNone = new RasterizerState();
        public static readonly RasterizerState CullCounterClockwise = new RasterizerState();

        public bool ScissorTestEnable { get; set; }
    }

    public class Effect
    {
    }
}
