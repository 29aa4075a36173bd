// Stand-in for the game server: HTTP listener, MessagePack wire format, signatures and batch dispatch.
using System;
using System.Buffers;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using MessagePack;

namespace GameServer
{
	public sealed class Server : IDisposable
	{
		readonly State state;
		readonly object gate = new object();
		HttpListener listener;
		Thread thread;

		public Server(string seedPath = null) {
			if (seedPath == null) {
				seedPath = Path.Combine(Path.GetDirectoryName(typeof(Server).Assembly.Location), "seed.json");
			}
			state = State.Load(seedPath);
		}

		public int Port { get; private set; }

		public State State {
			get { return state; }
		}

		public void Start(int port = 0) {
			if (listener != null) {
				throw new InvalidOperationException("The server is already running.");
			}
			if (port == 0) {
				port = FreePort();
			}
			listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			listener.Start();
			Port = port;
			thread = new Thread(Loop) { IsBackground = true, Name = "GameServer" };
			thread.Start(listener);
		}

		public void Stop() {
			var current = listener;
			listener = null;
			if (current == null) {
				return;
			}
			current.Close();
			thread.Join();
			thread = null;
		}

		public void Dispose() {
			Stop();
		}

		static int FreePort() {
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			return port;
		}

		void Loop(object arg) {
			var current = (HttpListener)arg;
			while (current.IsListening) {
				HttpListenerContext context;
				try {
					context = current.GetContext();
				} catch (Exception) {
					return;
				}
				try {
					Answer(context);
				} catch (Exception e) {
					Console.Error.WriteLine("GameServer: " + e);
				}
			}
		}

		void Answer(HttpListenerContext context) {
			byte[] body;
			using (var stream = new MemoryStream()) {
				context.Request.InputStream.CopyTo(stream);
				body = stream.ToArray();
			}
			string path = context.Request.Url.AbsolutePath.Trim('/');
			string clientId = context.Request.Headers["X-Client-Id"] ?? string.Empty;
			string signature = context.Request.Headers["X-Signature"];

			string page = Handlers.InformationPage(state.Seed, path) ?? Handlers.MasterTable(state.Seed, path);
			bool api = path == "api" || path == "api/signup" || path == "photon";
			Dictionary<string, object> reply = null;
			if (page == null && api) {
				lock (gate) {
					reply = Process(path, clientId, signature, body);
				}
			}

			byte[] bytes = page != null ? Encoding.UTF8.GetBytes(page) : Wire.Encode(reply ?? Error(404, "不明なリクエストです", "エラー"));
			context.Response.StatusCode = page != null || api ? 200 : 404;
			context.Response.ContentType = page == null ? "application/x-msgpack" : page.StartsWith("{") ? "application/json" : "text/html; charset=utf-8";
			context.Response.ContentLength64 = bytes.Length;
			context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			context.Response.Close();
		}

		Dictionary<string, object> Process(string path, string clientId, string signature, byte[] body) {
			if (path == "photon") {
				return Handlers.Photon(state, Wire.Decode(body) as Dictionary<string, object>);
			}
			bool signUp = path == "api/signup";
			Dictionary<string, object> batch;
			try {
				batch = Wire.Decode(body) as Dictionary<string, object>;
			} catch (Exception) {
				batch = null;
			}
			if (batch == null) {
				return Error(400, "リクエストが正しくありません。", "エラー");
			}

			Client client = null;
			if (!signUp) {
				client = state.FindClient(clientId);
				if (client == null || signature == null ||
					!string.Equals(signature, Crypto.Sign(client.Secret, body), StringComparison.OrdinalIgnoreCase)) {
					return Error(401, "認証に失敗しました。タイトルに戻ってやり直してください。", "エラー");
				}
			}

			var call = new Call { State = state, ClientId = clientId, Client = client };
			var reply = new Dictionary<string, object>();
			foreach (var entry in batch) {
				reply[entry.Key] = Run(call, entry.Key, entry.Value as Dictionary<string, object>);
			}
			return reply;
		}

		static Dictionary<string, object> Run(Call call, string code, Dictionary<string, object> request) {
			string name = Endpoints.Name(code);
			var handler = name == null ? null : Handlers.Find(name);
			if (handler == null) {
				Console.WriteLine("no handler: " + (name ?? code));
				return Error(404, "不明なリクエストです", "エラー");
			}
			if (call.Client == null && !Handlers.WithoutAccount.Contains(name)) {
				return Error(401, "ログインしてください。", "エラー");
			}
			try {
				return handler(call, request ?? new Dictionary<string, object>());
			} catch (ApiError e) {
				return Error(e.Code, e.Message, e.Title);
			} catch (Exception e) {
				Console.Error.WriteLine("GameServer: " + name + ": " + e);
				return Error(500, "サーバーで問題が発生しました。", "エラー");
			}
		}

		static Dictionary<string, object> Error(int code, string message, string title) {
			return new Dictionary<string, object> { { "error", code }, { "message", message }, { "title", title } };
		}
	}

	// One request's context: the state, the caller's client id and its account (null on api/signup).
	public sealed class Call
	{
		public State State;
		public string ClientId;
		public Client Client;

		public Player Player {
			get { return Client.Player; }
		}
	}

	public sealed class ApiError : Exception
	{
		public ApiError(int code, string message, string title = "エラー") : base(message) {
			Code = code;
			Title = title;
		}

		public int Code { get; private set; }
		public string Title { get; private set; }
	}

	static class Wire
	{
		public static object Decode(byte[] bytes) {
			var reader = new MessagePackReader(new ReadOnlyMemory<byte>(bytes));
			var value = Read(ref reader);
			if (!reader.End) {
				throw new FormatException("Trailing bytes.");
			}
			return value;
		}

		public static byte[] Encode(object value) {
			var buffer = new ArrayBufferWriter<byte>();
			var writer = new MessagePackWriter(buffer);
			Write(ref writer, value);
			writer.Flush();
			return buffer.WrittenSpan.ToArray();
		}

		static object Read(ref MessagePackReader reader) {
			switch (reader.NextMessagePackType) {
			case MessagePackType.Nil:
				reader.ReadNil();
				return null;
			case MessagePackType.Boolean:
				return reader.ReadBoolean();
			case MessagePackType.Integer:
				long number = reader.ReadInt64();
				return number >= int.MinValue && number <= int.MaxValue ? (object)(int)number : number;
			case MessagePackType.Float:
				return reader.ReadDouble();
			case MessagePackType.String:
				return reader.ReadString();
			case MessagePackType.Binary:
				return reader.ReadBytes().Value.ToArray();
			case MessagePackType.Array: {
				int count = reader.ReadArrayHeader();
				var list = new List<object>(count);
				for (int i = 0; i < count; i++) {
					list.Add(Read(ref reader));
				}
				return list;
			}
			case MessagePackType.Map: {
				int count = reader.ReadMapHeader();
				var map = new Dictionary<string, object>(count);
				for (int i = 0; i < count; i++) {
					var key = Read(ref reader);
					map[Convert.ToString(key)] = Read(ref reader);
				}
				return map;
			}
			default:
				throw new FormatException("Unsupported MessagePack type " + reader.NextMessagePackType);
			}
		}

		static void Write(ref MessagePackWriter writer, object value) {
			switch (value) {
			case null:
				writer.WriteNil();
				break;
			case bool b:
				writer.Write(b);
				break;
			case int i:
				writer.Write(i);
				break;
			case long l:
				writer.Write(l);
				break;
			case float f:
				writer.Write(f);
				break;
			case double d:
				writer.Write(d);
				break;
			case string s:
				writer.Write(s);
				break;
			case byte[] bytes:
				writer.Write(bytes);
				break;
			case IDictionary<string, object> map:
				writer.WriteMapHeader(map.Count);
				foreach (var entry in map) {
					writer.Write(entry.Key);
					Write(ref writer, entry.Value);
				}
				break;
			case IList list:
				writer.WriteArrayHeader(list.Count);
				foreach (var item in list) {
					Write(ref writer, item);
				}
				break;
			default:
				throw new FormatException("Cannot encode " + value.GetType());
			}
		}
	}

	static class Crypto
	{
		public static string Md5Hex(string text) {
			return Hex(MD5.HashData(Encoding.UTF8.GetBytes(text ?? string.Empty)));
		}

		public static string Sign(string secret, byte[] body) {
			return Hex(HMACSHA256.HashData(Encoding.UTF8.GetBytes(secret), body));
		}

		// UrlSafeBase64(IV || AES-256-CBC(key = UTF-8 of md5hex(keySource), text)).
		public static string Encrypt(string keySource, string text) {
			using (var aes = Aes.Create()) {
				aes.Key = Encoding.UTF8.GetBytes(Md5Hex(keySource));
				var iv = RandomNumberGenerator.GetBytes(16);
				var cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(text), iv, PaddingMode.PKCS7);
				var all = new byte[iv.Length + cipher.Length];
				iv.CopyTo(all, 0);
				cipher.CopyTo(all, iv.Length);
				return Convert.ToBase64String(all).TrimEnd('=').Replace('+', '-').Replace('/', '_');
			}
		}

		public static string RandomToken(int length, string alphabet = "abcdefghijklmnopqrstuvwxyz0123456789") {
			var builder = new StringBuilder(length);
			for (int i = 0; i < length; i++) {
				builder.Append(alphabet[RandomNumberGenerator.GetInt32(alphabet.Length)]);
			}
			return builder.ToString();
		}

		static string Hex(byte[] bytes) {
			return Convert.ToHexString(bytes).ToLowerInvariant();
		}
	}
}
