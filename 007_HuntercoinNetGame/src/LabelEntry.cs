/*
 * Holds one label's title, caption, tint and selection and visibility flags behind get and set
 * pairs. The selection flag can be changed from outside only through Select and Deselect, because
 * its setter is private.
 */
using System;
using Microsoft.Xna.Framework;

public sealed class LabelEntry
    {
    private String title;
    private String caption;
    private Color tint;
    private Boolean isSelected;
    private Boolean isVisible;

    public LabelEntry()
        {
        // A new entry starts green, unselected and hidden.
        SetTint(Color.Green); SetSelected(false); SetVisible(false);
        }

    public LabelEntry(String title, String caption, Color tint, Boolean isSelected) : this()
        {
        // The default constructor runs first through this(), so an entry built here is still
        // hidden until SetVisible(true) is called.
        SetTitle(title); SetCaption(caption); SetTint(tint); SetSelected(isSelected);
        }

    public String GetTitle()
        {
        return title;
        }

    public void SetTitle(String value)
        {
        this.title = value;
        }

    public String GetCaption()
        {
        return caption;
        }

    public void SetCaption(String value)
        {
        this.caption = value;
        }

    public Color GetTint()
        {
        return tint;
        }

    public void SetTint(Color value)
        {
        this.tint = value;
        }

    public Boolean GetIsSelected()
        {
        return isSelected;
        }

    /// <summary>
    /// Being private, this forces callers to go through Select and Deselect.
    /// </summary>
    private void SetSelected(Boolean value)
        {
        this.isSelected = value;
        }

    public Boolean GetIsVisible()
        {
        return isVisible;
        }

    public void SetVisible(Boolean value)
        {
        this.isVisible = value;
        }

    public void Select()
        {
        SetSelected(true);
        }

    public void Deselect()
        {
        SetSelected(false);
        }
    }
