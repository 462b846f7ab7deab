using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

/// <summary>
/// Ring menu over a UiElement tree, in the coordinates of the viewport it is drawn in. The
/// children of the current element sit on a circle around the point where the menu was opened;
/// activating one with children opens those, a leaf runs its action. It opens by growing from its
/// centre over OpenSeconds.
/// </summary>
public sealed class RadialMenu
{
    private const float OpenSeconds = 0.15f;

    private UiElement root;
    private UiElement current;
    private Vector2 center;
    private float radius;
    private int itemSize;
    private int hovered = -1;
    private bool open;
    private float opening;

    public bool IsOpen()
    {
        return open;
    }

    public void SetRoot(UiElement element)
    {
        root = element;
    }

    public void SetRadius(float value)
    {
        radius = value;
    }

    public void SetItemSize(int value)
    {
        itemSize = value;
    }

    public void Open(Vector2 position)
    {
        center = position;
        current = root;
        hovered = -1;
        opening = 0f;
        open = true;
    }

    public void Close()
    {
        open = false;
        hovered = -1;
    }

    /// <summary>
    /// Hovers the item whose centre is nearest to the point, if it lies within one item size.
    /// </summary>
    public void HoverAt(Point point)
    {
        hovered = -1;
        if (!open || current.IsLeaf())
        {
            return;
        }
        float best = itemSize;
        for (int i = 0; i < current.GetChildren().Count; i++)
        {
            float distance = Vector2.Distance(ItemCenter(i, radius), new Vector2(point.X, point.Y));
            if (distance <= best)
            {
                best = distance;
                hovered = i;
            }
        }
    }

    /// <summary>
    /// A click on no item closes the menu. An item with children opens them; a leaf runs its
    /// action, and the menu stays open only for toggles, so their new state shows.
    /// </summary>
    public void ActivateHovered()
    {
        if (hovered < 0)
        {
            Close();
            return;
        }
        UiElement item = current.GetChildren()[hovered];
        if (!item.IsLeaf())
        {
            current = item;
            hovered = -1;
            return;
        }
        item.Activate();
        if (!item.IsToggleable())
        {
            Close();
        }
    }

    public void Update(GameTime gameTime)
    {
        if (open && opening < 1f)
        {
            opening = Math.Min(1f, opening + (float)gameTime.ElapsedGameTime.TotalSeconds / OpenSeconds);
        }
    }

    /// <summary>
    /// Draws the current element's texture behind the ring, the items (the hovered one brighter)
    /// and the hovered item's label in the centre.
    /// </summary>
    public void Draw(SpriteBatch spriteBatch, SpriteFont font)
    {
        if (!open || current.IsLeaf())
        {
            return;
        }
        float shown = radius * opening;
        spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);
        if (current.GetTexture() != null)
        {
            int size = (int)(2 * shown + itemSize);
            spriteBatch.Draw(current.GetTexture(), new Rectangle((int)center.X - size / 2, (int)center.Y - size / 2, size, size), Color.White);
        }
        for (int i = 0; i < current.GetChildren().Count; i++)
        {
            UiElement item = current.GetChildren()[i];
            if (item.GetSpriteSheet() != null)
            {
                Vector2 itemCenter = ItemCenter(i, shown);
                Rectangle destination = new Rectangle((int)itemCenter.X - itemSize / 2, (int)itemCenter.Y - itemSize / 2, itemSize, itemSize);
                spriteBatch.Draw(item.GetSpriteSheet().Texture, destination, item.GetFrameBounds(), i == hovered ? Color.White : Color.LightGray);
            }
        }
        if (hovered >= 0 && !string.IsNullOrEmpty(current.GetChildren()[hovered].GetLabel()))
        {
            Rectangle label = new Rectangle((int)center.X - (int)radius, (int)center.Y - itemSize / 2, 2 * (int)radius, itemSize);
            SpriteBatchTextExtensions.DrawCenteredString(spriteBatch, font, current.GetChildren()[hovered].GetLabel(), label, TextAlignment.Center, Color.White);
        }
        spriteBatch.End();
    }

    /// <summary>
    /// Items start at the top and go clockwise, evenly spaced.
    /// </summary>
    private Vector2 ItemCenter(int index, float distance)
    {
        double angle = -Math.PI / 2 + index * 2 * Math.PI / current.GetChildren().Count;
        return center + new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle)) * distance;
    }
}
