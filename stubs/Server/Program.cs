// Replacement of the backend server and its blob storage for local runs (not the real backend): routing and transport.
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;

namespace BackendReplacement
{
	/// <summary>One API call: the parsed body, the caller (for authenticated routes) and the installation id.</summary>
	sealed class Req
	{
		public Store S;
		public JsonElement Body;
		public User User;
		public string Token;
		public string Inst;

		JsonElement? Find(string key)
		{
			JsonElement? found = null;
			if (Body.ValueKind == JsonValueKind.Object)
			{
				// The last of repeated keys wins, as when the client's object overwrites one.
				foreach (var p in Body.EnumerateObject())
				{
					if (p.Name == key)
					{
						found = p.Value;
					}
				}
			}
			return found;
		}

		public string Str(string key)
		{
			var v = Find(key);
			return v != null && v.Value.ValueKind == JsonValueKind.String ? v.Value.GetString() : null;
		}

		public double? Num(string key)
		{
			var v = Find(key);
			return v != null && v.Value.ValueKind == JsonValueKind.Number ? v.Value.GetDouble() : null;
		}

		public List<JsonElement> Arr(string key)
		{
			var v = Find(key);
			return v != null && v.Value.ValueKind == JsonValueKind.Array ? v.Value.EnumerateArray().ToList() : null;
		}
	}

	/// <summary>An answer: the status (200 or an app code 271–280 sent as the HTTP status) and an optional JSON body.</summary>
	sealed class Reply
	{
		public int Status;
		public JsonNode Body;

		public static Reply Ok(JsonNode body = null) => new Reply { Status = 200, Body = body ?? new JsonObject() };
		public static Reply Code(int status, JsonNode body = null) => new Reply { Status = status, Body = body };
	}

	sealed class Route
	{
		public bool NeedsUser;
		public Func<Req, Reply> Handler;

		public static Route Open(Func<Req, Reply> h) => new Route { NeedsUser = false, Handler = h };
		public static Route Auth(Func<Req, Reply> h) => new Route { NeedsUser = true, Handler = h };
	}

	static class Program
	{
		static readonly JsonSerializerOptions JsonOut = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

		static async Task Main(string[] args)
		{
			int port = 5080;
			var rest = new List<string>();
			for (int i = 0; i < args.Length; i++)
			{
				string a = args[i];
				string val = null;
				if ((a == "--port" || a == "--urls") && i + 1 < args.Length)
				{
					val = args[++i];
				}
				else if (a.StartsWith("--port=") || a.StartsWith("--urls="))
				{
					val = a.Substring(7);
				}
				else
				{
					rest.Add(a);
					continue;
				}
				// --urls gives only the port: the server always binds to 127.0.0.1.
				if (a.StartsWith("--urls"))
				{
					val = new Uri(val.Split(';')[0].Replace("*", "localhost").Replace("+", "localhost")).Port.ToString();
				}
				port = int.Parse(val);
			}

			var builder = WebApplication.CreateBuilder(rest.ToArray());
			builder.Logging.ClearProviders();
			builder.Logging.AddConsole();
			builder.Logging.SetMinimumLevel(LogLevel.Warning);
			builder.WebHost.ConfigureKestrel(o =>
			{
				o.Listen(IPAddress.Loopback, port);
				// Uploads come in slow 1020-byte slices.
				o.Limits.MinRequestBodyDataRate = null;
				o.Limits.MaxRequestBodySize = 256L * 1024 * 1024;
			});
			var app = builder.Build();

			var store = new Store();
			var routes = new Dictionary<string, Route>(StringComparer.Ordinal);
			RoutesAccount.Map(routes);
			RoutesBoards.Map(routes);
			RoutesPosts.Map(routes);

			app.MapGet("/verify", (HttpContext ctx) => Verify(store, ctx));
			app.MapGet("/expire", (HttpContext ctx) => Expire(store, ctx));
			app.MapGet("/storage/{**path}", (HttpContext ctx, string path) => GetBlob(store, ctx, path));
			app.MapPut("/storage/{**path}", (HttpContext ctx, string path) => PutBlob(store, ctx, path));
			app.MapPost("/{**name}", (HttpContext ctx, string name) => Api(store, routes, ctx, name));

			await app.StartAsync();
			string addr = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
			store.ApiRoot = addr.TrimEnd('/') + "/";
			store.StorageRoot = store.ApiRoot + "storage/";
			Store.Print("Backend replacement listening: GB_APPSERVICE_ROOT=" + store.ApiRoot + " GB_STORAGE_ROOT=" + store.StorageRoot);
			await app.WaitForShutdownAsync();
		}

		static async Task Api(Store store, Dictionary<string, Route> routes, HttpContext ctx, string name)
		{
			if (name == null || !routes.TryGetValue(name, out var route))
			{
				await Send(ctx, 404, null);
				return;
			}
			string text;
			using (var sr = new StreamReader(ctx.Request.Body, Encoding.UTF8))
			{
				text = await sr.ReadToEndAsync();
			}
			var req = new Req { S = store, Inst = ctx.Request.Headers["gb-nonce"].ToString(), Token = ctx.Request.Headers["gb-bkcuid"].ToString() };
			try
			{
				req.Body = JsonDocument.Parse(string.IsNullOrWhiteSpace(text) ? "{}" : text).RootElement;
			}
			catch (JsonException)
			{
				await Send(ctx, 271, null);
				return;
			}
			Reply reply;
			lock (store)
			{
				req.User = store.UserByToken(req.Token);
				if (route.NeedsUser && req.User == null)
				{
					reply = Reply.Code(401);
				}
				else
				{
					try
					{
						reply = route.Handler(req);
					}
					catch (Exception e)
					{
						Console.Error.WriteLine("route " + name + " failed: " + e);
						reply = Reply.Code(275);
					}
				}
			}
			await Send(ctx, reply.Status, reply.Body == null ? null : reply.Body.ToJsonString(JsonOut));
		}

		static async Task Send(HttpContext ctx, int status, string json)
		{
			ctx.Response.StatusCode = status;
			byte[] data = json == null ? Array.Empty<byte>() : Encoding.UTF8.GetBytes(json);
			if (json != null)
			{
				ctx.Response.ContentType = "application/json";
			}
			ctx.Response.ContentLength = data.Length;
			await ctx.Response.Body.WriteAsync(data);
		}

		static async Task SendBytes(HttpContext ctx, int status, string contentType, byte[] data)
		{
			ctx.Response.StatusCode = status;
			ctx.Response.ContentType = contentType;
			ctx.Response.ContentLength = data.Length;
			await ctx.Response.Body.WriteAsync(data);
		}

		/// <summary>The link a person opens to confirm an account, as a real server would mail it.</summary>
		static async Task Verify(Store store, HttpContext ctx)
		{
			bool ok;
			lock (store)
			{
				ok = store.VerifyAccount(ctx.Request.Query["email"].ToString(), ctx.Request.Query["code"].ToString());
			}
			await SendBytes(ctx, ok ? 200 : 404, "text/plain", Encoding.UTF8.GetBytes(ok ? "Account verified." : "Unknown email or code."));
		}

		/// <summary>Ends a user's sessions (expire?email=...): the app's next call gets 401 and logs in again.</summary>
		static async Task Expire(Store store, HttpContext ctx)
		{
			bool ok;
			lock (store)
			{
				ok = store.ExpireSessions(ctx.Request.Query["email"].ToString());
			}
			await SendBytes(ctx, ok ? 200 : 404, "text/plain", Encoding.UTF8.GetBytes(ok ? "Sessions ended." : "Unknown email."));
		}

		static async Task GetBlob(Store store, HttpContext ctx, string path)
		{
			if (path == Store.FeedPath)
			{
				string listing;
				lock (store)
				{
					listing = RoutesPosts.Listing(store, ctx.Request.QueryString.Value);
				}
				if (listing == null)
				{
					await SendBytes(ctx, 403, "text/plain", Array.Empty<byte>());
				}
				else
				{
					await SendBytes(ctx, 200, "text/plain", Encoding.UTF8.GetBytes(listing));
				}
				return;
			}
			Blob blob;
			lock (store)
			{
				store.Blobs.TryGetValue(path ?? "", out blob);
			}
			if (blob == null)
			{
				// Blob errors carry an empty body in this stub (404 here, and 403 and 400 on
				// upload), whereas Azure Blob Storage sends an XML error document.
				await SendBytes(ctx, 404, "text/plain", Array.Empty<byte>());
				return;
			}
			// Uploads may carry a non-standard type (e.g. "doc/"); those are served as plain bytes.
			bool typeOk = System.Net.Http.Headers.MediaTypeHeaderValue.TryParse(blob.ContentType, out var mt) && System.Text.RegularExpressions.Regex.IsMatch(mt.MediaType, "^[^/]+/[^/]+$");
			await SendBytes(ctx, 200, typeOk ? blob.ContentType : "application/octet-stream", blob.Data);
		}

		/// <summary>Block-blob upload to a URL the server handed out (its signature is checked); 201 when stored.</summary>
		static async Task PutBlob(Store store, HttpContext ctx, string path)
		{
			// Only the path and the sig parameter go into this check, so other SAS parameters such
			// as the expiry (se) and the permissions (sp) have no effect here. Azure Blob Storage
			// answers 403 to a SAS that has expired or that does not allow the write.
			if (!store.SignatureOk(path, ctx.Request.Query["sig"].ToString()))
			{
				await SendBytes(ctx, 403, "text/plain", Array.Empty<byte>());
				return;
			}
			if (!string.Equals(ctx.Request.Headers["x-ms-blob-type"].ToString(), "BlockBlob", StringComparison.OrdinalIgnoreCase))
			{
				await SendBytes(ctx, 400, "text/plain", Array.Empty<byte>());
				return;
			}
			var ms = new MemoryStream();
			await ctx.Request.Body.CopyToAsync(ms);
			lock (store)
			{
				store.Blobs[path] = new Blob { Data = ms.ToArray(), ContentType = ctx.Request.ContentType };
			}
			await SendBytes(ctx, 201, "text/plain", Array.Empty<byte>());
		}
	}
}
