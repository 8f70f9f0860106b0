// Stand-in for the Facebook SDK for Unity (Facebook.Unity): sign-in, graph requests and app requests answered from a local test account.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;

namespace Facebook.Unity
{
	public enum HttpMethod { GET }

	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public interface IResult
	{
		string Error { get; }
		IDictionary<string, object> ResultDictionary { get; }
		string RawResult { get; }
		bool Cancelled { get; }
	}

	public interface IGraphResult : IResult { }
	public interface ILoginResult : IResult { }
	public interface IAppRequestResult : IResult { }

	class Result : IGraphResult, ILoginResult, IAppRequestResult
	{
		public string Error { get; set; }
		public IDictionary<string, object> ResultDictionary { get; set; }
		public string RawResult { get; set; }
		public bool Cancelled { get; set; }
	}

	public static class FB
	{
		// The test account's graph answers, keyed by graph path (stubs/Facebook/account.json, copied next to the program).
		static JsonElement account;
		const string LoggedInKey = "FB_TEST_ACCOUNT_LOGGED_IN";

		public static bool IsInitialized { get; private set; }

		// The login is remembered across runs, as the SDK keeps its access token.
		public static bool IsLoggedIn { get { return PlayerPrefs.GetInt(LoggedInKey, 0) == 1; } }

		public static void Init(Action onInitComplete = null)
		{
			if (!IsInitialized)
			{
				account = JsonDocument.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Facebook", "account.json"))).RootElement;
				IsInitialized = true;
			}
			if (onInitComplete != null) onInitComplete();
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
		{
			// Login succeeds at once with no dialog, cancel or error, unlike the SDK, which shows
			// a login dialog the user can cancel.
			PlayerPrefs.SetInt(LoggedInKey, 1);
			Debug.Log("Facebook: logged in as " + account.GetProperty("/me").GetProperty("name").GetString() + " (" + string.Join(",", permissions) + ")");
			if (callback != null) callback(new Result { RawResult = "{}", ResultDictionary = new Dictionary<string, object>() });
		}

		public static void LogOut()
		{
			PlayerPrefs.SetInt(LoggedInKey, 0);
			Debug.Log("Facebook: logged out");
		}

		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback, IDictionary<string, string> formData = null)
		{
			Debug.Log("Facebook: graph " + method + " " + query);
			JsonElement answer;
			Result result = new Result();
			// Answers come from the account file by path alone; the query string and formData are
			// ignored, where the SDK sends them to the server.
			if (!IsLoggedIn)
				result.Error = "Not logged in";
			else if (!account.TryGetProperty(query.Split('?')[0], out answer))
				result.Error = "Unknown graph path";
			else
			{
				result.RawResult = answer.GetRawText();
				result.ResultDictionary = (IDictionary<string, object>)ToObject(answer);
			}
			if (callback != null) callback(result);
		}

		public static void AppRequest(string message, IEnumerable<string> to, IEnumerable<object> filters, IEnumerable<string> excludeIds, int? maxRecipients, string data, string title, FacebookDelegate<IAppRequestResult> callback)
		{
			string ids = string.Join(",", to ?? Enumerable.Empty<string>());
			Debug.Log("Facebook: app request \"" + message + "\" sent to " + ids);
			if (callback != null) callback(new Result { RawResult = "{\"request\":\"1\",\"to\":\"" + ids + "\"}" });
		}

		// JSON as the SDK hands it on: objects as dictionaries, arrays as List<object>.
		static object ToObject(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object: return e.EnumerateObject().ToDictionary(p => p.Name, p => ToObject(p.Value));
				case JsonValueKind.Array: return e.EnumerateArray().Select(ToObject).ToList();
				case JsonValueKind.String: return e.GetString();
				// Every number becomes a double, whereas the SDK's parser gives whole numbers as
				// long.
				case JsonValueKind.Number: return e.GetDouble();
				case JsonValueKind.True: return true;
				case JsonValueKind.False: return false;
				default: return null;
			}
		}
	}

	public static class Utilities
	{
		public static bool TryGetValue<T>(IDictionary<string, object> dictionary, string key, out T value)
		{
			object found;
			if (dictionary.TryGetValue(key, out found) && found is T)
			{
				value = (T)found;
				return true;
			}
			value = default(T);
			return false;
		}
	}
}
