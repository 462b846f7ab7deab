using Mithril.Core.EventAggregator;

        /// <summary>
        ///     Event that carries a name.
        /// </summary>
        public sealed class CountdownAnnouncementEvent : EventBase<CountdownComponent>
{


    /// <summary>


    ///     The name.


    /// </summary>


    private string name;

    #region Constructor(s)

    /// <summary>
    ///     Initializes a new instance of the <see cref="CountdownAnnouncementEvent" /> class.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="name">The name.</param>
    public CountdownAnnouncementEvent(CountdownComponent sender, string name)
        : base(sender)
    {



        // The name is set once here. SetName is private, so the name cannot change after
        // construction.
        SetName(name);
    }

    #endregion

    #region Accessors

    /// <summary>
    ///     Gets the name.
    /// </summary>
    /// <returns></returns>


    public string GetName()
    {
        // Null is returned if the event was created with a null name.
        return name;
    }

    /// <summary>
    ///     Sets the name.
    /// </summary>
    /// <param name="value">The value.</param>


    private void SetName(string value)
    {



        name = value;
    }

    #endregion
}
