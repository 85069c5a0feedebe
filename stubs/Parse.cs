// Stand-in for the Parse cloud service (namespace Parse): objects are kept in a JSON file whose
// path the setting TCT_CLOUD_STORE gives (cloudstore.json by default), so a cloud save outlives
// the process and a second player's prefs can find it. Calls complete at once; their
// continuations run where the caller's scheduler puts them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace Parse
{
	public class ParseException : Exception
	{
		/// <summary>
		/// Only two of the SDK's error codes exist here, with the SDK's numbers; any other failure
		/// arrives as OtherCause.
		/// </summary>
		public enum ErrorCode { ObjectNotFound = 101, OtherCause = -1 }
		public ErrorCode Code { get; private set; }
		public ParseException(ErrorCode code, string message) : base(message) { Code = code; }
	}

	public static class ParseClient
	{
		internal static string StorePath { get { return Environment.GetEnvironmentVariable("TCT_CLOUD_STORE") ?? "cloudstore.json"; } }

		/// Opens the store; false when its file can't be read or made.
		public static bool Initialize()
		{
			try { CloudStore.Load(); return true; }
			catch (Exception) { return false; }
		}
	}

	internal class StoredObject
	{
		public string className { get; set; }
		public string objectId { get; set; }
		public Dictionary<string, JsonElement> fields { get; set; }
	}

	internal static class CloudStore
	{
		internal static List<StoredObject> Load()
		{
			string path = ParseClient.StorePath;
			if (!File.Exists(path)) File.WriteAllText(path, "[]");
			return JsonSerializer.Deserialize<List<StoredObject>>(File.ReadAllText(path));
		}

		internal static void Save(ParseObject obj)
		{
			var all = Load();
			if (obj.ObjectId == null) obj.ObjectId = Guid.NewGuid().ToString("N").Substring(0, 10);
			all.RemoveAll(o => o.objectId == obj.ObjectId);
			all.Add(new StoredObject { className = obj.ClassName, objectId = obj.ObjectId, fields = obj.data.ToDictionary(p => p.Key, p => JsonSerializer.SerializeToElement(p.Value)) });
			File.WriteAllText(ParseClient.StorePath, JsonSerializer.Serialize(all));
		}
	}

	public class ParseObject
	{
		internal readonly Dictionary<string, object> data = new Dictionary<string, object>();
		public string ClassName { get; private set; }
		public string ObjectId { get; internal set; }

		public ParseObject(string className) { ClassName = className; }

		public object this[string key] { get { return data[key]; } set { data[key] = value; } }

		public T Get<T>(string key) { return Convert<T>(data[key]); }

		public bool TryGetValue<T>(string key, out T result)
		{
			result = default(T);
			if (!data.TryGetValue(key, out object value)) return false;
			try { result = Convert<T>(value); return true; }
			catch (Exception) { return false; }
		}

		static T Convert<T>(object value)
		{
			if (value is T) return (T)value;
			if (value is JsonElement) return ((JsonElement)value).Deserialize<T>();
			return (T)System.Convert.ChangeType(value, typeof(T));
		}

		public Task SaveAsync()
		{
			try { CloudStore.Save(this); return Task.CompletedTask; }
			catch (IOException e) { return Task.FromException(new ParseException(ParseException.ErrorCode.OtherCause, e.Message)); }
		}

		public static ParseQuery<ParseObject> GetQuery(string className) { return new ParseQuery<ParseObject>(className, new List<KeyValuePair<string, object>>()); }

		internal static T FromStore<T>(StoredObject stored) where T : ParseObject
		{
			T obj = typeof(T) == typeof(ParseUser) ? (T)(ParseObject)new ParseUser() : (T)new ParseObject(stored.className);
			obj.ObjectId = stored.objectId;
			foreach (var field in stored.fields) obj.data[field.Key] = field.Value;
			return obj;
		}
	}

	public class ParseQuery<T> where T : ParseObject
	{
		readonly string className;
		readonly List<KeyValuePair<string, object>> conditions;

		internal ParseQuery(string className, List<KeyValuePair<string, object>> conditions) { this.className = className; this.conditions = conditions; }

		public ParseQuery<T> WhereEqualTo(string key, object value)
		{
			var more = new List<KeyValuePair<string, object>>(conditions) { new KeyValuePair<string, object>(key, value) };
			return new ParseQuery<T>(className, more);
		}

		/// The first match, or a fault with ObjectNotFound when nothing matches.
		public Task<T> FirstAsync()
		{
			StoredObject found = CloudStore.Load().FirstOrDefault(o => o.className == className && conditions.All(c =>
				o.fields.TryGetValue(c.Key, out JsonElement v) && JsonSerializer.Serialize(v) == JsonSerializer.Serialize(c.Value)));
			if (found == null) return Task.FromException<T>(new ParseException(ParseException.ErrorCode.ObjectNotFound, "no results found for query"));
			return Task.FromResult(ParseObject.FromStore<T>(found));
		}
	}

	/// A user account in the store: class "_User" with a username and the SHA-256 of its password.
	public class ParseUser : ParseObject
	{
		public ParseUser() : base("_User") {}

		/// <summary>
		/// Stays null until LogInAsync succeeds in this process, whereas the Parse SDK also
		/// restores the last signed-in user saved on the device.
		/// </summary>
		public static ParseUser CurrentUser { get; private set; }

		public static Task<ParseUser> LogInAsync(string username, string password)
		{
			string hash = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(password ?? string.Empty))).ToLowerInvariant();
			return new ParseQuery<ParseUser>("_User", new List<KeyValuePair<string, object>>()).WhereEqualTo("username", username).WhereEqualTo("password", hash).FirstAsync()
				.ContinueWith(t =>
				{
					if (t.IsFaulted) throw new ParseException(ParseException.ErrorCode.ObjectNotFound, "invalid login parameters");
					CurrentUser = t.Result;
					return t.Result;
				}, TaskContinuationOptions.ExecuteSynchronously);
		}
	}
}
