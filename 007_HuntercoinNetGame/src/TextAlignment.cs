using System;

/// <summary>
/// Flags read by SpriteBatchTextExtensions.DrawCenteredString; with no flag the text is centred on
/// both axes.
/// </summary>
[Flags]
public enum TextAlignment
{
    Center = 0,
    AlignLeft = 1,
    AlignRight = 2,
    AlignTop = 4,
    AlignBottom = 8,
    Bottom = AlignBottom,
    TopCenter = AlignTop,
    TopLeft = AlignTop | AlignLeft
}
