// Stand-in for the game's score server: keeps each player's best score in memory and serves
// POST /upload and GET /top on 127.0.0.1 only. The real server is not part of this project.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json.Linq;

namespace LeaderboardServerStub
{
	public class LeaderboardServer
	{
		private class Entry
		{
			public string Id, CountryCode, DisplayName;
			public int Score, SurvivalDay, SurvivalSecond;
			public long Order; // upload sequence number, breaks score ties (earlier first)
		}

		private readonly HttpListener listener = new HttpListener();
		private readonly Dictionary<string, Entry> best = new Dictionary<string, Entry>();
		private long uploads;

		public static void Main(string[] args)
		{
			int port = args.Length > 0 ? int.Parse(args[0], CultureInfo.InvariantCulture) : 5080;
			Start(port);
			Console.WriteLine("listening on http://127.0.0.1:" + port + "/");
			Thread.Sleep(Timeout.Infinite);
		}

		public static LeaderboardServer Start(int port)
		{
			LeaderboardServer server = new LeaderboardServer();
			server.listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			server.listener.Start();
			Task.Run(server.Loop);
			return server;
		}

		public void Stop() => listener.Close();

		public static int FreePort()
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			return port;
		}

		private void Loop()
		{
			while (true)
			{
				HttpListenerContext context;
				try { context = listener.GetContext(); } catch (Exception) { return; } // stopped
				Task.Run(() => Handle(context));
			}
		}

		private void Handle(HttpListenerContext context)
		{
			HttpListenerRequest request = context.Request;
			string route = request.HttpMethod + " " + request.Url.AbsolutePath;
			JObject answer = null;
			if (route == "POST /upload")
				using (StreamReader reader = new StreamReader(request.InputStream, request.ContentEncoding))
					answer = Upload(HttpUtility.ParseQueryString(reader.ReadToEnd()));
			else if (route == "GET /top")
				answer = Top(request.QueryString);
			int status = answer != null ? 200 : route == "POST /upload" || route == "GET /top" ? 400 : 404;
			answer = answer ?? new JObject { ["result"] = "error" };
			byte[] bytes = Encoding.UTF8.GetBytes(answer.ToString(Newtonsoft.Json.Formatting.None));
			context.Response.StatusCode = status;
			context.Response.ContentType = "application/json; charset=utf-8";
			context.Response.ContentLength64 = bytes.Length;
			context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			context.Response.Close();
		}

		private JObject Upload(NameValueCollection form)
		{
			Entry entry = new Entry { Id = form["id"], CountryCode = form["countryCode"], DisplayName = form["displayName"] };
			if (string.IsNullOrEmpty(entry.Id) || entry.CountryCode == null || entry.DisplayName == null
				|| !ParseInt(form["score"], out entry.Score) || !ParseInt(form["survivalDay"], out entry.SurvivalDay)
				|| !ParseInt(form["survivalSecond"], out entry.SurvivalSecond))
				return null;
			lock (best)
			{
				entry.Order = ++uploads;
				Entry kept;
				if (!best.TryGetValue(entry.Id, out kept) || entry.Score > kept.Score)
					best[entry.Id] = entry;
				return Answer(new List<Entry>(), Ranked(), entry.Id);
			}
		}

		private JObject Top(NameValueCollection query)
		{
			int count;
			if (!ParseInt(query["count"], out count) || count < 0)
				return null;
			lock (best)
			{
				List<Entry> ranked = Ranked();
				return Answer(ranked.Take(count).ToList(), ranked, query["id"]);
			}
		}

		private List<Entry> Ranked() => best.Values.OrderByDescending(e => e.Score).ThenBy(e => e.Order).ToList();

		private static JObject Answer(List<Entry> scores, List<Entry> ranked, string id)
		{
			int mine = ranked.FindIndex(e => e.Id == id);
			return new JObject
			{
				["result"] = "success",
				["scores"] = new JArray(scores.Select((e, i) => Row(e, i + 1))),
				["bestscore"] = mine < 0 ? JValue.CreateNull() : Row(ranked[mine], mine + 1),
			};
		}

		private static JObject Row(Entry e, int ranking) => new JObject { ["ranking"] = ranking,
			["countryCode"] = e.CountryCode, ["displayName"] = e.DisplayName, ["survivalDay"] = e.SurvivalDay,
			["survivalSecond"] = e.SurvivalSecond, ["score"] = e.Score };

		private static bool ParseInt(string text, out int value) =>
			int.TryParse(text, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out value);
	}
}
