using System;
using System.Linq;

namespace HuntercoinME.GalteRen.Scary
{
    /// <summary>
    /// Declared in the Scary namespace although it sits under Defender. Values follow declaration
    /// order from 0.
    /// </summary>
    public enum Triggers
    {
        /// <summary>
        /// The hunter is in safety, no threats around it. Nothing has been modified.
        /// </summary>
        Safe,
        /// <summary>
        /// An enemy hunter is in the Warning Range. The hunter is trying to move away from the enemy.
        /// </summary>
        EnemyInWarningRange,
        /// <summary>
        /// An enemy hunter is in the Panic Range. The hunter is going to a shelter.
        /// </summary>
        EnemyInPanicRange,
        /// <summary>
        /// An enemy hunter is in the Panic Range and there is no shelter to go. The hunter has activated its escape.
        /// </summary>
        CannotEscape
    }
}
