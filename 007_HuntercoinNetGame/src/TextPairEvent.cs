using Mithril.Core.EventAggregator;

/// <summary>
/// Event carrying a GameBehaviourService payload plus two strings.
/// </summary>
public sealed class TextPairEvent : EventBase<GameBehaviourService>
{
	private string firstText;

    private string secondText;

	/// <summary>
	/// Both strings are stored as given, null included, and cannot change after construction
	/// because the setters are private.
	/// </summary>
	public TextPairEvent(GameBehaviourService payload, string firstText, string secondText)
        :base(payload)
    {
        SetFirstText(firstText);
        SetSecondText(secondText);
    }

	public string GetFirstText()
    {
        return firstText;
    }

	private void SetFirstText(string firstText)
    {
        this.firstText = firstText;
    }

	public string GetSecondText()
    {
        return this.secondText;
    }

	private void SetSecondText(string secondText)
    {
        this.secondText = secondText;
    }
}
