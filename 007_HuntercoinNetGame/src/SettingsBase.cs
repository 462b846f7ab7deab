/// <summary>
/// Settings that FileHelpers.LoadFromFile reads back; an interface, so that it can stand beside
/// the class constraint there.
/// </summary>
public interface SettingsBase
{
    void Save();
}
