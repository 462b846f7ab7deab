/*
 * Calls a JSON-RPC service over HTTP POST and exposes its methods as typed calls. Each wrapper
 * passes a method name and arguments to Invoke, which adds the instance Timeout and hands them to
 * SendRequest. SendRequest builds one request using the Endpoint and Credentials fields and
 * returns the parsed reply object. The wrappers then read the reply's "result" property and
 * convert it with a cast, an as-cast or ToString. Endpoint must be set before any call, because
 * the request is created from it.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

public class JsonRpcClient : IConfigStore
{
    public System.Uri Endpoint;
    public System.Net.ICredentials Credentials;
    public int Timeout;

    public JsonRpcClient() { }
    public JsonRpcClient(string uri, int timeout) { this.Endpoint = new System.Uri(uri); this.Timeout = timeout; }

    public JObject Invoke(string method, params object[] parameters)
    {
        return SendRequest(method, this.Timeout, parameters);
    }
    /// <summary>
    /// Virtual, so a subclass can replace the transport while every wrapper still goes through
    /// Invoke.
    /// </summary>
    public virtual JObject SendRequest(string method, int timeout, params object[] parameters)
    {
        System.Net.HttpWebRequest req = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(Endpoint);
        req.Credentials = Credentials;
        // HttpWebRequest.Timeout is in milliseconds, so the constructor's timeout argument is in
        // milliseconds too.
        req.Timeout = timeout;
        req.ContentType = "application/json-rpc";
        req.Method = "POST";

        JObject jsonReq = new JObject();
        jsonReq["jsonrpc"] = "1.0";
        // Every request carries the same id; each call waits for its own reply, so the id is never
        // used to match replies.
        jsonReq["id"] = "1";
        jsonReq["method"] = method;
        // Parameters are sent as a JSON array in call order; with none, the params property is
        // left out, as in GetBalance without a name.
        if (parameters != null && parameters.Length > 0)
        {
            JArray paramArray = new JArray();
            foreach (object p in parameters)
                paramArray.Add(p);
            jsonReq.Add(new JProperty("params", paramArray));
        }

        string jReq = Newtonsoft.Json.JsonConvert.SerializeObject(jsonReq);
        var data = System.Text.Encoding.UTF8.GetBytes(jReq);
        // ContentLength is the UTF-8 byte count, not the character count, and it has to be set
        // before the request stream is opened.
        req.ContentLength = data.Length;
        using (var requestStream = req.GetRequestStream())
            requestStream.Write(data, 0, data.Length);
        // GetResponse throws WebException for an HTTP error status, so only a success reply
        // reaches the parse below.
        using (System.Net.WebResponse rawRep = req.GetResponse())
        using (System.IO.Stream reply = rawRep.GetResponseStream())
        using (var r = new System.IO.StreamReader(reply))
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<JObject>(r.ReadToEnd());
        }
    }

    public void Generate(string s)
    { Invoke("generate", s); }

    /// <summary>
    /// The JObject indexer gives null when the reply has no "result", so ToString here and in the
    /// other string wrappers then throws NullReferenceException.
    /// </summary>
    public string GetAccountAddress(string s)
    { return Invoke("getaccountaddress", s)["result"].ToString(); }

    public string HighwaymanJustice(string sName)
    { return Invoke("highwaymanjustice", sName)["result"].ToString(); }

    public IEnumerable<string> ListAccounts(string s)
    { JToken r = Invoke("listaccounts", s)["result"]; return System.Linq.Enumerable.Select(r, j => j.ToString()); }

    public float GetBalance(string sName = null, int nmMinimalConfirmations = 1)
    {
        // With a name, both the name and the minimum confirmation count are sent; without one, no
        // parameters go out and nmMinimalConfirmations is ignored.
        if (sName != null)
            return (float)Invoke("getbalance", sName, nmMinimalConfirmations)["result"];
        else
            return (float)Invoke("getbalance")["result"];
    }

    /// <summary>
    /// The as-cast yields null when "result" is not an object, so the JObject and JArray wrappers
    /// return null instead of throwing.
    /// </summary>
    public JObject SellHunter(int idx)
    { return Invoke("sellhunter", idx)["result"] as JObject; }

    public int GetBlockCount()
    { return (int)Invoke("getblockcount")["result"]; }

    public int GetPrisonCount()
    { return (int)Invoke("getprisoncount")["result"]; }

    public int GetBaseReward()
    { return (int)Invoke("getbase_reward")["result"]; }

    public float GetRespawnTime()
    { return (float)Invoke("rpc_method_placeholder_1")["result"]; }

    public bool IsCoinGameOver()
    { return (bool)Invoke("iscoingameover")["result"]; }

    public float GetLastTimeReward()
    { return (float)Invoke("getlasttimereward")["result"]; }

    public JObject GetHuntersListFull()
    { return Invoke("gethunterslistfull")["result"] as JObject; }

    public string GetSectionName(string sName)
    { return Invoke("rpc_method_placeholder_2", sName)["result"].ToString(); }

    public float GetSpeed(string sName, int nmMinimalConfirmations = 1)
    { return (float)Invoke("get_speed", sName, nmMinimalConfirmations)["result"]; }

    public float GetSpeedEx(string sName, int nmMinimalConfirmations = 1)
    { return (float)Invoke("get_speedEx", sName, nmMinimalConfirmations)["result"]; }

    public JObject GetHunter(string huntername)
    { return Invoke("gethunter", huntername)["result"] as JObject; }

    public JObject GetDefaults()
    { return Invoke("rpc_method_placeholder_3")["result"] as JObject; }

    public bool HasKey(string sName)
    { return (bool)Invoke("rpc_method_placeholder_3", sName)["result"]; }

    public string GetDescription(string sValue = "")
    { return Invoke("rpc_method_placeholder_4", sValue)["result"].ToString(); }

    public JObject GetMyMemo(int nmTreasures = 1)
    { return Invoke("getmymemo", nmTreasures)["result"] as JObject; }

    public JArray GetMyMemora(int nmTreasures = 1, bool bAddEnemiesMemo = false)
    { return Invoke("getmymemora", nmTreasures, bAddEnemiesMemo)["result"] as JArray; }
    public JArray GetMyMemoraFast(int nmTreasures = 1, bool bAddEnemiesMemo = false)
    { return Invoke("getmymemora_fast", nmTreasures, bAddEnemiesMemo)["result"] as JArray; }

    public JArray GetRichList(string sKind, int nmLastSeconds = 10)
    { return Invoke("getrichlist", sKind, nmLastSeconds)["result"] as JArray; }

    public bool Move(string sAccount, string sAddress, float nmMoveHuncoins, int minconf = 1, string comment = "")
    { return (bool)Invoke("move", sAccount, sAddress, nmMoveHuncoins, minconf, comment)["result"]; }

    public string SendFrom(string sFrom, string sAccount, float nmSendHuncoins, int minconf = 1, string sComment = "", string sTo = "")
    { return Invoke("sendfrom", sFrom, sAccount, nmSendHuncoins, minconf, sComment, sTo)["result"].ToString(); }

    /// <summary>
    /// A null comment or recipient becomes an empty string, so all four parameters are always sent.
    /// </summary>
    public string SendToAddress(string sAddress, float nmSendHuncoins, string sComment, string sTo)
    { return Invoke("rpc_method_placeholder_5", sAddress, nmSendHuncoins, sComment ?? string.Empty, sTo ?? string.Empty)["result"].ToString(); }

    public void SetAccount(string sTreasureAddress, string sName)
    { Invoke("setaccount", sTreasureAddress, sName); }

    public void SetGenerate(bool bMining, int nmAddHuntercoins = 1)
    { Invoke("setgenerate", bMining, nmAddHuntercoins); }

    public void SignalMove()
    { Invoke("signalmove"); }

    public JObject GetBlock(string blockHash)
    { return Invoke("getblock", blockHash)["result"] as JObject; }
}
