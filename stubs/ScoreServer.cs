// Stand-in for the game's score server (a game's server is not rebuilt): HTTP on 127.0.0.1, in memory.
// savescore stores the score that `chaine` carries (base64 of the escaped query "email, scoreid,
// score, pseudo" that the results screen builds); getranks answers the stored scores of tracks 1-3,
// fastest first, as <rank1><name/><score/>...</rank1><rank2>...</rank2><rank3>...</rank3>.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

public sealed class ScoreServer : IDisposable
{
	readonly HttpListener listener = new HttpListener();
	readonly List<(int track, string name, float score, string email)> scores = new List<(int, string, float, string)>();
	public string Url { get; }

	public ScoreServer()
	{
		var probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		Url = "http://127.0.0.1:" + port;
		listener.Prefixes.Add(Url + "/");
		listener.Start();
		new Thread(Serve) { IsBackground = true }.Start();
	}

	void Serve()
	{
		while (listener.IsListening)
		{
			HttpListenerContext context;
			try { context = listener.GetContext(); }
			catch (Exception) { return; }
			string path = context.Request.Url.AbsolutePath, action = context.Request.QueryString["action"];
			string answer = null;
			lock (scores)
			{
				try
				{
					if (path == "/apis/scores.php" && action == "savescore") answer = Save(context.Request.QueryString["chaine"]);
					else if (path == "/apis/wapitruck.php" && action == "getranks") answer = Ranks();
				}
				catch (Exception) { answer = null; }
			}
			byte[] body = Encoding.UTF8.GetBytes(answer ?? "not found");
			context.Response.StatusCode = answer == null ? 404 : 200;
			context.Response.OutputStream.Write(body, 0, body.Length);
			context.Response.Close();
		}
	}

	string Save(string chaine)
	{
		string query;
		try { query = WebUtility.UrlDecode(Encoding.ASCII.GetString(Convert.FromBase64String(chaine ?? ""))); }
		catch (FormatException) { return null; }
		var fields = query.Split('&').Select(p => p.Split(new[] { '=' }, 2)).Where(p => p.Length == 2)
			.ToDictionary(p => p[0], p => WebUtility.UrlDecode(p[1]));
		if (!fields.TryGetValue("scoreid", out string id) || !int.TryParse(id, out int track) ||
			!fields.TryGetValue("score", out string s) || !float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out float score))
			return null;
		scores.Add((track, fields.GetValueOrDefault("pseudo", ""), score, fields.GetValueOrDefault("email", "")));
		return "ok";
	}

	string Ranks()
	{
		var xml = new StringBuilder();
		for (int track = 1; track <= 3; track++)
		{
			xml.Append("<rank" + track + ">");
			foreach (var s in scores.Where(s => s.track == track).OrderBy(s => s.score))
				xml.Append("<name>" + s.name + "</name><score>" + s.score.ToString(CultureInfo.InvariantCulture) + "</score>");
			xml.Append("</rank" + track + ">");
		}
		return xml.ToString();
	}

	public void Dispose() => listener.Close();
}
