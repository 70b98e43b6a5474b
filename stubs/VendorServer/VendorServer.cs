// Stand-in for the vendor's three web services, which cannot be reached here: the forbidden word and
// site lists (Helper.GetTorlevelForbiddenKeywordUpdate / ...SiteUpdate), the world-time SOAP service
// (WorldTime.WebClock.GetTime) and the update manifest with its files (the updater block).
// The program reaches it through http_proxy=http://127.0.0.1:PORT, so each request names the full URL.
// Usage: mono VendorServer.exe PORT FOLDER   (PORT 0 takes a free port; the first line printed names it)
// GET/HEAD: FOLDER/updates/NAME is sent as it is, NAME being the URL's last path segment; otherwise
//   FOLDER/lists/NAME-without-extension.txt (one entry a line) is sent as <List><Item>entry</Item>...</List>;
//   otherwise 404. Files are read on each request.
// POST (SOAP GetTime): the current time in the zone asked for, "M/d/yyyy h:mm:ss AM<br>zone".
namespace VendorServer
{
	using System;
	using System.Globalization;
	using System.IO;
	using System.Net;
	using System.Net.Sockets;
	using System.Security;
	using System.Text;
	using System.Threading;
	using System.Xml;

	class Program
	{
		const string TimeNamespace = "http://www.worldtime-clock.com/webservices";
		static string folder;

		static void Main(string[] args)
		{
			folder = Path.GetFullPath(args[1]);
			TcpListener listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
			listener.Start();
			Console.WriteLine("VendorServer listening on 127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + " for " + folder);
			while (true)
			{
				TcpClient client = listener.AcceptTcpClient();
				new Thread(delegate() { Serve(client); }).Start();
			}
		}

		static string ReadLine(Stream stream)
		{
			StringBuilder line = new StringBuilder();
			int c;
			while ((c = stream.ReadByte()) >= 0 && c != '\n')
			{
				if (c != '\r') line.Append((char)c);
			}
			return line.ToString();
		}

		static void Serve(TcpClient client)
		{
			using (client)
			using (NetworkStream stream = client.GetStream())
			{
				try
				{
					string[] request = ReadLine(stream).Split(' ');
					int length = 0;
					string header;
					while ((header = ReadLine(stream)).Length > 0)
					{
						string[] pair = header.Split(new char[] { ':' }, 2);
						string name = pair[0].Trim().ToLowerInvariant();
						if (name == "content-length") length = int.Parse(pair[1].Trim());
						if (name == "expect") Write(stream, "HTTP/1.1 100 Continue\r\n\r\n");
					}
					byte[] body = new byte[length];
					for (int read = 0; read < length; ) read += stream.Read(body, read, length - read);
					string status = request[0] == "POST" ? AnswerTime(stream, body) : AnswerFile(stream, request[0], new Uri(new Uri("http://localhost/"), request[1]));
					Console.WriteLine(DateTime.Now.ToString("HH:mm:ss") + " " + request[0] + " " + request[1] + " " + status);
				}
				catch (Exception ex)
				{
					Console.WriteLine(DateTime.Now.ToString("HH:mm:ss") + " error: " + ex.Message);
				}
			}
		}

		static void Write(Stream stream, string text)
		{
			byte[] bytes = Encoding.ASCII.GetBytes(text);
			stream.Write(bytes, 0, bytes.Length);
		}

		static string Send(Stream stream, string status, string type, byte[] content, bool withBody)
		{
			Write(stream, "HTTP/1.1 " + status + "\r\nContent-Type: " + type + "\r\nContent-Length: " + content.Length + "\r\nConnection: close\r\n\r\n");
			if (withBody) stream.Write(content, 0, content.Length);
			return status;
		}

		static string AnswerFile(Stream stream, string method, Uri url)
		{
			string name = Path.GetFileName(Uri.UnescapeDataString(url.AbsolutePath));
			string update = Path.Combine(Path.Combine(folder, "updates"), name);
			string list = Path.Combine(Path.Combine(folder, "lists"), Path.GetFileNameWithoutExtension(name) + ".txt");
			byte[] content;
			string type = "text/xml; charset=utf-8";
			if (name.Length > 0 && File.Exists(update))
			{
				content = File.ReadAllBytes(update);
				if (!name.EndsWith(".xml")) type = "application/octet-stream";
			}
			else if (name.Length > 0 && File.Exists(list))
			{
				StringBuilder xml = new StringBuilder("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<List>\r\n");
				foreach (string line in File.ReadAllLines(list, Encoding.UTF8))
				{
					if (line.Trim().Length > 0) xml.Append("<Item>" + SecurityElement.Escape(line.Trim()) + "</Item>\r\n");
				}
				content = Encoding.UTF8.GetBytes(xml.Append("</List>\r\n").ToString());
			}
			else
			{
				return Send(stream, "404 Not Found", "text/plain", Encoding.ASCII.GetBytes("Not found: " + name), method != "HEAD");
			}
			return Send(stream, "200 OK", type, content, method != "HEAD");
		}

		static string AnswerTime(Stream stream, byte[] body)
		{
			string envelope = "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>{0}</soap:Body></soap:Envelope>";
			try
			{
				XmlDocument soap = new XmlDocument();
				soap.Load(new MemoryStream(body));
				XmlNode call = soap.GetElementsByTagName("GetTime", TimeNamespace)[0];
				string zone = call["timeZone", TimeNamespace].InnerText;
				DateTime now = zone == "UTC" ? DateTime.UtcNow : TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.UtcNow, zone);
				string result = now.ToString("M/d/yyyy h:mm:ss tt", new CultureInfo("en-US")) + "<br>" + zone;
				return Send(stream, "200 OK", "text/xml; charset=utf-8", Encoding.UTF8.GetBytes(string.Format(envelope,
					"<GetTimeResponse xmlns=\"" + TimeNamespace + "\"><GetTimeResult>" + SecurityElement.Escape(result) + "</GetTimeResult></GetTimeResponse>")), true);
			}
			catch (Exception ex)
			{
				return Send(stream, "500 Internal Server Error", "text/xml; charset=utf-8", Encoding.UTF8.GetBytes(string.Format(envelope,
					"<soap:Fault><faultcode>soap:Client</faultcode><faultstring>" + SecurityElement.Escape(ex.Message) + "</faultstring><detail /></soap:Fault>")), true);
			}
		}
	}
}
