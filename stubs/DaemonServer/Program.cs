// Stand-in for the game's daemon, the node that the game drives over JSON-RPC 1.0 on HTTP. It answers
// the methods of the game's JsonRpcClient and those a daemon host needs (state, wallet, names) from a
// data file and its own wallet and name records, and advances the block height on a timer. It is not a
// game server: it applies no game rules, so the game state is the data file's as it stands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DaemonServer
{
    public static class Program
    {
        /// <summary>The state key that carries the round number, i.e. the block height; the key is a hidden string's id text.</summary>
        private const string RoundKey = "-1916531091";

        private static readonly object Sync = new object();
        private static string dataPath;
        private static string user;
        private static string password;
        private static JObject wallet;
        private static JObject answers;
        private static int height;
        private static int startHeight;
        private static long startTime;
        private static int blockSeconds = 30;
        private static bool generating;
        private static int txCount;
        private static readonly JArray Pending = new JArray();
        private static readonly Random Rand = new Random();

        public static int Main(string[] args)
        {
            int port = 0;
            List<string> positional = new List<string>();
            foreach (string arg in args)
            {
                if (!arg.StartsWith("-"))
                {
                    positional.Add(arg);
                    continue;
                }
                // Daemon-style options, as a daemon host may pass them; any other option is taken and
                // ignored.
                string[] pair = arg.TrimStart('-').Split(new[] { '=' }, 2);
                string value = pair.Length > 1 ? pair[1] : string.Empty;
                switch (pair[0])
                {
                    case "rpcport": port = int.Parse(value); break;
                    case "rpcuser": user = value; break;
                    case "rpcpassword": password = value; break;
                    case "datafile": dataPath = value; break;
                    case "blocktime": blockSeconds = int.Parse(value); break;
                }
            }
            if (positional.Count > 0) port = int.Parse(positional[0]);
            if (positional.Count > 1) dataPath = positional[1];
            if (positional.Count > 3)
            {
                user = positional[2];
                password = positional[3];
            }
            if (port == 0)
            {
                Console.Error.WriteLine("usage: DaemonServer.exe <port> [state.json] [rpcuser rpcpassword] [-blocktime=seconds]");
                return 2;
            }
            dataPath = dataPath ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "state.json");

            JObject data = JObject.Parse(File.ReadAllText(dataPath));
            wallet = (JObject)data["wallet"];
            answers = (JObject)data["rpc"];
            height = startHeight = (int)data["height"];
            startTime = DateTimeOffset.UtcNow.ToUnixTimeSeconds();

            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Console.WriteLine("daemon stand-in on 127.0.0.1:{0}, height {1}, a block every {2} s", port, height, blockSeconds);
            using (new Timer(_ => NewBlocks(1), null, blockSeconds * 1000, blockSeconds * 1000))
            {
                while (true)
                {
                    HttpListenerContext context = listener.GetContext();
                    if (Handle(context))
                        return 0;
                }
            }
        }

        /// <summary>Answers one request; returns true after the stop method.</summary>
        private static bool Handle(HttpListenerContext context)
        {
            HttpListenerResponse response = context.Response;
            if (user != null && context.Request.Headers["Authorization"] != "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":" + password)))
            {
                response.StatusCode = 401;
                response.AddHeader("WWW-Authenticate", "Basic realm=\"jsonrpc\"");
                response.Close();
                return false;
            }
            JObject reply = new JObject();
            string method = null;
            try
            {
                JObject request;
                using (StreamReader reader = new StreamReader(context.Request.InputStream))
                    request = JObject.Parse(reader.ReadToEnd());
                reply["id"] = request["id"];
                method = (string)request["method"];
                JArray parameters = request["params"] as JArray ?? new JArray();
                JToken result;
                lock (Sync)
                    result = Call(method, parameters);
                reply["result"] = result ?? JValue.CreateNull();
                reply["error"] = null;
            }
            catch (Exception e)
            {
                // Like the daemons of its family, an error is an HTTP 500 with the error member set.
                RpcException rpc = e as RpcException;
                response.StatusCode = 500;
                reply["result"] = null;
                reply["error"] = new JObject { ["code"] = rpc?.Code ?? -1, ["message"] = e.Message };
            }
            byte[] body = Encoding.UTF8.GetBytes(reply.ToString(Formatting.None));
            response.ContentType = "application/json";
            response.OutputStream.Write(body, 0, body.Length);
            response.Close();
            return method == "stop" && reply["error"].Type == JTokenType.Null;
        }

        private static JToken Call(string method, JArray p)
        {
            switch (method)
            {
                case "getinfo":
                    JObject info = (JObject)answers["getinfo"].DeepClone();
                    info["balance"] = Balance(null);
                    info["blocks"] = height;
                    info["generate"] = generating;
                    return info;
                case "getblockcount":
                    return height;
                case "getblockhash":
                    return BlockHash((int)p[0]);
                case "getblock":
                    return Block((string)p[0]);
                case "generate":
                    NewBlocks(p.Count > 0 ? int.Parse(p[0].ToString(), CultureInfo.InvariantCulture) : 1);
                    return null;
                case "setgenerate":
                    generating = (bool)p[0];
                    return null;
                case "gethunterslistfull":
                    // The game state of the data file, read afresh, at the current height or the one asked.
                    JObject state = (JObject)JObject.Parse(File.ReadAllText(dataPath))["state"];
                    state[RoundKey] = p.Count > 0 ? (int)p[0] : height;
                    return state;
                case "gethunter":
                    return FindHunter((string)p[0]);
                case "getbalance":
                    return Balance(p.Count > 0 ? (string)p[0] : null);
                case "listaccounts":
                    return wallet["accounts"].DeepClone();
                case "getaccountaddress":
                    return AccountAddress((string)p[0]);
                case "setaccount":
                    FindAddress((string)p[0])["account"] = (string)p[1];
                    return null;
                case "listreceivedbyaddress":
                    return wallet["addresses"].DeepClone();
                case "listtransactions":
                    return Transactions(p.Count > 0 ? (string)p[0] : "*", p.Count > 1 ? (int)p[1] : 10);
                case "validateaddress":
                    return ValidateAddress((string)p[0]);
                case "move":
                    Withdraw((string)p[0], (float)p[2]);
                    Accounts()[(string)p[1]] = Balance((string)p[1]) + (float)p[2];
                    return true;
                case "sendfrom":
                    return Send((string)p[0], (string)p[1], (float)p[2]);
                case "rpc_method_placeholder_5":
                    // Shaped as a send to an address from the default account.
                    return Send(string.Empty, (string)p[0], (float)p[1]);
                case "name_list":
                    return wallet["names"].DeepClone();
                case "name_pending":
                    return Pending.DeepClone();
                case "name_new":
                    string rand = Rand.Next().ToString("x8") + Rand.Next().ToString("x8");
                    return new JArray(NameOperation((string)p[0], "name_new", string.Empty), rand);
                case "name_firstupdate":
                    // [name, rand, txid, value] after a name_new, or [name, value] for a new player.
                    return NameOperation((string)p[0], "name_firstupdate", Text(p[p.Count >= 4 ? 3 : 1]));
                case "name_register":
                    // [name, value(, address)]: a new player in one step, confirmed like a first update.
                    return NameOperation((string)p[0], "name_firstupdate", Text(p[1]));
                case "gettransaction":
                    return wallet["transactions"].FirstOrDefault(t => (string)t["txid"] == (string)p[0]) ?? throw new RpcException(-5, "Invalid or non-wallet transaction id");
                case "name_update":
                    return NameOperation((string)p[0], "name_update", Text(p[1]));
                case "stop":
                    return "stopping";
            }
            // Game-specific methods the data file answers, by method and argument count or by method.
            JToken answer = answers[method + "/" + p.Count] ?? answers[method];
            if (answer == null)
                throw new RpcException(-32601, "Method not found: " + method);
            return answer.DeepClone();
        }

        /// <summary>Advances the height: pending name operations are confirmed (a first update makes
        /// the name the wallet's) and every wallet transaction gains a confirmation.</summary>
        private static void NewBlocks(int count)
        {
            lock (Sync)
            {
                for (int i = 0; i < count; i++)
                {
                    height++;
                    foreach (JObject tx in wallet["transactions"])
                        tx["confirmations"] = (int)tx["confirmations"] + 1;
                    foreach (JObject pending in Pending.Where(t => (string)t["op"] == "name_firstupdate"))
                        ((JArray)wallet["names"]).Add(new JObject { ["name"] = pending["name"], ["value"] = pending["value"], ["address"] = AccountAddress(string.Empty), ["dead"] = false, ["transferred"] = false });
                    Pending.Clear();
                }
                Console.WriteLine("block {0}", height);
            }
        }

        private static string BlockHash(int h)
        {
            // A real daemon returns the block's actual hash here; this stub returns the height as
            // 64 hex digits (height 255 gives 62 zeros then ff), which Block parses back into a
            // height.
            return h.ToString("x64");
        }

        private static JObject Block(string hash)
        {
            int h = int.Parse(hash, NumberStyles.HexNumber);
            if (h > height || h < 0)
                throw new RpcException(-5, "Block not found");
            // A real daemon's block also lists its transactions, merkle root and more; this stub
            // gives only these fields, with the time derived from the height: 10 blocks past the
            // start at 30 s each is the start time plus 300.
            JObject block = new JObject { ["hash"] = hash, ["height"] = h, ["confirmations"] = height - h + 1, ["time"] = startTime + (h - startHeight) * blockSeconds };
            if (h > 0)
                block["previousblockhash"] = BlockHash(h - 1);
            return block;
        }

        private static JToken FindHunter(string fullName)
        {
            int dot = fullName.LastIndexOf('.');
            JObject players = (JObject)JObject.Parse(File.ReadAllText(dataPath))["state"]["-1916521097"];
            return dot > 0 ? players[fullName.Substring(0, dot)]?[fullName.Substring(dot + 1)] : null;
        }

        private static JObject Accounts()
        {
            return (JObject)wallet["accounts"];
        }

        /// <summary>One account's balance, or the whole wallet's when none is named.</summary>
        private static float Balance(string account)
        {
            if (account == null)
                return Accounts().Properties().Sum(a => (float)a.Value);
            return (float?)Accounts()[account] ?? 0f;
        }

        private static void Withdraw(string account, float amount)
        {
            if (Balance(account) < amount)
                throw new RpcException(-6, "Insufficient funds");
            Accounts()[account] = Balance(account) - amount;
        }

        private static string Send(string account, string address, float amount)
        {
            Withdraw(account, amount);
            string txid = AddTransaction(account, address, -amount);
            Console.WriteLine("sent {0} from account '{1}' to {2}: {3}", amount, account, address, txid);
            return txid;
        }

        private static string AddTransaction(string account, string address, float amount)
        {
            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            string txid = (++txCount).ToString("x8") + now.ToString("x56");
            ((JArray)wallet["transactions"]).Add(new JObject { ["account"] = account, ["address"] = address, ["category"] = "send", ["amount"] = amount, ["confirmations"] = 0, ["txid"] = txid, ["time"] = now, ["timereceived"] = now });
            return txid;
        }

        private static JArray Transactions(string account, int count)
        {
            IEnumerable<JToken> all = wallet["transactions"].Where(t => account == "*" || (string)t["account"] == account);
            return new JArray(all.Skip(Math.Max(0, all.Count() - count)).Select(t => t.DeepClone()));
        }

        private static JObject FindAddress(string address)
        {
            JArray addresses = (JArray)wallet["addresses"];
            JObject entry = addresses.Children<JObject>().FirstOrDefault(a => (string)a["address"] == address);
            if (entry == null)
            {
                entry = new JObject { ["address"] = address, ["account"] = string.Empty, ["label"] = string.Empty, ["amount"] = 0, ["confirmations"] = 0 };
                addresses.Add(entry);
            }
            return entry;
        }

        /// <summary>The account's first address; a new one is made for an account that has none.</summary>
        private static string AccountAddress(string account)
        {
            JToken entry = wallet["addresses"].FirstOrDefault(a => (string)a["account"] == account);
            if (entry != null)
                return (string)entry["address"];
            string address = "H" + Rand.Next().ToString("x8") + Rand.Next().ToString("x8");
            FindAddress(address)["account"] = account;
            return address;
        }

        private static JObject ValidateAddress(string address)
        {
            bool mine = wallet["addresses"].Any(a => (string)a["address"] == address);
            // A real daemon checks the base58 encoding and its checksum; this stub takes any
            // nonempty string of letters and digits as valid.
            return new JObject { ["isvalid"] = !string.IsNullOrEmpty(address) && address.All(char.IsLetterOrDigit), ["address"] = address, ["ismine"] = mine };
        }

        /// <summary>Records a name operation as pending (the shape PendingName reads) and returns its txid.</summary>
        private static string NameOperation(string name, string op, string value)
        {
            string txid = AddTransaction(string.Empty, AccountAddress(string.Empty), 0f);
            Pending.Add(new JObject { ["name"] = name, ["txid"] = txid, ["op"] = op, ["value"] = value, ["ismine"] = true });
            Console.WriteLine("{0} {1} {2}: {3}", op, name, value, txid);
            return txid;
        }

        private static string Text(JToken value)
        {
            return value.Type == JTokenType.String ? (string)value : value.ToString(Formatting.None);
        }

        private sealed class RpcException : Exception
        {
            public RpcException(int code, string message) : base(message)
            {
                this.Code = code;
            }

            public int Code { get; }
        }
    }
}
