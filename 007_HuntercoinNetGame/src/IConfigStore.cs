using System;
using System.Collections.Generic;

using Newtonsoft.Json.Linq;

/// <summary>
/// The daemon's JSON-RPC methods, each named after the method it invokes. Values come back as
/// strings, floats or Json.NET objects and arrays.
/// </summary>
interface IConfigStore
{
    void Generate(string s);
    String GetAccountAddress(string s);
    String HighwaymanJustice(string sName);
    IEnumerable<String> ListAccounts(string s);
    /// <summary>
    /// The balance and speed getters all take a minimal confirmation count, so one name can give a
    /// different value per count.
    /// </summary>
    float GetBalance(string sName, int nmMinimalConfirmations);
    JObject SellHunter(int idx);
    int GetBlockCount();
    int GetPrisonCount();
    int GetBaseReward();
    float GetRespawnTime();
    bool IsCoinGameOver();
    float GetLastTimeReward();
    JObject GetHuntersListFull();
    String GetSectionName(string sName);
    float GetSpeed(string sName, int nmMinimalConfirmations);
    float GetSpeedEx(string sName, int nmMinimalConfirmations);
    JObject GetHunter(string huntername);
    JObject GetDefaults();
    bool HasKey(string sName);
    String GetDescription(string sValue);
    JObject GetMyMemo(int nmTreasures);
    /// <summary>
    /// The nmTreasures and bAddEnemiesMemo arguments are passed through; their rules and result
    /// sizes are left to the daemon.
    /// </summary>
    JArray GetMyMemora(int nmTreasures, bool bAddEnemiesMemo);
    JArray GetMyMemoraFast(int nmTreasures, bool bAddEnemiesMemo);
    JArray GetRichList(string sKind, int nmLastSeconds);
    bool Move(string sAccount, string sAddress, float nmMoveHuncoins, int minconf, string comment);
    String SendFrom(string sFrom, string sAccount, float nmSendHuncoins, int minconf, string sComment, string sTo);
    String SendToAddress(string sAddress, float nmSendHuncoins, string sComment, string sTo);
    void SetAccount(string sTreasureAddress, string sName);
    void SetGenerate(bool bMining, int nmAddHuntercoins);
    void SignalMove();
    JObject GetBlock(string blockHash);
}
