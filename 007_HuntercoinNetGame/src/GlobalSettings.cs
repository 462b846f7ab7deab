/// <summary>
/// File names of the behaviour configurations in the Behaviours folder; each value is its member
/// name.
/// </summary>
public static class GlobalSettings
{
    public const string BehavioursConfigurationFilename = "BehavioursConfigurationFilename";
    public const string BehavioursHunterConfigurationFilename = "BehavioursHunterConfigurationFilename";
}
