using System;
using System.IO;
using System.Linq;
using GbObfuscated.IOC;
using Microsoft.WindowsAzure.MobileServices;
using SeldeMex;
using SkiaSharp;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The home screen's jobs on the phone: board tabs, refresh, create, follow, QR code, password and logout.
	/// </summary>
	[Collection("phone")]
	public class HomeJobTests
	{
		readonly PhoneFixture phone;

		public HomeJobTests(PhoneFixture phone)
		{
			this.phone = phone;
		}

		/// <summary>
		/// Cuts the answer to the menu part so names elsewhere on the screen don't match. IndexOf
		/// gives -1 without a menu, and Substring then throws.
		/// </summary>
		static string Menu(Device device, int row)
		{
			string screen = device.Send("longtap lvBoards " + row);
			return screen.Substring(screen.IndexOf("\nmenu\n", StringComparison.Ordinal));
		}

		[Fact]
		public void TabsShowTheirEmptyMessagesAndSearchFiltersByName()
		{
			using (Device device = Jobs.SignedIn(phone.Server))
			{
				Assert.Contains("You have no boards yet.", device.Send("screen"));
				Assert.Contains("You do not own any board yet.", device.Send("tab 1"));
				Assert.Contains("You cannot post to any board yet.", device.Send("tab 2"));
				Assert.Contains("You do not follow any board yet.", device.Send("tab 3"));
				device.Send("tab 0");
				// Search stays disabled while there are no boards.
				Assert.Contains("mnuSearch \"Search\" disabled", device.Send("menu"));
				string alpha = Jobs.NewId("alpha"), beta = Jobs.NewId("beta");
				Jobs.CreateBoard(device, alpha);
				Jobs.CreateBoard(device, beta);
				Assert.Contains("rows=2", device.Send("tab 1"));

				device.Send("choose mnuSearch");
				// "alp" is the start of alpha only, so one row is left.
				device.Send("type etPromptText alp");
				string found = device.Send("dialog positive");
				Assert.Contains("rows=1", found);
				Assert.Contains(alpha, found);
				Assert.DoesNotContain(beta, found);
				Assert.Contains("rows=0", device.Send("tab 3"));
			}
		}

		[Fact]
		public void PullToRefreshRunsTheSyncPass()
		{
			using (Device device = Jobs.SignedIn(phone.Server))
			{
				Jobs.CreateBoard(device, Jobs.NewId("b"));
				string getMyBoards = D0B.D0A[0x277D];
				int before = phone.Server.Requests(getMyBoards);
				device.Send("pull lvBoards");
				// Waits for the refresh to finish, after which no spinner may remain.
				device.Send("wait 1");
				Assert.True(phone.Server.Requests(getMyBoards) > before);
				Assert.DoesNotContain("refreshing", device.Send("screen"));
			}
		}

		[Fact]
		public void BoardsAreCreatedAfterTheirChecksAndGetAWelcomePost()
		{
			string email, data;
			using (Device device = Jobs.SignedIn(phone.Server, out email, out data))
			{
				device.Send("choose mnuNewBoard");
				// "1x" is refused as a board id.
				device.Send("type create_board_tvBoardId 1x");
				Assert.Contains("dialog \"Invalid Board ID\"", device.Send("tap create_button"));
				device.Send("dialog positive");
				device.Send("back");

				string pub = Jobs.NewId("pub"), priv = Jobs.NewId("priv");
				Assert.Contains("Anyone can follow it.", Jobs.CreateBoard(device, pub));
				Assert.Contains("Only the members you add can see it.", Jobs.CreateBoard(device, priv, true));
				string own = device.Send("tab 1");
				Assert.Contains(pub, own);
				Assert.Contains(priv, own);

				device.Send("choose mnuNewBoard");
				device.Send("type create_board_tvBoardId " + pub);
				// An id already taken is refused.
				Assert.Contains("dialog \"Board ID not available.\"", device.Send("tap create_button"));

				// Each board's welcome post is on the server; the public one's text is in its post item.
				var owner = new Instance((MainApplication)Android.Runtime.Phone.Application);
				Assert.Equal(200, new ApiCustomLogin(owner) { loginId = email, password = "pass1234", av = 22 }.Execute(owner.WebRequestUI));
				var latest = new ApiGetLatestPostIdsForBoard(owner) { boardId = pub };
				Assert.Equal(200, latest.Execute(null));
				string suffix;
				using (var db = Jobs.Database(data))
					suffix = db.ExecuteScalar<string>("select StorageNameSuffix from Board where Key = ?", pub);
				// The post item's address is built from the storage root, the board, the suffix
				// stored on the phone and the board's only latest post id. Single fails if there
				// is more than one.
				string item = phone.Server.StorageRoot + "Public/BoardProfile/" + pub + "/BoardPostItem/" + suffix + "/" + latest.Result.Get("ids").AsArray().Single().AsString();
				using (var http = new System.Net.Http.HttpClient())
					Assert.Contains(Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("Welcome to the board!")), http.GetStringAsync(item).Result);
				latest = new ApiGetLatestPostIdsForBoard(owner) { boardId = priv };
				Assert.Equal(200, latest.Execute(null));
				// The private board also has exactly one post, its welcome post.
				Assert.Single(latest.Result.Get("ids").AsArray());
			}
		}

		[Fact]
		public void BoardIsFollowedByIdAndTheMenuFollowsRoleAndAccess()
		{
			Instance owner = Jobs.NewUser(phone.Server, out _);
			string other = Jobs.NewId("b");
			Assert.Equal(200, new ApiCreateBoard(owner) { boardId = other, dn = other, type = "pu", profile = new BoardProfileDoc { dn = other }.GetJsonString() }.Execute(null));
			using (Device device = Jobs.SignedIn(phone.Server, out _, out string data))
			{
				string unknown = Jobs.NewId("none");
				device.Send("choose mnuFollowBoard");
				device.Send("type etPromptText " + unknown);
				// The toast is the unknown id set between two texts from the string table.
				Assert.Contains("toast \"" + StringTable.Get(14642) + unknown + StringTable.Get(14662) + "\"", device.Send("dialog positive"));

				device.Send("choose mnuFollowBoard");
				device.Send("type etPromptText " + other);
				device.Send("dialog positive");
				Assert.Contains("tvBoardName TextView \"" + other + "\"", device.Send("tab 3"));
				// The follow stores the board's subscription, not its follower count.
				using (var db = Jobs.Database(data))
					Assert.Equal(SeldeMex.Global.BSPaid, db.ExecuteScalar<string>("select Subscription from Board where Key = ?", other));
				// Row 0 of the followed tab is the board just followed.
				string followed = Menu(device, 0);
				Assert.Contains("mnuUnfollow", followed);
				Assert.DoesNotContain("mnuDeleteFollowing", followed);
				Assert.DoesNotContain("mnuAddMembers", followed);
				device.Send("back");

				device.Send("tab 1");
				Jobs.CreateBoard(device, Jobs.NewId("pub"));
				// Each menu is read from row 0 right after the board is created.
				string ownPublic = Menu(device, 0);
				device.Send("back");
				Jobs.CreateBoard(device, Jobs.NewId("priv"), true);
				string ownPrivate = Menu(device, 0);
				foreach (string menu in new[] { ownPublic, ownPrivate })
				{
					Assert.Contains("mnuDeleteFollowing", menu);
					Assert.Contains("mnuDeleteBoard", menu);
					Assert.DoesNotContain("mnuUnfollow", menu);
				}
				// Only a private board offers adding members.
				Assert.DoesNotContain("mnuAddMembers", ownPublic);
				Assert.Contains("mnuAddMembers", ownPrivate);
			}
		}

		[Fact]
		public void QrCodeImageCarriesTheBoard()
		{
			using (Device device = Jobs.SignedIn(phone.Server, out _, out string data))
			{
				string id = Jobs.NewId("qr");
				Jobs.CreateBoard(device, id);
				Menu(device, 0);
				string shown = device.Send("choose mnuShowQRCode");
				Assert.StartsWith("activity ImageViewer \"" + id + "\"", shown.Split('\n')[1]);
				Assert.Contains("ivImage ImageView bitmap=", shown);

				// Exactly one QR image for this board must be saved somewhere under the data
				// folder.
				string png = Directory.GetFiles(data, id + "-qrc.png", SearchOption.AllDirectories).Single();
				using (SKBitmap bitmap = SKBitmap.Decode(png))
				{
					// Each pixel becomes 3 bytes of RGB24 and alpha is dropped. A 100 x 100 image
					// gives 30000 bytes.
					byte[] pixels = bitmap.Pixels.SelectMany(p => new[] { p.Red, p.Green, p.Blue }).ToArray();
					var source = new ZXing.RGBLuminanceSource(pixels, bitmap.Width, bitmap.Height, ZXing.RGBLuminanceSource.BitmapFormat.RGB24);
					ZXing.Result result = new ZXing.QrCode.QRCodeReader().decode(new ZXing.BinaryBitmap(new ZXing.Common.HybridBinarizer(source)));
					// The decoded text must equal the board's QR JSON, with the id given as both
					// arguments.
					Assert.Equal(new BoardQRCode(id, id).GetQRJsonString(), result.Text);
				}
			}
		}

		[Fact]
		public void PasswordChangeNeedsTheOldOneAndLogoutEndsTheSession()
		{
			string email, data;
			using (Device device = Jobs.SignedIn(phone.Server, out email, out data))
			{
				device.Send("choose mnuChangePassword");
				device.Send("type etOldPassword wrong999");
				device.Send("type etNewPassword newpass99");
				// A wrong old password must be refused.
				Assert.Contains("toast \"" + StringTable.Get(16488) + "\"", device.Send("dialog positive"));
				device.Send("choose mnuChangePassword");
				device.Send("type etOldPassword pass1234");
				device.Send("type etNewPassword newpass99");
				Assert.Contains("toast \"" + StringTable.Get(16428) + "\"", device.Send("dialog positive"));

				// Logout must send exactly one request to the server.
				int logouts = phone.Server.Requests("logout");
				Assert.StartsWith("activity LoginOptions", device.Send("choose mnuLogout").Split('\n')[1]);
				Assert.Equal(logouts + 1, phone.Server.Requests("logout"));
				device.Send("tap btn_signin_email");
				device.Send("type tv_email " + email);
				device.Send("type tv_password newpass99");
				Assert.StartsWith("activity HomeTab", device.Send("tap btn_login").Split('\n')[1]);
				// Logs out again so the next start on this data must show the login options.
				device.Send("choose mnuLogout");
			}
			using (var device = new Device(data, phone.Server))
			{
				Assert.StartsWith("activity LoginOptions", device.Boot);
			}
		}
	}
}
