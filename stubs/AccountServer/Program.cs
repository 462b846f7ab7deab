// Stand-in for the account web API that the game's ApiClient calls: its JSON envelope (a JSON-RPC 1.0
// style request; the reply's "data", or "Error" with message and code) over HTTP. It signs in the one
// account it is started with, lists subscription plans and news from its data file, answers billing
// as unpaid (a payment request is only recorded) and appends error reports to its log. Method names
// are the id texts of the client's hidden strings, as its StringTable returns them.
using System;
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace AccountServer
{
    public static class Program
    {
        private static JObject data;
        private static string account;
        private static string password;
        private static string logPath;
        private static int payments;

        public static int Main(string[] args)
        {
            if (args.Length < 4)
            {
                Console.Error.WriteLine("usage: AccountServer.exe <port> <account.json> <account> <password> [log file]");
                return 2;
            }
            data = JObject.Parse(File.ReadAllText(args[1]));
            account = args[2];
            password = args[3];
            logPath = args.Length > 4 ? args[4] : "AccountServer.log";

            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + args[0] + "/");
            listener.Start();
            Console.WriteLine("account API stand-in on 127.0.0.1:{0} for account {1}, log {2}", args[0], account, logPath);
            while (true)
            {
                Handle(listener.GetContext());
            }
        }

        private static void Handle(HttpListenerContext context)
        {
            JObject reply = new JObject();
            try
            {
                JObject request;
                using (StreamReader reader = new StreamReader(context.Request.InputStream))
                    request = JObject.Parse(reader.ReadToEnd());
                reply["id"] = request["id"];
                JToken result = Call((string)request["method"], request["params"] as JArray ?? new JArray());
                reply["data"] = result ?? JValue.CreateNull();
            }
            catch (ApiException e)
            {
                // A refusal is an answer, not a failure: HTTP 200 with the envelope's Error member,
                // which the client's yes/no methods test for.
                reply["Error"] = new JObject { ["message"] = e.Message, ["code"] = e.Code };
            }
            catch (Exception e)
            {
                context.Response.StatusCode = 500;
                reply["Error"] = new JObject { ["message"] = e.Message, ["code"] = -1 };
            }
            byte[] body = Encoding.UTF8.GetBytes(reply.ToString(Formatting.None));
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }

        private static JToken Call(string method, JArray p)
        {
            switch (method)
            {
                case "-1916494809":
                    // IsValidName(name): the user check before sign-in.
                    CheckAccount((string)p[0]);
                    return true;
                case "-1916494710":
                    // SignIn(name, password, flag): the sign-in.
                    CheckAccount((string)p[0]);
                    if ((string)p[1] != password)
                    {
                        Log("sign-in refused: " + p[0]);
                        throw new ApiException(2, "Wrong password");
                    }
                    Log("signed in: " + p[0]);
                    return true;
                case "-1916494403":
                    // GetListing(name): the subscription plans.
                    return data["plans"];
                case "-1916494453":
                    // GetRecentEntries(): the news.
                    return data["news"];
                case "-1916494594":
                    // FormatDuration(name, amount, a, b, c): a payment request, recorded and never paid.
                    payments++;
                    Log("payment request " + payments + " (unpaid): " + p.ToString(Formatting.None));
                    return payments.ToString();
                case "-1916494848":
                    // GetDetails(name): the paid subscription, of which there is none.
                    return null;
                case "-1916494766":
                    // SendErrorReport(user, origin, [message,] exception): an error report.
                    Log("error report: " + p.ToString(Formatting.None));
                    return string.Empty;
            }
            // The other methods are answered from the data file; a method it lacks answers an error.
            JToken answer = data["answers"][method];
            if (answer == null)
                throw new ApiException(-32601, "Unknown method " + method);
            return answer;
        }

        private static void CheckAccount(string name)
        {
            if (name != account)
            {
                Log("unknown account refused: " + name);
                throw new ApiException(1, "Unknown account");
            }
        }

        private static void Log(string line)
        {
            line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss ") + line;
            Console.WriteLine(line);
            File.AppendAllText(logPath, line + Environment.NewLine);
        }

        private sealed class ApiException : Exception
        {
            public ApiException(int code, string message) : base(message)
            {
                this.Code = code;
            }

            public int Code { get; }
        }
    }
}
