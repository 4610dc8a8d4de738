// Stand-in for the ad-check server that AdManager asks at start-up (http://adcheck.example/cia.php?a=<app id>&...).
// It listens on 127.0.0.1 and answers every GET with plain text "ad=<0|1> aid=<ad id>" from its own settings
// for the app id in the query parameter a; a request line with a full URL (proxy style, as HttpClient sends it
// through http_proxy) is read the same way.
//
// Start:  dotnet run --project stubs/AdCheckServer -- --port 8090 --app YOUR_APP_ID=1:ca-app-pub-test/123 --default 0:
// then:   http_proxy=http://127.0.0.1:8090 dotnet run --project example
// Settings (repeatable --app):
//   --port N               port on 127.0.0.1 (default 8090)
//   --app ID=AD:AID        for app id ID: ads on (1) or off (0), and the ad id (may be empty: no aid= token)
//   --app ID=raw:TEXT      for app id ID: reply TEXT as it is (e.g. raw:ad=x, a value that is not a number)
//   --default AD:AID       for any other app id (default 0:, ads off)
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

static class Program {
	static readonly Dictionary<string, string> replies = new Dictionary<string, string>();
	static string defaultReply = "ad=0";

	static string Reply(string setting) {
		if (setting.StartsWith("raw:")) return setting.Substring(4);
		int colon = setting.IndexOf(':');
		string ad = colon < 0 ? setting : setting.Substring(0, colon);
		string aid = colon < 0 ? "" : setting.Substring(colon + 1);
		return "ad=" + ad + (aid.Length > 0 ? " aid=" + aid : "");
	}

	static int Main(string[] args) {
		int port = 8090;
		for (int i = 0; i + 1 < args.Length; i += 2) {
			string value = args[i + 1];
			if (args[i] == "--port") port = int.Parse(value);
			else if (args[i] == "--default") defaultReply = Reply(value);
			else if (args[i] == "--app" && value.Contains('=')) {
				int eq = value.IndexOf('=');
				replies[value.Substring(0, eq)] = Reply(value.Substring(eq + 1));
			}
			else { Console.Error.WriteLine("unknown option " + args[i]); return 2; }
		}
		var listener = new TcpListener(IPAddress.Loopback, port);
		listener.Start();
		Console.WriteLine("adcheck: listening on 127.0.0.1:" + port);
		while (true) {
			TcpClient client = listener.AcceptTcpClient();
			Task.Run(() => Serve(client));
		}
	}

	static void Serve(TcpClient client) {
		using (client) {
			try {
				var stream = client.GetStream();
				var reader = new StreamReader(stream, Encoding.ASCII);
				string requestLine = reader.ReadLine() ?? "";
				string line;
				while (!string.IsNullOrEmpty(line = reader.ReadLine())) { }
				string[] parts = requestLine.Split(' ');
				string target = parts.Length > 1 ? parts[1] : "";
				string app = Query(target, "a");
				string body = app != null && replies.ContainsKey(app) ? replies[app] : defaultReply;
				Console.WriteLine("adcheck: " + requestLine + " -> " + body);
				byte[] content = Encoding.ASCII.GetBytes(body);
				string head = "HTTP/1.1 200 OK\r\nContent-Type: text/plain\r\nContent-Length: " + content.Length + "\r\nConnection: close\r\n\r\n";
				byte[] headBytes = Encoding.ASCII.GetBytes(head);
				stream.Write(headBytes, 0, headBytes.Length);
				stream.Write(content, 0, content.Length);
			}
			catch (IOException) { }
		}
	}

	// The value of a query parameter of a path ("/cia.php?a=..") or a full URL ("http://host/cia.php?a=..").
	static string Query(string target, string name) {
		int q = target.IndexOf('?');
		if (q < 0) return null;
		foreach (string pair in target.Substring(q + 1).Split('&')) {
			int eq = pair.IndexOf('=');
			if (eq > 0 && pair.Substring(0, eq) == name) return WebUtility.UrlDecode(pair.Substring(eq + 1));
		}
		return null;
	}
}
