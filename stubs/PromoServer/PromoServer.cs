// Stand-in for the publisher's cross-promo / move-traffic server (the game's Setting.ServerUrl): a plain HTTP
// server on 127.0.0.1 that answers the five calls the game makes, in the JSON its DTOs read (wrapped in [ ]),
// from a small config file and what it was sent since it started (a config without a promo answers [null]).
// It also serves the banner image.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class PromoServer
{
	readonly JObject m_Config;
	readonly string m_ConfigDir;
	readonly HttpListener m_Listener = new HttpListener ();
	readonly object m_Lock = new object ();
	readonly Dictionary<string, long> m_Credits = new Dictionary<string, long> ();
	long m_LastLogId;
	int m_LastConnectId;

	public readonly string Url;
	public readonly List<long> Clicks = new List<long> ();

	public PromoServer (string _ConfigFile, int _Port)
	{
		m_Config = JObject.Parse (File.ReadAllText (_ConfigFile));
		m_ConfigDir = Path.GetDirectoryName (Path.GetFullPath (_ConfigFile));
		Url = "http://127.0.0.1:" + _Port + "/";
		m_Listener.Prefixes.Add (Url);
	}

	public long GetCredits (string _DeviceId)
	{
		lock (m_Lock) {
			long credits;
			return m_Credits.TryGetValue (_DeviceId, out credits) ? credits : 0;
		}
	}

	public void SetCredits (string _DeviceId, long _Credits)
	{
		lock (m_Lock)
			m_Credits [_DeviceId] = _Credits;
	}

	public void Start ()
	{
		m_Listener.Start ();
		new Thread (Serve) { IsBackground = true }.Start ();
	}

	public void Stop ()
	{
		m_Listener.Close ();
	}

	void Serve ()
	{
		while (m_Listener.IsListening) {
			HttpListenerContext context;
			try {
				context = m_Listener.GetContext ();
			} catch (Exception) {
				return;
			}
			try {
				Answer (context);
			} catch (Exception e) {
				Console.WriteLine ("error " + e.Message);
				context.Response.StatusCode = 500;
			}
			context.Response.Close ();
		}
	}

	void Answer (HttpListenerContext _Context)
	{
		string call = _Context.Request.Url.Segments [_Context.Request.Url.Segments.Length - 1];
		Dictionary<string, string> form = ReadForm (_Context.Request);
		Console.WriteLine (call + " " + string.Join (" ", form));
		object answer;
		lock (m_Lock) {
			switch (call) {
			case "movetraffic_checkblock.php":
				answer = CheckBlock (Field (form, "bundle_id"));
				break;
			case "movetraffic_store.php":
				SetCredits (Field (form, "device_id"), long.Parse (Field (form, "credits")));
				answer = new { result = 1 };
				break;
			case "movetraffic_restore_in_new.php":
				answer = new { credits = GetCredits (Field (form, "device_id")) };
				break;
			case "crosspromo_get.php":
				answer = CrossPromo (Field (form, "connect_id"));
				break;
			case "crosspromo_bannerclick.php":
				Clicks.Add (long.Parse (Field (form, "CrossPromoLogId")));
				answer = new { result = 1 };
				break;
			default:
				ServeFile (_Context.Response, call);
				return;
			}
		}
		byte[] body = Encoding.UTF8.GetBytes ("[" + JsonConvert.SerializeObject (answer) + "]");
		_Context.Response.ContentType = "application/json";
		_Context.Response.OutputStream.Write (body, 0, body.Length);
	}

	object CheckBlock (string _BundleId)
	{
		JObject block = (JObject)m_Config ["block"];
		bool banned = false;
		foreach (JToken id in (JArray)m_Config ["banned_bundle_ids"] ?? new JArray ())
			banned |= (string)id == _BundleId;
		if (!banned)
			return new { is_banned = 0 };
		return new {
			is_banned = 1,
			link_app_name = (string)block ["link_app_name"],
			link_store_url = (string)block ["link_store_url"],
			lang_title = (string)block ["lang_title"],
			lang_desc = (string)block ["lang_desc"],
			lang_open = (string)block ["lang_open"]
		};
	}

	object CrossPromo (string _ConnectId)
	{
		int connectId;
		if (!int.TryParse (_ConnectId, out connectId) || connectId == 0)
			connectId = ++m_LastConnectId;
		JObject promo = (JObject)m_Config ["promo"];
		if (promo == null)
			return null;
		string banner = (string)promo ["banner_file"];
		return new {
			banner_url = string.IsNullOrEmpty (banner) ? "" : Url + banner,
			store_url = (string)promo ["store_url"] ?? "",
			connect_id = connectId,
			crosspromo_id = (int?)promo ["crosspromo_id"] ?? 0,
			crosspromo_log_id = ++m_LastLogId,
			add_credits_of_install = (long?)promo ["add_credits_of_install"] ?? 0
		};
	}

	void ServeFile (HttpListenerResponse _Response, string _Name)
	{
		string file = Path.Combine (m_ConfigDir, Path.GetFileName (_Name));
		if (!File.Exists (file)) {
			_Response.StatusCode = 404;
			return;
		}
		byte[] data = File.ReadAllBytes (file);
		_Response.ContentType = "image/png";
		_Response.OutputStream.Write (data, 0, data.Length);
	}

	static Dictionary<string, string> ReadForm (HttpListenerRequest _Request)
	{
		Dictionary<string, string> form = new Dictionary<string, string> ();
		string body = new StreamReader (_Request.InputStream).ReadToEnd ();
		foreach (string pair in body.Split ('&', StringSplitOptions.RemoveEmptyEntries)) {
			string[] kv = pair.Split ('=', 2);
			form [WebUtility.UrlDecode (kv [0])] = kv.Length > 1 ? WebUtility.UrlDecode (kv [1]) : "";
		}
		return form;
	}

	static string Field (Dictionary<string, string> _Form, string _Name)
	{
		string value;
		return _Form.TryGetValue (_Name, out value) ? value : "";
	}

	/// <summary>PromoServer CONFIG.json [PORT]: serves until the process is stopped.</summary>
	public static void Main (string[] _Args)
	{
		if (_Args.Length < 1) {
			Console.WriteLine ("usage: PromoServer CONFIG.json [PORT]");
			return;
		}
		PromoServer server = new PromoServer (_Args [0], _Args.Length > 1 ? int.Parse (_Args [1]) : 8080);
		server.Start ();
		Console.WriteLine ("listening on " + server.Url);
		Thread.Sleep (Timeout.Infinite);
	}
}
