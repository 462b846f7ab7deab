namespace HuntercoinME.GalteRen.Collector
{
    /// <summary>
    /// Members number from 0 in declaration order, so inserting one shifts the values of all later
    /// members. Each behaviour namespace declares its own Triggers, so qualify the name when more
    /// than one is in scope.
    /// </summary>
    public enum Triggers
    {
        /// <summary>
        /// The hunter is going to the target area.
        /// </summary>
        GoToTargetArea,
        /// <summary>
        /// The hunter has arrived to the target area.
        /// </summary>
        ArrivedAtTargetArea,
        /// <summary>
        /// The hunter is currently searching coins.
        /// </summary>
        SearchCoins,
        /// <summary>
        /// The hunter is going to deposit his coins.
        /// </summary>
        GoToBank,
        /// <summary>
        /// The hunter has arrived to the bank.
        /// </summary>
        ArrivedAtBank,
        /// <summary>
        /// The hunter's coin limit is reached.
        /// </summary>
        ReachedMaximumLoot,
        /// <summary>
        /// The hunter has harvested the coin area.
        /// </summary>
        CoinAreaHarvested,
        /// <summary>
        /// The hunter is out of the target. 
        /// </summary>
        OutOfTargetArea
    }
}
