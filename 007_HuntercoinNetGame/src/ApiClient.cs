/*
 * Wraps a JSON-RPC client so that each remote data call becomes one method. Most methods log a
 * debug line, call a remote method whose name comes from StringTable, and return the reply's
 * "data" field. The yes/no methods instead report whether the reply has an "Error" property. The
 * SendRequest override turns web errors that carry a response body into ServerException values
 * built from that body's "Error" object. Errors with no response are logged and rethrown.
 */
using System.Text;
using Newtonsoft.Json.Linq;
using System.Net;
using System.IO;
using Newtonsoft.Json;
using NLog;
using Mithril.Core;
using HuntercoinNetGame.Entity;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using TomShane.Neoforce.Controls;
using Microsoft.Xna.Framework.Input;

#region Components
public sealed class ApiClient : JsonRpcClient, IRemoteDataService
{
	/// <summary>
	/// The base receives the root URL and a timeout of 120000. GetSession's session-less branch
	/// passes 240000 explicitly for its one longer request.
	/// </summary>
	public ApiClient(string rootUrl) : base(rootUrl, 120000) { }
	public override JObject SendRequest(string method, int timeout, params object[] parameter)
	{
		try
		{
			return base.SendRequest(method, timeout, parameter);
		}
		catch (WebException e)
		{
			// A response body is present only when the server answered, for example with an error
			// status. Failures such as a broken connection take the else branch.
			if (e.Response != null)
			{
				using (Stream responseStream = e.Response.GetResponseStream())
				{
					using (StreamReader reader = new StreamReader(responseStream))
					{
						// The body must parse as JSON, or DeserializeObject throws a JSON reader
						// error rather than ServerException. If the body lacks an "Error"
						// property, the cast yields null and ServerException is built from null.
						throw new ServerException((JObject)JsonConvert.DeserializeObject<JObject>(reader.ReadToEnd())["Error"]);
					}
				}
			}
			else
			{
				MainGame.Log.Error("V1 method error", e);
				// Without a response there is no body to parse, so the original WebException is
				// rethrown after logging.
				throw e;
			}
		}
	}

	public JObject GetProfile(int? hunterId)
	{
		MainGame.Log.Debug(StringTable.GetString(-1916494207));
		if (hunterId.HasValue)
			return Invoke(StringTable.GetString(-1916494165), new object[] { hunterId })["data"] as JObject;
		else
			return Invoke(StringTable.GetString(-1916494165), new object[0])["data"] as JObject;
	}

	public JObject GetProfileByName(string name, int? hunterId)
	{
		MainGame.Log.Debug(StringTable.GetString(-1916516147));
		if (hunterId.HasValue)
			return Invoke(StringTable.GetString(-1916494524), new object[] { name, hunterId })["data"] as JObject;
		else
			return Invoke(StringTable.GetString(-1916494524), new object[] { name })["data"] as JObject;
	}

	public JArray GetAllProfiles()
	{
		MainGame.Log.Debug(StringTable.GetString(-1916494482));
		return Invoke(StringTable.GetString(-1916494474), new object[0])["data"] as JArray;
	}

	public JArray GetOnlinePlayers()
	{
		MainGame.Log.Debug(StringTable.GetString(-1916494586));
		return Invoke(StringTable.GetString(-1916494551), new object[0])["data"] as JArray;
	}

	public JObject GetSession(string session)
	{
		MainGame.Log.Debug(StringTable.GetString(-1916494540));
		// A null session sends no arguments and goes straight through SendRequest with the longer
		// timeout instead of Invoke.
		if (session != null)
			return Invoke(StringTable.GetString(-1916494380), new object[] { session })["data"] as JObject;
		else
			return SendRequest(StringTable.GetString(-1916494380), 240000, new object[0])["data"] as JObject;
	}

	public string RenderTemplate(string name, JObject values, string language)
	{
		MainGame.Log.Debug(StringTable.GetString(-1916494339));
		// The values are sent as compact JSON text, and the language is appended as a third
		// argument only when given.
		if (language != null)
			return Invoke(StringTable.GetString(-1916506809), new object[] { name, values.ToString(Formatting.None), language })["data"].ToString();
		else
			return Invoke(StringTable.GetString(-1916506809), new object[] { name, values.ToString(Formatting.None) })["data"].ToString();
	}

	public JArray GetRecentEntries()
	{
		return Invoke(StringTable.GetString(-1916494453), new object[0])["data"] as JArray;
	}

	public JArray GetListing(string name)
	{
		MainGame.Log.Debug(StringTable.GetString(-1916494441));
		return Invoke(StringTable.GetString(-1916494403), new object[] { name })["data"] as JArray;
	}

	public string SendErrorReport(string user, string origin, string message, JObject exception)
	{
		MainGame.Log.Debug(StringTable.GetString(-1916494772));
		// The request carries four arguments when the message is given and three when it is null.
		if (message == null)
			return Invoke(StringTable.GetString(-1916494766), new object[] { user, origin, exception.ToString(Formatting.None) })["data"].ToString();
		else
			return Invoke(StringTable.GetString(-1916494766), new object[] { user, origin, message, exception.ToString(Formatting.None) })["data"].ToString();
	}

	public JObject GetDetails(string name)
	{
		MainGame.Log.Debug(StringTable.GetString(-1916494727));
		return Invoke(StringTable.GetString(-1916494848), new object[] { name })["data"] as JObject;
	}

	public bool IsValidScore(float score)
	{
		// The reply's "data" is cast directly to bool, so it must hold a boolean value.
		return (bool)Invoke(StringTable.GetString(-1916494832), new object[] { score })["data"];
	}

	public bool IsValidName(string name)
	{
		// This is true when the reply has no "Error" property, whatever "data" holds. SignIn,
		// CanJoin, IsBanned and IsConnected use the same test.
		return Invoke(StringTable.GetString(-1916494809), new object[] { name })["Error"] == null;
	}

	public bool IsConnected()
	{
		return Invoke(StringTable.GetString(-1916514151), new object[0])["Error"] == null;
	}

	public string RenderMessage(string name, JObject values, string language)
	{
		MainGame.Log.Debug(StringTable.GetString(-1916494641));
		if (language == null)
			return Invoke(StringTable.GetString(-1916494638), new object[] { name, values.ToString(Formatting.None) })["data"].ToString();
		else
			return Invoke(StringTable.GetString(-1916494638), new object[] { name, values.ToString(Formatting.None), language })["data"].ToString();
	}

	public string FormatDuration(string name, float amount, string first, string second, string third)
	{
		// Null strings become empty strings, so the remote method always receives five arguments.
		return Invoke(StringTable.GetString(-1916494594), new object[] { name, amount, first ?? string.Empty, second ?? string.Empty, third ?? string.Empty })["data"].ToString();
	}

	public bool SignIn(string name, string password, bool enabled)
	{
		// A null password is sent as an empty string.
		return Invoke(StringTable.GetString(-1916494710), new object[] { name, password ?? string.Empty, enabled })["Error"] == null;
	}

	public bool CanJoin(int hunterId)
	{
		return Invoke(StringTable.GetString(-1916494698), new object[] { hunterId })["Error"] == null;
	}

	public bool IsBanned(int hunterId)
	{
		return Invoke(StringTable.GetString(-1916494686), new object[] { hunterId })["Error"] == null;
	}
}
#endregion
