// Stand-in for the Unity engine (UnityEngine): WWW/WWWForm over real HTTP (HttpClient) and file:// URLs, PlayerPrefs kept in a file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace UnityEngine
{
	public sealed class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> _fields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value) { _fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
	}

	// A download runs on a task; the engine waits for it before the next frame, so `yield return www` resumes with it done.
	public sealed class WWW : IDisposable
	{
		static readonly HttpClient _http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		readonly CancellationTokenSource _cancel = new CancellationTokenSource();
		internal readonly Task _task = Task.CompletedTask;
		readonly string _url;
		volatile bool _done;
		byte[] _bytes;
		string _error;

		public WWW(string url) : this(url, null) { }
		public WWW(string url, WWWForm form)
		{
			_url = url;
			if (url.StartsWith("file:", StringComparison.OrdinalIgnoreCase))
			{
				string path = "/" + Uri.UnescapeDataString(url.Substring(5)).TrimStart('/');
				if (File.Exists(path)) _bytes = File.ReadAllBytes(path);
				else _error = "Couldn't open file " + path;
				_done = true;
				return;
			}
			_task = Task.Run(() => Fetch(form));
			Engine._downloads.Add(this);
		}
		async Task Fetch(WWWForm form)
		{
			try
			{
				using (HttpResponseMessage r = form == null ? await _http.GetAsync(_url, _cancel.Token)
					: await _http.PostAsync(_url, new FormUrlEncodedContent(form._fields), _cancel.Token))
				{
					_bytes = await r.Content.ReadAsByteArrayAsync();
					if (!r.IsSuccessStatusCode) _error = (int)r.StatusCode + " " + r.ReasonPhrase;
				}
			}
			catch (Exception e) { _error = e.Message; }
			finally { _done = true; }
		}

		public bool isDone { get { return _done; } }
		public string error { get { _task.Wait(); return _error; } }
		public byte[] bytes { get { _task.Wait(); return _bytes ?? new byte[0]; } }
		public string text { get { return new StreamReader(new MemoryStream(bytes), Encoding.UTF8, true).ReadToEnd(); } }
		public Texture2D texture { get { return Texture2D.FromBytes(bytes); } }
		public void Dispose()
		{
			_cancel.Cancel();
			Engine._downloads.Remove(this);
		}
	}

	public static class PlayerPrefs
	{
		internal static Dictionary<string, string> _prefs;   // key -> "i<int>" or "s<string>"
		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }
		static Dictionary<string, string> Prefs
		{
			get
			{
				if (_prefs == null)
					_prefs = File.Exists(FilePath) ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();
				return _prefs;
			}
		}
		public static bool HasKey(string key) { return Prefs.ContainsKey(key); }
		public static void DeleteKey(string key) { if (Prefs.Remove(key)) Save(); }
		public static int GetInt(string key, int defaultValue = 0)
		{
			return Prefs.TryGetValue(key, out string v) && v[0] == 'i' ? int.Parse(v.Substring(1)) : defaultValue;
		}
		public static string GetString(string key, string defaultValue = "")
		{
			return Prefs.TryGetValue(key, out string v) && v[0] == 's' ? v.Substring(1) : defaultValue;
		}
		public static void SetInt(string key, int value) { Prefs[key] = "i" + value; Save(); }
		public static void SetString(string key, string value) { Prefs[key] = "s" + value; Save(); }
		public static void Save()
		{
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(FilePath, JsonConvert.SerializeObject(Prefs, Formatting.Indented));
		}
	}
}
