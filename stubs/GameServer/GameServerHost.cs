// Stand-in for the game's server: the HTTP side. Listens on http://127.0.0.1:PORT/; a POST to any path is an API
// request (form fields, application/x-www-form-urlencoded, as Unity's WWWForm sends them), answered with JSON; a GET
// for a news banner that the table names (a path under BASE_URL) gets a blank placeholder image; anything else 404.
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading.Tasks;
using System.Web;

public sealed class GameServerHost : IDisposable {
	static readonly JsonSerializerOptions jsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

	readonly HttpListener listener;
	readonly Api api = new Api();
	internal TextWriter Echo;	// the console program prints one line per request here

	public int Port { get; private set; }
	public string Url { get { return "http://127.0.0.1:" + Port + "/"; } }

	// port 0 = any free port.
	public GameServerHost(int port = 0){
		for(int attempt = 0; ; attempt++){
			int p = port != 0 ? port : FreePort();
			listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:" + p + "/");
			try {
				listener.Start();
				Port = p;
				break;
			} catch(HttpListenerException){
				listener.Close();
				if(port != 0 || attempt >= 20) throw;
			}
		}
		Task.Run(Loop);
	}

	public static int FreePort(){
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int p = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		return p;
	}

	async Task Loop(){
		while(listener.IsListening){
			HttpListenerContext context;
			try {
				context = await listener.GetContextAsync();
			} catch(Exception){
				return;
			}
			_ = Task.Run(() => Serve(context));
		}
	}

	void Serve(HttpListenerContext context){
		try {
			HttpListenerRequest request = context.Request;
			HttpListenerResponse response = context.Response;
			if(request.HttpMethod != "POST"){
				string path = request.Url.AbsolutePath;
				bool banner = request.HttpMethod == "GET" && Table.Instance.news.Exists(n => n.banner != null && path.EndsWith("/" + n.banner));
				Log(request.HttpMethod + " " + path + " -> " + (banner ? 200 : 404));
				if(banner){
					response.ContentType = "image/png";
					typeof(Table).Assembly.GetManifestResourceStream("GameServer.banner.png").CopyTo(response.OutputStream);
				} else {
					response.StatusCode = 404;
				}
				response.Close();
				return;
			}
			string body;
			using(StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8)){
				body = reader.ReadToEnd();
			}
			NameValueCollection form = HttpUtility.ParseQueryString(request.Url.Query);
			form.Add(HttpUtility.ParseQueryString(body));
			string json = JsonSerializer.Serialize(api.Handle(form), jsonOptions);
			Log("method_id=" + form["method_id"] + " user_id=" + form["user_id"] + " -> " + (json.Length > 300 ? json.Substring(0, 300) + "..." : json));
			byte[] bytes = Encoding.UTF8.GetBytes(json);
			response.ContentType = "application/json; charset=utf-8";
			response.ContentLength64 = bytes.Length;
			response.OutputStream.Write(bytes, 0, bytes.Length);
			response.Close();
		} catch(Exception e){
			try {
				context.Response.StatusCode = 500;
				context.Response.Close();
			} catch(Exception){
			}
			Log("error: " + e.Message);
		}
	}

	// One line to the console program's output, whole, while requests are served at once.
	void Log(string line){
		if(Echo != null){
			lock(Echo){
				Echo.WriteLine(line);
			}
		}
	}

	public void Dispose(){
		try {
			listener.Stop();
			listener.Close();
		} catch(ObjectDisposedException){
		}
	}
}

// The console program: dotnet run --project stubs/GameServer -- PORT
internal static class Program {
	static int Main(string[] args){
		int port = 0;
		if(args.Length > 0 && (!int.TryParse(args[0], out port) || port < 0 || port > 65535)){
			Console.Error.WriteLine("usage: GameServer [PORT]");
			return 2;
		}
		using(GameServerHost host = new GameServerHost(port)){
			host.Echo = Console.Error;
			Console.WriteLine("listening on " + host.Url);
			Console.Out.Flush();
			// Runs until killed (Ctrl+C).
			System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
		}
		return 0;
	}
}
