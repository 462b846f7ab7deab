using System;

namespace HuntercoinME.Behaviour.SDK
{
    public enum TargetType
    {
        Hunter,
        Bank,
        Loot,
        Heart
    }

    [Flags]
    public enum TargetAttributes
    {
        None = 0
    }

    /// <summary>
    /// A target a behaviour has claimed, so that other behaviours leave it alone.
    /// </summary>
    public class TargetAcquired
    {
        public TargetType TargetType { get; set; }
        public TargetAttributes Attributes { get; set; }
        public string Name { get; set; }
        public object Owner { get; set; }
    }
}
