using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Microsoft.WindowsAzure.MobileServices;
using net.syronix.globalboard;
using SeldeMex;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Tests in one xUnit collection never run in parallel and share one PhoneFixture, so they do
	/// not race over the phone or the server.
	/// </summary>
	[Collection("phone")]
	public class LibraryTests
	{
		public LibraryTests(PhoneFixture phone)
		{
		}

		/// <summary>
		/// InitLocalDB and the DAL get the same lock object. The database is named by the id
		/// without '@', while the DAL keeps the id as given.
		/// </summary>
		static DAL NewDatabase(string userId)
		{
			object dbLock = new object();
			DAL.InitLocalDB(userId.Replace("@", ""), dbLock);
			return new DAL(userId, dbLock);
		}

		[Fact]
		public void FreshDatabaseIsCreatedWholeAndKeepsRows()
		{
			// A new id each run, so InitLocalDB builds a fresh database instead of reopening one.
			string user = "dal" + Guid.NewGuid().ToString("N") + "@mail.example";
			DAL dal = NewDatabase(user);

			// The init-status preference is keyed by the prefix plus the id without '@', the same
			// form the database name uses.
			Assert.Equal(SeldeMex.Global.DBInitStatusCompleteKey, SeldeMex.Global.GetStringPreference(SeldeMex.Global.ProfileKeys, SeldeMex.Global.DBInitStatusPrefix + user.Replace("@", ""), ""));
			Assert.Empty(dal.QueryRecords<NewPostSummary>("SELECT * FROM NewPostSummary"));

			Board board = new Board { Key = "brd", Dn = "Board", Type = 1 };
			// A first save inserts, returns 1 and sets ID. Saving the same object again updates it
			// and returns its ID.
			Assert.Equal(1, dal.SaveItem(board));
			Assert.NotEqual(0, board.ID);
			board.Dn = "Renamed";
			Assert.Equal(board.ID, dal.SaveItem(board));
			Assert.Equal("Renamed", dal.GetItem<Board>("brd").Dn);
			// Another object whose key is already stored is not saved, and 0 comes back.
			Assert.Equal(0, dal.SaveItem(new Board { Key = "brd" }));

			Assert.Equal(1, dal.DeleteItem(board));
			// A missing key gives a Board with ID 0, not null.
			Assert.Equal(0, dal.GetItem<Board>("brd").ID);
			dal.SaveItem(board = new Board { Key = "brd2" });
			Assert.Equal(1, dal.DeleteItem<Board>(board.ID));
		}

		[Fact]
		public void AddedPostsKeepTheBoardSummaryOnTheNewestPost()
		{
			DAL dal = NewDatabase("sum" + Guid.NewGuid().ToString("N"));
			dal.SaveItem(new Board { Key = "b1" });
			DateTime now = DateTime.UtcNow;

			// Posts go in out of time order, so the summary must follow the newest PostedAt and
			// not the last post added.
			Assert.True(SeldeMex.Global.AddPost(new Post { Key = "p1", BoardId = "b1", Type = 1, Content = "hello", PostedAt = now }, dal));
			Assert.True(SeldeMex.Global.AddPost(new Post { Key = "p0", BoardId = "b1", Type = 2, PostedAt = now.AddHours(-1) }, dal));
			Assert.True(SeldeMex.Global.AddPost(new Post { Key = "p2", BoardId = "b1", Type = 1, Content = "seen", PostedAt = now.AddHours(-2), IsRead = true }, dal));
			// A repeated key is refused and is neither counted nor summarised.
			Assert.False(SeldeMex.Global.AddPost(new Post { Key = "p1", BoardId = "b1", Type = 1 }, dal));

			Board board = dal.GetItem<Board>("b1");
			Assert.Equal("hello", board.LatestPostLine);
			Assert.Equal(now, board.LatestPostDatetime.ToUniversalTime(), TimeSpan.FromSeconds(1));
			// 2 unread: p1 and p0. p2 came in already read.
			Assert.Equal(2, board.TotalUnread);

			// A direct delete leaves the board row stale until the summary is recomputed. The
			// newest post left is p0, a type-2 post without content, which shows as "Image".
			dal.Execute("DELETE FROM Post WHERE Key = ?", "p1");
			SeldeMex.Global.UpdateBoardPostSummary("b1", dal);
			SeldeMex.Global.ResetBoardUnreadCount("b1", dal);
			board = dal.GetItem<Board>("b1");
			Assert.Equal("Image", board.LatestPostLine);
			Assert.Equal(0, board.TotalUnread);
		}

		[Fact]
		public void BoardQrCodeRoundTripsAndRejectsNewerOrBrokenCodes()
		{
			BoardQRCode read = new BoardQRCode();
			Assert.Equal(0, read.LoadFromQRJsonString(new BoardQRCode("my_board", "Mÿ Board").GetQRJsonString()));
			Assert.Equal("my_board", read.BoardId);
			Assert.Equal("Mÿ Board", read.DisplayName);
			Assert.True(read.IsValidQRCode());

			read = new BoardQRCode();
			// With no display name, one is made from the id with '-' turned into a space.
			Assert.Equal(0, read.LoadFromQRJsonString(new BoardQRCode("my-board", null).GetQRJsonString()));
			Assert.Equal("my board", read.DisplayName);

			// A version above the supported one gives 1. Version 0 or text that is not JSON gives
			// -1.
			Assert.Equal(1, new BoardQRCode().LoadFromQRJsonString("{\"Ver\":3}"));
			Assert.Equal(-1, new BoardQRCode().LoadFromQRJsonString("{\"Ver\":0}"));
			Assert.Equal(-1, new BoardQRCode().LoadFromQRJsonString("no json"));
		}

		[Fact]
		public void BoardProfileDocRoundTripsItsFields()
		{
			BoardProfileDoc doc = new BoardProfileDoc { dn = "Town hall", d = "Näws\nline", t = "+123", e = "a@b.cd", cns = "" };
			BoardProfileDoc read = new BoardProfileDoc();
			Assert.True(read.LoadFromJsonString(doc.GetJsonString()));
			// GetJsonString writes the version, and an empty field comes back null.
			Assert.Equal("1.0", read.v);
			Assert.Equal("Town hall", read.dn);
			Assert.Equal("Näws\nline", read.d);
			Assert.Equal("+123", read.t);
			Assert.Equal("a@b.cd", read.e);
			Assert.Null(read.cns);
			// Fields travel base64-encoded, so one value that does not decode fails the whole
			// load.
			Assert.False(new BoardProfileDoc().LoadFromJsonString("{\"dn\":\"not base64!\"}"));
		}

		[Fact]
		public void ValidatorsFollowTheirRules()
		{
			Assert.True(SeldeMex.Global.IsEmailValid("first.last+x@mail.example.com"));
			Assert.False(SeldeMex.Global.IsEmailValid("no-at.example.com"));
			// A six-letter top-level domain and a 51-character address are both refused.
			Assert.False(SeldeMex.Global.IsEmailValid("a@b.museum"));
			Assert.False(SeldeMex.Global.IsEmailValid(new string('a', 45) + "@b.com"));

			// A password needs a letter and a digit and no spaces. "ab1", at three characters, is
			// too short.
			Assert.True(SeldeMex.Global.IsPasswordValid("abc123"));
			Assert.False(SeldeMex.Global.IsPasswordValid("abcdef"));
			Assert.False(SeldeMex.Global.IsPasswordValid("ab1"));
			Assert.False(SeldeMex.Global.IsPasswordValid("abc 123"));

			Assert.True(SeldeMex.Global.IsDisplayNameValid("My board-1 x"));
			Assert.False(SeldeMex.Global.IsDisplayNameValid("1board"));
			Assert.False(SeldeMex.Global.IsDisplayNameValid("ab"));

			Assert.True(SeldeMex.Global.IsBoardIdValid("my_board1"));
			Assert.False(SeldeMex.Global.IsBoardIdValid("my-board"));
			Assert.False(SeldeMex.Global.IsBoardIdValid(new string('a', 21)));

			Assert.True(SeldeMex.Global.IsUserNameValid("joe_1"));
			Assert.False(SeldeMex.Global.IsUserNameValid("_joe"));

			Assert.True(SeldeMex.Global.IsOtpValid("4821"));
			Assert.False(SeldeMex.Global.IsOtpValid(""));
			Assert.False(SeldeMex.Global.IsOtpValid("48 21"));
		}

		[Fact]
		public void ApiBaseTurnsStatusesAndBodiesIntoResultCodes()
		{
			var replies = new Queue<(int, string)>(new[] {
				(200, "{\"a\":1}"), (200, "TRUE"), (200, "{broken"), (274, ""), (271, "{\"a\":2}"), (500, ""), (404, ""), (404, ""), (404, ""), (200, "{}") });
			var requests = new List<string>();
			// Port 0 lets the OS pick a free port. The probe is stopped at once so HttpListener
			// can take that port.
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			var listener = new HttpListener();
			// HttpListener prefixes must end with '/'.
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			listener.Start();
			var thread = new Thread(() => {
				while (listener.IsListening)
				{
					HttpListenerContext ctx;
					// GetContext throws once the listener stops, and that ends the thread.
					try { ctx = listener.GetContext(); } catch { return; }
					using (var reader = new StreamReader(ctx.Request.InputStream))
						requests.Add(ctx.Request.Headers["gb-cuid"] + " " + reader.ReadToEnd());
					(int status, string body) = replies.Dequeue();
					ctx.Response.StatusCode = status;
					byte[] data = Encoding.UTF8.GetBytes(body);
					ctx.Response.OutputStream.Write(data, 0, data.Length);
					ctx.Response.Close();
				}
			});
			thread.Start();
			string root = Environment.GetEnvironmentVariable("GB_APPSERVICE_ROOT");
			Environment.SetEnvironmentVariable("GB_APPSERVICE_ROOT", "http://127.0.0.1:" + port + "/");
			// Made before the try so the finally can clear what the test sets on it.
			var viaAppService = new Instance((MainApplication)Android.Runtime.Phone.Application);
			try
			{
				ApiTest api = new ApiTest(MainApp.INST);
				// Replies are served in queue order, one per request. 200 JSON passes, "TRUE" is
				// read as an empty object, an unparsable body gives 0, 274, 271 and 500 pass
				// through, and 404 becomes 495.
				Assert.Equal(200, api.Execute(null));
				Assert.Equal(1, api.Result.Get("a").AsInteger());
				Assert.EndsWith("{\"test\":\"The quick brown fox jumps over the wall!\"}", requests[0]);
				Assert.False(requests[0].StartsWith(" "));
				Assert.Equal(200, api.Execute(null));
				Assert.Equal("{}", api.Result.Stringify());
				Assert.Equal(0, api.Execute(null));
				Assert.Equal(274, api.Execute(null));
				Assert.Equal(271, api.Execute(null));
				Assert.Equal(500, api.Execute(null));
				Assert.Equal(495, api.Execute(null));
				Assert.Equal(7, requests.Count);

				// A 404 from the app service is asked of the default root once, not again and again.
				viaAppService.LoggedInUserType = 2;
				viaAppService.ExcludedServiceIDs = "(Other(";
				viaAppService.AppServiceRootUrl = "http://127.0.0.1:" + port + "/";
				// Two 404s, one from the app-service root and one from the default root, take the
				// count from 7 to 9. The queued 200 stays unserved, so no third try is made.
				Assert.Equal(495, new ApiTest(viaAppService).Execute(null));
				Assert.Equal(9, requests.Count);
			}
			finally
			{
				viaAppService.ExcludedServiceIDs = string.Empty;
				Environment.SetEnvironmentVariable("GB_APPSERVICE_ROOT", root);
				// Stopping the listener ends the serving thread through the catch above.
				listener.Stop();
			}
		}
	}
}
