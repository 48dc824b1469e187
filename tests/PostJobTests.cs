using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.WindowsAzure.MobileServices;
using SeldeMex;
using Windows.Data.Json;
using Xunit;

namespace Tests
{
	/// <summary>
	/// A board's posts on the phone: reading, sending text and files, receiving, rating and the
	/// photo gallery, against the replacement server.
	/// </summary>
	[Collection("phone")]
	public class PostJobTests
	{
		readonly PhoneFixture phone;

		public PostJobTests(PhoneFixture phone)
		{
			this.phone = phone;
		}

		/// <summary>Creates a board on the phone and opens its posts.</summary>
		static string OpenNewBoard(Device device)
		{
			string boardId = Jobs.NewId("b");
			Jobs.CreateBoard(device, boardId);
			// The id is quoted so that only a row with exactly that text matches, and not one
			// whose id merely contains it.
			Assert.Contains("activity BoardPosts \"" + boardId + "\"", device.Send("tap lvBoards " + Jobs.RowOf(device.Send("screen"), "\"" + boardId + "\"")));
			return boardId;
		}

		/// <summary>The lines of one list row.</summary>
		static string Row(string screen, int row)
		{
			string[] lines = screen.Split('\n');
			// A row is the lines after "row N" that are indented deeper than it. Under "  row 1"
			// (indent 2) it takes lines until one is indented 2 or less. A row not on screen gives
			// an empty string.
			int start = Array.FindIndex(lines, l => Regex.IsMatch(l, @"^\s+row " + row + "$"));
			if (start < 0)
				return string.Empty;
			int indent = lines[start].Length - lines[start].TrimStart().Length;
			return string.Join("\n", lines.Skip(start + 1).TakeWhile(l => l.Length - l.TrimStart().Length > indent));
		}

		static string Pick(Device device, string screen, string name)
		{
			// Taps the file-list row whose name matches exactly.
			return device.Send("tap list " + Jobs.RowOf(screen, "fileName TextView \"" + name + "\""));
		}

		string[] ServerPostIds(Instance reader, string boardId)
		{
			var api = new ApiGetLatestPostIdsForBoard(reader) { boardId = boardId };
			Assert.Equal(200, api.Execute(null));
			// Ids come newest first: the tests read the latest post at index 0 and the welcome
			// post last.
			return api.Result.Get("ids").AsArray().Select(v => v.AsString()).ToArray();
		}

		/// <summary>The post as the server stores it for readers.</summary>
		IJsonValue ServerPost(Instance reader, string boardId, string postId)
		{
			// Board details supply the access type and the storage suffix, and the storage path of
			// a post is built from them.
			var board = new ApiGetBoardDetails(reader) { boardId = boardId };
			Assert.Equal(200, board.Execute(null));
			using (var http = new HttpClient())
				return JsonValue.Parse(http.GetStringAsync(phone.Server.StorageRoot + board.AccessType + "/BoardProfile/" + boardId + "/BoardPostItem/" + board.StorageNameSuffix + "/" + postId).Result);
		}

		static byte[] Download(string url)
		{
			using (var http = new HttpClient())
				return http.GetByteArrayAsync(url).Result;
		}

		/// <summary>
		/// "cnt" holds the text as base64 of its UTF-8 bytes.
		/// </summary>
		static string Text(IJsonValue item) => Encoding.UTF8.GetString(Convert.FromBase64String(item.Get("cnt").AsString()));

		/// <summary>An image post made the way PostServiceEx makes it.</summary>
		static void PostImage(Instance owner, string boardId, string file)
		{
			// The file id is the UTC time as yyMMddHHmmss followed by millionths of a second, 18
			// digits in all.
			var init = new ApiInitImageMessage(owner) { boardId = boardId, right = "pu", fileId = DateTime.UtcNow.ToString("yyMMddHHmmssffffff") };
			Assert.Equal(200, init.Execute(owner.WebRequestUI));
			string url = init.Result.Get("blockBlobUrl").AsString();
			// The upload goes to the blob URL with its signature appended, while the post names
			// the bare URL.
			Assert.True(ApiBase.UploadBlockBlob(owner.SPTempStoragePath, "img/png", url + "?" + init.Result.Get("sharedAccessSignature").AsString(), file, "p", boardId, null, null));
			var post = new ApiPostMessage(owner) { boardId = boardId, right = "pu", msgUrl = url, ce = Path.GetFileName(file), fSize = "1 KB", fileChksm = FileSyncService.GetFileChecksum(file) };
			Assert.Equal(200, post.Execute(owner.WebRequestUI));
		}

		[Fact]
		public void PostsShowOldestFirstAndShowMoreLoadsTheOlderOnes()
		{
			using (Device device = Jobs.SignedIn(phone.Server))
			{
				OpenNewBoard(device);
				for (int i = 1; i <= 10; i++)
				{
					device.Send("type etPost post" + i);
					device.Send("tap btnSend");
				}
				device.Send("back");
				string posts = device.Send("tap lvBoards 0");
				// Ten posts plus the "Show more" row make 11 rows. The welcome post is beyond the
				// first page until that row is tapped.
				Assert.Contains("lvPosts ListView rows=11", posts);
				Assert.Contains("\"Show more\"", Row(posts, 0));
				Assert.DoesNotContain("Welcome to the board!", posts);
				// Oldest first: post1 sits right under "Show more" and post10 is last.
				Assert.True(Jobs.RowOf(posts, "\"post1\"") == 1 && Jobs.RowOf(posts, "\"post10\"") == 10);

				string all = device.Send("tap lvPosts 0");
				Assert.DoesNotContain("Show more", all);
				// With everything loaded, the welcome post is row 0 and post10 is row 10: 11 posts
				// and no extra row.
				Assert.Contains("\"Welcome to the board!\"", Row(all, 0));
				Assert.Contains("\"post10\"", Row(all, 10));
			}
		}

		[Fact]
		public void TextPostIsSentAndHeldByTheServerButAnEmptyOneIsNot()
		{
			Instance reader = Jobs.NewUser(phone.Server, out _);
			using (Device device = Jobs.SignedIn(phone.Server))
			{
				string boardId = OpenNewBoard(device);
				device.Send("type etPost \"   \"");
				// A whitespace-only text is not sent, and the list keeps only the welcome post.
				Assert.Contains("lvPosts ListView rows=1", device.Send("tap btnSend"));

				device.Send("type etPost \"Hello board\\nsecond line\"");
				device.Send("tap btnSend");
				// The status image appears in the row once the post is sent. Waiting on it keeps
				// the server from being read too early.
				string sent = Row(Jobs.Awaited(device, "screen", s => Row(s, 1).Contains("messageStatusImageView")), 1);
				Assert.Contains("textBodyTextView TextView \"Hello board\\nsecond line\"", sent);
				Assert.Contains("messageStatusImageView", sent);

				string[] ids = ServerPostIds(reader, boardId);
				// The sent post and the welcome post, newest first.
				Assert.Equal(2, ids.Length);
				Assert.Equal("Hello board\nsecond line", Text(ServerPost(reader, boardId, ids[0])));
				Assert.Equal("Welcome to the board!", Text(ServerPost(reader, boardId, ids[1])));
			}
		}

		[Fact]
		public void FilesChosenWithTheSelectorAreUploadedAndACancelledUploadIsRetried()
		{
			string folder = Path.Combine(Path.GetTempPath(), Jobs.NewId("gbfiles"));
			Directory.CreateDirectory(Path.Combine(folder, "pics"));
			Jobs.WritePng(Path.Combine(folder, "pics", "photo.png"), 64, 48);
			File.WriteAllText(Path.Combine(folder, "notes.txt"), "Bring the plans.");
			// 100 KB, big enough that row 3 still shows its cancel button when the pick returns.
			byte[] big = new byte[100 * 1024];
			new Random().NextBytes(big);
			File.WriteAllBytes(Path.Combine(folder, "big.pdf"), big);
			Instance reader = Jobs.NewUser(phone.Server, out _);
			using (Device device = Jobs.SignedIn(phone.Server))
			{
				string boardId = OpenNewBoard(device);
				device.Send("tap btnAttach");
				string screen = Jobs.Browse(device, "screen", Path.Combine(folder, "pics"));
				Assert.Contains("path TextView \"" + Path.Combine(folder, "pics") + "\"", screen);
				// Back in the selector goes up one folder, not out of the selector.
				Assert.Contains("path TextView \"" + folder + "\"", device.Send("back"));
				screen = device.Send("tap list " + Jobs.RowOf(device.Send("screen"), "\"pics\""));
				Assert.Contains("activity BoardPosts", Pick(device, screen, "photo.png"));
				Assert.Contains("msgImageView ImageView bitmap=", Row(Jobs.Awaited(device, "screen", s => Row(s, 1).Contains("messageStatusImageView")), 1));

				device.Send("tap btnAttach");
				Pick(device, Jobs.Browse(device, "screen", folder), "notes.txt");
				Assert.Contains("filenameShortTextView TextView \"notes.txt\"", Row(Jobs.Awaited(device, "screen", s => Row(s, 2).Contains("messageStatusImageView")), 2));

				device.Send("tap btnAttach");
				Assert.Contains("cancelImageButton", Row(Pick(device, Jobs.Browse(device, "screen", folder), "big.pdf"), 3));
				device.Send("tap cancelImageButton 3");
				// A cancelled upload leaves a status bar in its row. Tapping the bar retries, so
				// the wait for the whole file is longer.
				Assert.Contains("statusBarLinearLayout", Row(Jobs.Awaited(device, "screen", s => Row(s, 3).Contains("statusBarLinearLayout")), 3));
				device.Send("tap statusBarLinearLayout 3");
				Assert.Contains("messageStatusImageView", Row(Jobs.Awaited(device, "screen", s => Row(s, 3).Contains("messageStatusImageView"), 30), 3));

				string[] ids = ServerPostIds(reader, boardId);
				Assert.Equal(4, ids.Length);
				// Newest first: index 0 is big.pdf, stored as "file2", and index 2 is the photo,
				// stored as "file".
				IJsonValue file = ServerPost(reader, boardId, ids[0]);
				Assert.Equal("file2", file.Get("type").AsString());
				// The retried upload holds every byte, not a part left from the cancelled one.
				Assert.Equal(big, Download(file.Get("cnt").AsString()));
				Assert.Equal("file", ServerPost(reader, boardId, ids[2]).Get("type").AsString());
			}
		}

		[Fact]
		public void PostsOfAFollowedBoardArrive()
		{
			Instance owner = Jobs.NewUser(phone.Server, out _);
			string boardId = Jobs.NewId("b");
			// Another account makes the board and its posts through the API before the phone
			// follows, so both posts reach the phone only by following.
			Assert.Equal(200, new ApiCreateBoard(owner) { boardId = boardId, dn = boardId, type = "pu", profile = "{}" }.Execute(owner.WebRequestUI));
			Assert.Equal(200, new ApiPostMessage(owner) { boardId = boardId, right = "pu", msgText = "News for followers" }.Execute(owner.WebRequestUI));
			string image = Path.Combine(Path.GetTempPath(), Jobs.NewId("img") + ".png");
			Jobs.WritePng(image, 30, 20);
			PostImage(owner, boardId, image);

			using (Device device = Jobs.SignedIn(phone.Server))
			{
				device.Send("choose mnuFollowBoard");
				device.Send("type etPromptText " + boardId);
				device.Send("dialog positive");
				// The unread count reaches 2 once both posts are in.
				Jobs.Awaited(device, "screen", s => s.Contains("tvUnreadCount TextView \"2\""));
				device.Send("tap lvBoards 0");
				// The image row gets its bitmap later than the text, so the test waits on it.
				string posts = Jobs.Awaited(device, "screen", s => Row(s, 1).Contains("bitmap="));
				Assert.Contains("textBodyTextView TextView \"News for followers\"", Row(posts, 0));
				Assert.Contains("msgImageView ImageView bitmap=", Row(posts, 1));
			}
		}

		[Fact]
		public void RatingFromThePadIsCountedByTheServer()
		{
			Instance owner = Jobs.NewUser(phone.Server, out _);
			string boardId = Jobs.NewId("b");
			Assert.Equal(200, new ApiCreateBoard(owner) { boardId = boardId, dn = boardId, type = "pu", profile = "{}" }.Execute(owner.WebRequestUI));
			var post = new ApiPostMessage(owner) { boardId = boardId, right = "pu", msgText = "Rate me" };
			Assert.Equal(200, post.Execute(owner.WebRequestUI));

			using (Device device = Jobs.SignedIn(phone.Server))
			{
				device.Send("choose mnuFollowBoard");
				device.Send("type etPromptText " + boardId);
				device.Send("dialog positive");
				Jobs.Awaited(device, "screen", s => s.Contains("tvUnreadCount TextView \"1\""));
				device.Send("tap lvBoards 0");
				device.Send("tap showRatingImageButton 0");
				// Adore shows the blue icon at once and, as checked below, counts as a rating of
				// 5.
				Assert.Contains("adoreImageButton ImageButton src=@drawable/tooth_up_blue", device.Send("tap adoreImageButton 0"));
				// Gives the rating time to reach the server before the counts are read.
				device.Send("wait 1");

				var stats = new ApiGetPostRatings(owner) { boardId = boardId, postId = post.Result.Get("id").AsString() };
				Assert.Equal(200, stats.Execute(null));
				Assert.Equal(1, stats.rate5Count);
				device.Send("tap chatWindowLinearLayout 0");
				Assert.Contains("Adore: 1", device.Send("choose mnuRatings"));
			}
		}

		[Fact]
		public void GallerySwipesBetweenPhotosShowsAMissingOneAsRemovedAndSaves()
		{
			string folder = Path.Combine(Path.GetTempPath(), Jobs.NewId("gbphotos"));
			Directory.CreateDirectory(folder);
			Jobs.WritePng(Path.Combine(folder, "first.png"), 40, 30);
			Jobs.WritePng(Path.Combine(folder, "second.png"), 50, 30);
			using (Device device = Jobs.SignedIn(phone.Server, out _, out string data))
			{
				string boardId = OpenNewBoard(device);
				foreach (string name in new[] { "first.png", "second.png" })
				{
					device.Send("tap btnAttach");
					Pick(device, Jobs.Browse(device, "screen", folder), name);
				}
				Jobs.Awaited(device, "screen", s => Row(s, 2).Contains("messageStatusImageView"));
				// The photo, not its thumbnail (kept in a folder of a longer name).
				File.Delete(Directory.GetFiles(data, "first.png", SearchOption.AllDirectories).OrderBy(f => f.Length).First());

				// Row 2 is second.png, and the gallery opens on it as page 2 of 2.
				string gallery = device.Send("tap msgImageView 2");
				Assert.Contains("galleryPager GalleryViewPager page=1/2", gallery);
				Assert.Contains("g_photo_view PhotoView bitmap=50x30", gallery);
				gallery = device.Send("page galleryPager 0");
				// first.png's file is gone, so its page shows the removed picture and saving is
				// disabled.
				Assert.Contains("g_photo_view PhotoView src=@drawable/item_removed", gallery);
				Assert.Contains("mnuSaveImage \"Save to gallery\" disabled", device.Send("menu"));

				device.Send("page galleryPager 1");
				Assert.Contains("toast \"Saved to the gallery.\"", device.Send("choose mnuSaveImage"));
				// The saved copy is named by the board id and the file name, and exactly one is
				// made.
				Assert.Single(Directory.GetFiles(data, boardId + "_second.png", SearchOption.AllDirectories));
			}
		}
	}
}
