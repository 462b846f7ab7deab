/*
 * Declares remote calls for player profiles, sessions, listings, template rendering, error reports
 * and sign-in, with structured results as Json.NET objects and arrays. No implementation is shown,
 * so what each call returns on failure is up to the implementer.
 */
using System;

using Newtonsoft.Json.Linq;

interface IRemoteDataService
{
    /// <summary>
    /// The index is nullable, so a caller can leave it unset.
    /// </summary>
    JObject GetProfile(Nullable<int> index);
    JObject GetProfileByName(string name, Nullable<int> index);
    JArray GetAllProfiles();
    JArray GetOnlinePlayers();
    JObject GetSession(string id);
    string RenderTemplate(string template, JObject data, string target);
    JArray GetListing(string category);
    string SendErrorReport(string user, string origin, string message, JObject exception);
    JObject GetDetails(string id);
    JArray GetRecentEntries();
    bool IsValidScore(float score);
    bool IsValidName(string name);
    bool IsConnected();
    string RenderMessage(string template, JObject data, string target);
    string FormatDuration(string label, float amount, string unit, string prefix, string suffix);
    bool SignIn(string user, string password, bool strict);
    bool CanJoin(int index);
    bool IsBanned(int index);
}
