using System.Collections.Generic;
using System.Linq;
using AnimationLibrary;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

/// <summary>
/// Keeps animated sprite instances in numbered layers, updates them, and draws them in layer order
/// with the camera's transform inside the camera's viewport. A sprite that has finished without
/// looping is dropped.
/// </summary>
public sealed class AnimationManager : DrawableGameComponent
{
    private MainGame game;
    private List<AnimatedSpriteInstance>[] layers;
    private SpriteBatch spriteBatch;
    private Camera camera;

    public AnimationManager(MainGame game, int layerCount)
        : base(game)
    {
        this.game = game;
        layers = new List<AnimatedSpriteInstance>[layerCount];
        for (int i = 0; i < layerCount; i++)
        {
            layers[i] = new List<AnimatedSpriteInstance>();
        }
    }

    public void SetSpriteBatch(SpriteBatch value)
    {
        spriteBatch = value;
    }

    public void SetCamera(Camera value)
    {
        camera = value;
    }

    public void AddInstance(int layer, AnimatedSpriteInstance instance)
    {
        layers[layer].Add(instance);
    }

    public void RemoveInstance(AnimatedSpriteInstance instance)
    {
        foreach (List<AnimatedSpriteInstance> layer in layers)
        {
            layer.Remove(instance);
        }
    }

    public void RemoveGroup(string group)
    {
        foreach (List<AnimatedSpriteInstance> layer in layers)
        {
            layer.RemoveAll(instance => instance.Group == group);
        }
    }

    /// <summary>
    /// The instances of the group whose Tag equals the given tag, in layer order.
    /// </summary>
    public List<AnimatedSpriteInstance> FindInstances(string group, object tag)
    {
        return GetSprites(group).Where(instance => Equals(instance.Tag, tag)).ToList();
    }

    public IEnumerable<AnimatedSpriteInstance> GetSprites(string group)
    {
        return layers.SelectMany(layer => layer).Where(instance => instance.Group == group);
    }

    public override void Update(GameTime gameTime)
    {
        foreach (List<AnimatedSpriteInstance> layer in layers)
        {
            for (int i = 0; i < layer.Count; i++)
            {
                layer[i].Update(gameTime);
            }
            layer.RemoveAll(instance => instance.Finished);
        }
        base.Update(gameTime);
    }

    /// <summary>
    /// Nothing is drawn before a camera is set, since the camera places the sprites.
    /// </summary>
    public override void Draw(GameTime gameTime)
    {
        if (camera == null)
        {
            return;
        }
        SpriteBatch batch = spriteBatch ?? MainGame.MainSpriteBatch;
        Viewport previous = game.GraphicsDevice.Viewport;
        game.GraphicsDevice.Viewport = camera.GetViewport();
        batch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, camera.GetTransform());
        foreach (List<AnimatedSpriteInstance> layer in layers)
        {
            for (int i = 0; i < layer.Count; i++)
            {
                layer[i].Draw(batch);
            }
        }
        batch.End();
        game.GraphicsDevice.Viewport = previous;
        base.Draw(gameTime);
    }
}
