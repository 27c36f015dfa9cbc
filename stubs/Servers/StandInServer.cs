// Stand-in for the game's PHP server and its data CDN: one HttpListener on 127.0.0.1 that serves data/cdn/ AES Crypt
// encrypted (as DataManager.WWW_LoadData reads it) and answers the *.php commands CommandManager sends, in its encryption.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public partial class StandInServer : IDisposable
{
	const string DataPassword = "AES_PASSWORD_PLACEHOLDER";	// DataManager.WWW_LoadData
	static readonly byte[] BlankPng = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8BQDwAEhQGAhKmMIQAAAABJRU5ErkJggg==");
	readonly string _dataDir;
	readonly HttpListener _listener = new HttpListener();

	public string BaseAddress { get; }
	public string GameAddress { get { return BaseAddress + "game/"; } }
	public string CdnAddress { get { return BaseAddress + "UpdateFile/"; } }
	public List<KeyValuePair<string, string>> Requests { get; } = new List<KeyValuePair<string, string>>();
	public Dictionary<string, int> Ret { get; } = new Dictionary<string, int>();

	public StandInServer(string dataDir, string storeFile = null)
	{
		_dataDir = dataDir;
		_commands = Commands();
		_storeFile = storeFile;
		if (storeFile != null && File.Exists(storeFile))
			Load();
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		BaseAddress = "http://127.0.0.1:" + port + "/";
		_listener.Prefixes.Add(BaseAddress);
		_listener.Start();
		Task.Run(Serve);
	}

	public void Dispose()
	{
		_listener.Close();
	}

	async Task Serve()
	{
		while (true)
		{
			HttpListenerContext context;
			try { context = await _listener.GetContextAsync(); }
			catch (Exception) { return; }	// Dispose closed the listener
			string path = Uri.UnescapeDataString(context.Request.Url.AbsolutePath);
			byte[] body = null;
			if (path.StartsWith("/game/") && context.Request.HttpMethod == "POST")
				body = Encoding.ASCII.GetBytes(Command(path.Substring(6), Form(context.Request)));
			else if (path.StartsWith("/UpdateFile/"))
				body = CdnFile(path.Substring(12));
			try
			{
				if (body == null)
					context.Response.StatusCode = 404;
				else
					context.Response.OutputStream.Write(body);
				context.Response.Close();
			}
			catch (HttpListenerException) { }	// the game dropped the connection (a scene change); serve the next one
		}
	}

	// A data file as the CDN held it: images plain (a blank PNG where data/cdn has none), the rest AES Crypt encrypted.
	byte[] CdnFile(string name)
	{
		string file = Path.Combine(_dataDir, "cdn", name);
		if (name.EndsWith(".png"))
			return File.Exists(file) ? File.ReadAllBytes(file) : BlankPng;
		return File.Exists(file) ? AesCryptWriter.Encrypt(DataPassword, File.ReadAllBytes(file)) : null;
	}

	static Dictionary<string, string> Form(HttpListenerRequest request)
	{
		Dictionary<string, string> form = new Dictionary<string, string>();
		using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
			foreach (string pair in reader.ReadToEnd().Split('&', StringSplitOptions.RemoveEmptyEntries))
			{
				string[] kv = pair.Split('=', 2);
				form[WebUtility.UrlDecode(kv[0])] = kv.Length > 1 ? WebUtility.UrlDecode(kv[1]) : "";
			}
		return form;
	}

	// q = "<time>,<ticket>,<memberNo>" + the caller's data (the time is Global.GetTime(), negative before gettime.php),
	// encrypted by CommandManager.EncryptString with key 1 (or 2 once Global._change_pass > 0); the answer is JSON with
	// ret and ats, encrypted the way its DecryptString reads.
	string Command(string command, Dictionary<string, string> form)
	{
		string q = form.GetValueOrDefault("q", "");
		string plain = null;
		int key = 1;
		for (; key <= 2 && plain == null; key++)
			plain = Decrypt(q, key);
		key--;
		lock (Requests)
			Requests.Add(new KeyValuePair<string, string>(command, plain ?? q));
		if (plain == null)
			return Encrypt(new JObject { ["ret"] = -1 }, 1);
		JObject answer;
		Call call = new Call(plain);
		if (Ret.TryGetValue(command, out int ret))
			answer = new JObject { ["ret"] = ret };
		else
		{
			lock (_members)
			{
				call.M = _members.GetValueOrDefault(call.No);
				try { answer = _commands.TryGetValue(command, out Func<Call, JObject> handler) ? handler(call) : new JObject { ["ret"] = -1 }; }
				catch (Exception e) { answer = new JObject { ["ret"] = -1, ["error"] = e.Message }; }
				Store();
			}
		}
		if (answer["ret"] == null)
			answer["ret"] = 1;
		answer["ats"] = call.Time;
		return Encrypt(answer, key);
	}

	// CommandManager.Awake: "KEY_1" (or "KEY_2"), Insert(0, "__KEY_"), Insert(0, "PH_"), Insert(0, "PH"); the XOR 38 it
	// stores the bytes with is undone before each use. The same 16 bytes are the key and the IV.
	static byte[] Key(int key)
	{
		return Encoding.ASCII.GetBytes(("KEY_" + key).Insert(0, "__KEY_").Insert(0, "PH_").Insert(0, "PH"));
	}

	static string Decrypt(string q, int key)
	{
		try
		{
			using (Aes aes = Aes.Create())
			{
				aes.Key = Key(key);
				byte[] plain = aes.DecryptCbc(Convert.FromBase64String(q.Replace('_', '+')), aes.Key, PaddingMode.None);
				string text = Encoding.ASCII.GetString(plain).TrimEnd('\0');
				return Array.TrueForAll(plain, b => b < 0x80) && Regex.IsMatch(text, @"^-?\d+,[^,]*,-?\d+") ? text : null;
			}
		}
		catch (Exception) { return null; }	// not base64 or not whole blocks: not a request the game made
	}

	static string Encrypt(JObject answer, int key)
	{
		string json = JsonConvert.SerializeObject(answer, new JsonSerializerSettings { StringEscapeHandling = StringEscapeHandling.EscapeNonAscii });
		using (Aes aes = Aes.Create())
		{
			aes.Key = Key(key);
			return Convert.ToBase64String(aes.EncryptCbc(Encoding.ASCII.GetBytes(json), aes.Key, PaddingMode.Zeros));
		}
	}
}
