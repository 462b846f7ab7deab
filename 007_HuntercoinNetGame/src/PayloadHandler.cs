public delegate void PayloadHandler(UiElement element);
