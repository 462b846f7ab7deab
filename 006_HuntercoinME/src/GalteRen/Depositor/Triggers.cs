namespace HuntercoinME.GalteRen.Depositor
{
    /// <summary>
    /// Same name as the Collector and Scary enums; qualify by namespace where they meet.
    /// </summary>
    public enum Triggers
    {
        /// <summary>
        /// The hunter has stopped and is going to the bank.
        /// </summary>
        GoToBank,
        /// <summary>
        /// The hunter has arrived to the bank.
        /// </summary>
        ArrivedAtBank
    }
}
