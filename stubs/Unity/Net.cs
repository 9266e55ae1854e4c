// Stand-in for UnityEngine's WWW and WWWForm: real HTTP, started at construction, never blocking
// a frame (the engine is not here).
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		volatile bool done;

		/// <summary>GET.</summary>
		public WWW(string url) : this(url, null) { }

		/// <summary>POST, application/x-www-form-urlencoded.</summary>
		public WWW(string url, WWWForm form) => Task.Run(() => Fetch(url, form));

		public bool isDone { get { return done; } }

		/// <summary>Null on success; the message on a network failure or a non-2xx status.</summary>
		public string error { get; private set; }

		public string text { get; private set; } = "";

		async Task Fetch(string url, WWWForm form)
		{
			try
			{
				using (HttpResponseMessage response = form == null
					? await client.GetAsync(url)
					: await client.PostAsync(url, new FormUrlEncodedContent(form.fields)))
				{
					text = await response.Content.ReadAsStringAsync();
					if (!response.IsSuccessStatusCode)
						error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				error = e.Message;
			}
			finally
			{
				done = true;
			}
		}
	}

	public class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value));

		public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString(System.Globalization.CultureInfo.InvariantCulture));
	}
}
