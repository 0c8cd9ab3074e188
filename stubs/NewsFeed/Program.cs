// Stand-in for the news feed server: on 127.0.0.1 only, serves the JSON file it is given for GET /news/json, whatever host the request names.
using System.Net;
using System.Net.Sockets;
using System.Text;

NewsFeed.FeedServer.Start(int.Parse(args[0]), args[1]);
Console.WriteLine($"serving {args[1]} at http://127.0.0.1:{args[0]}/news/json");
Thread.Sleep(Timeout.Infinite);

namespace NewsFeed
{
	public static class FeedServer
	{
		public static TcpListener Start(int port, string file)
		{
			var listener = new TcpListener(IPAddress.Loopback, port);
			listener.Start();
			Task.Run(async () =>
			{
				while (true)
				{
					using var client = await listener.AcceptTcpClientAsync();
					var stream = client.GetStream();
					var reader = new StreamReader(stream);
					var request = (await reader.ReadLineAsync() ?? "").Split(' ');
					while (!string.IsNullOrEmpty(await reader.ReadLineAsync())) { }
					var found = request is ["GET", var target, ..] && new Uri(new Uri("http://any/"), target).AbsolutePath == "/news/json";
					var body = found ? File.ReadAllBytes(file) : Encoding.ASCII.GetBytes("not found");
					var head = $"HTTP/1.1 {(found ? "200 OK" : "404 Not Found")}\r\nContent-Type: application/json\r\nContent-Length: {body.Length}\r\nConnection: close\r\n\r\n";
					await stream.WriteAsync(Encoding.ASCII.GetBytes(head).Concat(body).ToArray());
				}
			});
			return listener;
		}
	}
}
