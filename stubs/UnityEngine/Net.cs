// Stand-in for the Unity engine's WWW: a real HTTP or HTTPS GET through HttpClient (which honours http_proxy and https_proxy).
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW
	{
		readonly Task<string> request;

		// the request starts at once; a coroutine that yields this object waits until it is done
		public WWW(string url)
		{
			request = Get(url);
		}
		async Task<string> Get(string address)
		{
			// a client per request, so each request takes the proxy setting in force when it starts
			try { using (var client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) }) return await client.GetStringAsync(address).ConfigureAwait(false); }
			catch (Exception) { return ""; }
		}
		public bool isDone { get { return request.IsCompleted; } }
		// the reply's body; "" while not done or when the request failed
		public string text { get { return request.IsCompleted ? request.Result : ""; } }
		public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }
	}
}
