using System;
using System.Collections.Generic;

using Newtonsoft.Json.Linq;

/// <summary>
/// Configuration read by key, level, index or page. Values come back as strings, floats or Json.NET
/// objects and arrays.
/// </summary>
interface IConfigStore
{
    void ClearEntry(string key);
    String GetValue(string key);
    String GetDisplayName(string key);
    IEnumerable<String> ListKeys(string section);
    /// <summary>
    /// The scaled, adjusted and base getters all take a level, so one key can give a different
    /// value per level.
    /// </summary>
    float GetScaledValue(string key, int level);
    JObject GetItemDefinition(int index);
    int GetCount();
    int GetMaxLevel();
    int GetPlayerCount();
    float GetRespawnTime();
    bool IsEnabled();
    float GetDefaultScale();
    JObject GetRootSection();
    String GetSectionName(string key);
    float GetAdjustedValue(string key, int level);
    float GetBaseValue(string key, int level);
    JObject GetSection(string name);
    JObject GetDefaults();
    bool HasKey(string key);
    String GetDescription(string key);
    JObject GetItemDetails(int index);
    /// <summary>
    /// The page and includeDetails arguments are passed through; paging rules and result sizes are
    /// left to the implementation.
    /// </summary>
    JArray GetItemList(int page, bool includeDetails);
    JArray GetFilteredItemList(int page, bool includeDetails);
    JArray GetEntries(string key, int count);
    bool TryApplyRule(string rule, string target, float amount, int level, string option);
    String FormatMessage(string template, string target, float amount, int level, string option, string suffix);
    String BuildLabel(string text, float amount, string prefix, string suffix);
    void SetValue(string key, string value);
    void SetFlagLevel(bool flag, int level);
    void ResetAll();
    JObject GetObject(string key);
}
