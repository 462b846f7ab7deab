/// <summary>
/// The element acted on is the only argument, so one delegate can serve many elements.
/// </summary>
public delegate void UiElementAction(UiElement element);
