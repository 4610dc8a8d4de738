// Stand-in for the ad-check server that AdManager asks at start-up (https://adcheck.example/cia.php?a=<app id>&...).
// It listens on 127.0.0.1 and answers every GET with plain text "ad=<0|1> aid=<ad id>" from its own settings
// for the app id in the query parameter a. As a proxy (https_proxy) it takes the client's CONNECT tunnel and speaks
// TLS in it as adcheck.example, with a self-signed certificate made at start and written to the --cert file, which
// the client trusts through SSL_CERT_FILE. A plain GET, with a path or a full URL, is answered the same way.
//
// Start:  dotnet run --project stubs/AdCheckServer -- --port 8090 --cert /tmp/adcheck.pem --app YOUR_APP_ID=1:ca-app-pub-test/123
// then:   https_proxy=http://127.0.0.1:8090 SSL_CERT_FILE=/tmp/adcheck.pem dotnet run --project example
// Settings (repeatable --app):
//   --port N               port on 127.0.0.1 (default 8090)
//   --cert FILE            where the certificate is written, PEM (default adcheck.pem)
//   --app ID=AD:AID        for app id ID: ads on (1) or off (0), and the ad id (may be empty: no aid= token)
//   --app ID=raw:TEXT      for app id ID: reply TEXT as it is (e.g. raw:ad=x, a value that is not a number)
//   --default AD:AID       for any other app id (default 0:, ads off)
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;

static class Program {
	static readonly Dictionary<string, string> replies = new Dictionary<string, string>();
	static string defaultReply = "ad=0";
	static X509Certificate2 certificate;

	static string Reply(string setting) {
		if (setting.StartsWith("raw:")) return setting.Substring(4);
		int colon = setting.IndexOf(':');
		string ad = colon < 0 ? setting : setting.Substring(0, colon);
		string aid = colon < 0 ? "" : setting.Substring(colon + 1);
		return "ad=" + ad + (aid.Length > 0 ? " aid=" + aid : "");
	}

	static int Main(string[] args) {
		int port = 8090;
		string certFile = "adcheck.pem";
		for (int i = 0; i + 1 < args.Length; i += 2) {
			string value = args[i + 1];
			if (args[i] == "--port") port = int.Parse(value);
			else if (args[i] == "--cert") certFile = value;
			else if (args[i] == "--default") defaultReply = Reply(value);
			else if (args[i] == "--app" && value.Contains('=')) {
				int eq = value.IndexOf('=');
				replies[value.Substring(0, eq)] = Reply(value.Substring(eq + 1));
			}
			else { Console.Error.WriteLine("unknown option " + args[i]); return 2; }
		}
		var request = new CertificateRequest("CN=adcheck.example", RSA.Create(2048), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
		var names = new SubjectAlternativeNameBuilder();
		names.AddDnsName("adcheck.example");
		request.CertificateExtensions.Add(names.Build());
		certificate = request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(1));
		File.WriteAllText(certFile, certificate.ExportCertificatePem());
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
				Stream stream = client.GetStream();
				string requestLine = ReadRequest(stream);
				if (requestLine.StartsWith("CONNECT ")) {
					// the tunnel is open; the request comes inside it, over TLS
					byte[] established = Encoding.ASCII.GetBytes("HTTP/1.1 200 Connection established\r\n\r\n");
					stream.Write(established, 0, established.Length);
					var tls = new SslStream(stream);
					tls.AuthenticateAsServer(certificate);
					stream = tls;
					requestLine = ReadRequest(stream);
				}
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
			catch (AuthenticationException) { }
		}
	}

	// Reads a request's head and returns its first line ("" at the end of the stream).
	static string ReadRequest(Stream stream) {
		var reader = new StreamReader(stream, Encoding.ASCII);
		string requestLine = reader.ReadLine() ?? "";
		string line;
		while (!string.IsNullOrEmpty(line = reader.ReadLine())) { }
		return requestLine;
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
