/*
 * A node in a tree of clickable UI items, each with a label, sprite-sheet frames for its normal
 * and toggled states, and an optional action. AddChild links parent and child, GetFrameBounds
 * picks the rectangle to draw, and Activate flips the toggle state before it runs the action.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

public sealed class UiElement
{
    /// <summary>
    /// The parameterless form leaves no sprite sheet and frame indexes of -1, so GetFrameBounds
    /// returns Rectangle.Empty until a sheet is set.
    /// </summary>
    public UiElement() : this(string.Empty, null, -1, -1, null)
    { }
    /// <summary>
    /// One index serves as both the normal and the toggled frame, so toggling such an element does
    /// not change its image.
    /// </summary>
    public UiElement(string label, SpriteSheet spriteSheet, int index, UiElementAction action) : this(label, spriteSheet, index, index, action)
    { }
    public UiElement(string label, SpriteSheet spriteSheet, int idx, int toggled, UiElementAction action)
    {
        SetLabel(label);
        SetSpriteSheet(spriteSheet);
        SetFrameIndex(idx);
        SetToggledFrameIndex(toggled);
        // No constructor sets toggleable, so it starts false, and SetToggleable must be called
        // before Activate will flip the state.
        _Action = action;
    }

    private List<UiElement> _Children;
    public UiElement parent;

    public List<UiElement> GetChildren()
    {
        return _Children;
    }
    public void SetChildren(List<UiElement> value)
    {
        _Children = value;
    }
    /// <summary>
    /// Creates the list on first use and sets the child's parent, then returns the child so it can
    /// take children of its own. SetChildren, by contrast, sets no parent on its items.
    /// </summary>
    public UiElement AddChild(UiElement child)
    {
        if (_Children == null)
        {
            _Children = new List<UiElement>();
        }
        child.parent = this;
        _Children.Add(child);
        return child;
    }

    /// <summary>Sprite sheet used for rendering.</summary>
    private SpriteSheet _SpriteSheet;
    public SpriteSheet GetSpriteSheet()
    {
        return _SpriteSheet;
    }
    public void SetSpriteSheet(SpriteSheet value)
    {
        _SpriteSheet = value;
    }

    /// <summary>Rendering options for current object.</summary>
    public Rectangle GetFrameBounds()
    {
        // The toggled frame is drawn only when the element is both toggleable and toggled. For
        // example, with normal index 2, toggled index 3, toggled true but not toggleable, frame 2
        // is drawn.
        return (GetSpriteSheet() != null) ? GetSpriteSheet().GetFrameRectangle(IsToggleable() && IsToggled() ? GetToggledFrameIndex() : GetFrameIndex()) : Rectangle.Empty;
    }

    /// <summary>Index of normal image to render.</summary>
    private int _FrameIndex;
    public int GetFrameIndex()
    {
        return _FrameIndex;
    }
    public void SetFrameIndex(int value)
    {
        _FrameIndex = value;
    }

    /// <summary>Index of image to render when the element is toggled.</summary>
    private int _ToggledFrameIndex;
    public int GetToggledFrameIndex()
    {
        return _ToggledFrameIndex;
    }
    public void SetToggledFrameIndex(int value)
    {
        _ToggledFrameIndex = value;
    }

    /// <summary>If set to true on a toggleable element, the toggled index is rendered.</summary>
    private bool _IsToggled;
    public bool IsToggled()
    {
        return _IsToggled;
    }
    public void SetToggled(bool value)
    {
        _IsToggled = value;
    }

    private Texture2D _Texture;
    public Texture2D GetTexture()
    {
        return _Texture;
    }
    public void SetTexture(Texture2D value)
    {
        _Texture = value;
    }

    private string _Label;
    public string GetLabel()
    {
        return _Label;
    }
    public void SetLabel(string value)
    {
        _Label = value;
    }

    private bool _IsToggleable;
    public bool IsToggleable()
    {
        return _IsToggleable;
    }
    public void SetToggleable(bool value)
    {
        _IsToggleable = value;
    }

    /// <summary>Check if current object has no children.</summary>
    public bool IsLeaf()
    {
        // A null list and an empty list both count as a leaf.
        if (_Children == null)
        {
            return true;
        }
        return _Children.Count == 0;
    }

    /// <summary>Action to trigger if user clicks on current element.</summary>
    private UiElementAction _Action;
    public UiElementAction GetAction()
    {
        return _Action;
    }
    public void SetAction(UiElementAction value)
    {
        _Action = value;
    }

    public void Activate()
    {
        if (IsToggleable())
        {
            SetToggled(!IsToggled());
        }

        // A null action is skipped, so activating a toggle-only element just flips its state.
        if (GetAction() != null)
        {
            GetAction().Invoke(this);
        }
    }
}
