using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using Android.Runtime;
using GbObfuscated.IOC;
using Microsoft.WindowsAzure.MobileServices;
using SeldeMex;
using Windows.Data.Json;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The library's Api* calls against the replacement server the fixture started, one test a call family.
	/// </summary>
	[Collection("phone")]
	public class ServerApiTests
	{
		readonly ServerProcess server;

		public ServerApiTests(PhoneFixture phone)
		{
			server = phone.Server;
		}

		/// <summary>
		/// Opens the local database with the lock the instance holds, so it reads what the library
		/// wrote for that user.
		/// </summary>
		static DAL Db(Instance inst) => new DAL(inst.LoggedInUserId, inst.DbLock);

		static int Login(Instance inst, string email, string password) =>
			new ApiCustomLogin(inst) { loginId = email, password = password, av = 22 }.Execute(inst.WebRequestUI);

		static string NewBoard(Instance owner, string type = "PUBLIC")
		{
			string id = Jobs.NewId("b");
			var api = new ApiCreateBoard(owner) { boardId = id, dn = "Board " + id, type = type, profile = new BoardProfileDoc { dn = "Board " + id, d = "About" }.GetJsonString() };
			Assert.Equal(200, api.Execute(owner.WebRequestUI));
			return id;
		}

		static void Follow(Instance reader, string boardId) =>
			Assert.Equal(200, new ApiFollowBoard(reader) { boardId = boardId, dn = "Followed" }.Execute(null));

		static int PostText(Instance poster, string boardId, string text, out string postId)
		{
			var api = new ApiPostMessage(poster) { boardId = boardId, right = "pu", msgText = text };
			int code = api.Execute(poster.WebRequestUI);
			// The id is read only on 200. On any other code postId is null.
			postId = code == 200 ? api.Result.Get("id").AsString() : null;
			return code;
		}

		[Fact]
		public void AccountRegistersConfirmsLogsInChangesPasswordsAndLogsOut()
		{
			var inst = new Instance((MainApplication)Phone.Application);
			string email = Jobs.NewEmail("acc");
			Assert.Equal(200, new ApiRegister(inst) { loginId = email, password = "first1" }.Execute(null));
			// Until the confirm link is opened, login gives 272. Afterwards a wrong password gives
			// 273.
			Assert.Equal(272, Login(inst, email, "first1"));
			Jobs.OpenConfirmLink(server, email);

			Assert.Equal(273, Login(inst, email, "wrong1"));
			Assert.Equal(200, Login(inst, email, "first1"));
			// A successful login fills in the token, the user id and the email.
			Assert.False(string.IsNullOrEmpty(inst.Token));
			Assert.False(string.IsNullOrEmpty(inst.LoggedInUserId));
			Assert.Equal(email, inst.LoggedInUserEmail);

			Assert.Equal(200, new ApiSendAccountPassword(inst) { loginId = email }.Execute(null));
			// The mailed new password replaces the old one at once.
			string mailed = server.LastWordOfLine("New password for " + email + ":");
			Assert.Equal(273, Login(inst, email, "first1"));
			Assert.Equal(200, Login(inst, email, mailed));

			// A wrong old password in a reset gives 272, unlike a wrong login, which gives 273.
			Assert.Equal(272, new ApiResetPassword(inst) { oldPassword = "first1", newPassword = "second2" }.Execute(null));
			Assert.Equal(200, new ApiResetPassword(inst) { oldPassword = mailed, newPassword = "second2" }.Execute(null));
			Assert.Equal(273, Login(inst, email, mailed));
			Assert.Equal(200, Login(inst, email, "second2"));

			Assert.Equal(200, new ApiLogin(inst) { av = 22 }.Execute(null));
			Assert.Equal(200, new ApiLogout(inst).Execute(null));
			// After logout the token no longer logs in, so 273.
			Assert.Equal(273, new ApiLogin(inst) { av = 22 }.Execute(null));
		}

		[Fact]
		public void BoardIsCreatedOnceAndItsProfileUpdates()
		{
			var owner = Jobs.NewUser(server, out _);
			string id = NewBoard(owner);
			Board row = Db(owner).GetItem<Board>(id);
			Assert.NotEqual(0, row.ID);
			Assert.Equal("Board " + id, row.Dn);
			// A new board is stored locally with subscription "on", count "0", a storage suffix
			// and a creation time within a minute of now.
			Assert.Equal("on", row.Subscription);
			Assert.Equal("0", row.SubscriberCountText);
			Assert.False(string.IsNullOrEmpty(row.StorageNameSuffix));
			Assert.Equal(DateTime.UtcNow, row.CreationTime.ToUniversalTime(), TimeSpan.FromMinutes(1));

			// Board ids clash regardless of case, so 274.
			Assert.Equal(274, new ApiCreateBoard(owner) { boardId = id.ToUpperInvariant(), dn = "Other board", profile = "" }.Execute(null));
			// An unknown board gives 273, and a profile update by anyone but the owner gives 272.
			Assert.Equal(273, new ApiGetBoardDetails(owner) { boardId = Jobs.NewId("nb") }.Execute(null));
			Assert.Equal(272, new ApiUpdateBoardProfile(Jobs.NewUser(server, out _)) { boardId = id, profile = "", dn = "Stolen" }.Execute(null));

			var doc = new BoardProfileDoc { dn = "Renamed board", d = "News of the town", t = "+123", e = "a@b.cd" };
			Assert.Equal(200, new ApiUpdateBoardProfile(owner) { boardId = id, profile = doc.GetJsonString(), dn = "Renamed board" }.Execute(null));
			var details = new ApiGetBoardDetails(owner) { boardId = id };
			Assert.Equal(200, details.Execute(null));
			Assert.Equal("Renamed board", details.ProfileDoc.dn);
			Assert.Equal("News of the town", details.ProfileDoc.d);
			Assert.Equal("+123", details.ProfileDoc.t);
			// An update keeps the storage and picture suffixes.
			Assert.Equal(row.StorageNameSuffix, details.StorageNameSuffix);
			Assert.Equal(row.PictureNameSuffix, details.PictureNameSuffix);
			// ProfileUpdatedAt must sort by time as an ordinal string, so the later update
			// compares greater.
			Assert.True(string.CompareOrdinal(details.ProfileUpdatedAt, row.ProfileUpdatedAt) > 0);
		}

		[Fact]
		public void FollowingAndUnfollowingMoveTheFollowCount()
		{
			var owner = Jobs.NewUser(server, out _);
			var reader = Jobs.NewUser(server, out _);
			string id = NewBoard(owner);

			Follow(reader, id);
			Board followed = Db(reader).GetItem<Board>(id);
			// Following writes the board locally as type 3 with count "1" and not marked to sync.
			Assert.Equal(3, followed.Type);
			Assert.Equal("1", followed.SubscriberCountText);
			Assert.False(followed.IsMarkedToSync);
			var count = new ApiGetFollowCount(owner) { boardId = id };
			Assert.Equal(200, count.Execute(null));
			Assert.Equal("1", count.FollowCount);
			// The owner's local count follows the server's.
			Assert.Equal("1", Db(owner).GetItem<Board>(id).SubscriberCountText);
			// Following twice gives 274. Unfollowing a board that is not followed, or following
			// one that does not exist, gives 273.
			Assert.Equal(274, new ApiFollowBoard(reader) { boardId = id, dn = "Again" }.Execute(null));

			Assert.Equal(200, new ApiUnfollowBoard(reader) { boardId = id }.Execute(null));
			Assert.Equal(200, count.Execute(null));
			Assert.Equal("0", count.FollowCount);
			Assert.Equal("0", Db(owner).GetItem<Board>(id).SubscriberCountText);
			Assert.Equal(273, new ApiUnfollowBoard(reader) { boardId = id }.Execute(null));
			Assert.Equal(273, new ApiFollowBoard(reader) { boardId = Jobs.NewId("nb"), dn = "None" }.Execute(null));
		}

		[Fact]
		public void PrivateBoardMembersAreAddedListedEditedAndDeleted()
		{
			var owner = Jobs.NewUser(server, out _);
			var member = Jobs.NewUser(server, out string memberEmail);
			string id = NewBoard(owner, "pr");
			string ann = Jobs.NewEmail("ann"), bob = Jobs.NewEmail("bob");

			// A private board cannot be followed (272) until the owner adds the member. Adding the
			// same email again gives 274.
			Assert.Equal(272, new ApiFollowBoard(member) { boardId = id, dn = "Club" }.Execute(null));
			Assert.Equal(200, new ApiAddBoardMember(owner) { boardId = id, email = memberEmail, name = "joe_1" }.Execute(null));
			Assert.Equal(274, new ApiAddBoardMember(owner) { boardId = id, email = memberEmail }.Execute(null));
			Follow(member, id);

			var bulk = new ApiBulkAddBoardMembers(owner) { boardId = id, emails = new JsonArray { JsonValue.CreateStringValue(ann), JsonValue.CreateStringValue(bob), JsonValue.CreateStringValue("no-mail") } };
			Assert.Equal(200, bulk.Execute(null));
			// Bulk add takes the two addresses and lists "no-mail" as rejected without failing the
			// call.
			Assert.Equal(2, bulk.Result.Get("added").AsArray().Count);
			Assert.Equal("no-mail", bulk.Result.Get("rejected").AsArray().Single().AsString());

			Assert.Equal(200, new ApiEditBoardMember(owner) { boardId = id, email = ann, newName = "ann_2" }.Execute(null));
			Assert.Equal(200, new ApiDeleteBoardMember(owner) { boardId = id, email = bob }.Execute(null));
			// Deleting the same member twice gives 273 the second time.
			Assert.Equal(273, new ApiDeleteBoardMember(owner) { boardId = id, email = bob }.Execute(null));

			var list = new ApiGetBoardMembers(owner) { boardId = id };
			Assert.Equal(200, list.Execute(null));
			var members = list.Result.Get("members").AsArray().ToDictionary(m => m.Get("e").AsString());
			// Only ann and the first member remain, since bob was deleted. Order is not compared.
			Assert.Equal(new[] { ann, memberEmail }.OrderBy(e => e), members.Keys.OrderBy(e => e));
			Assert.Equal("joe_1", members[memberEmail].Get("n").AsString());
			Assert.Equal("ann_2", members[ann].Get("n").AsString());
			// Members are listed only for the owner, so 272.
			Assert.Equal(272, new ApiGetBoardMembers(member) { boardId = id }.Execute(null));
		}

		[Fact]
		public void FilePostUploadsPostsAndDownloadsTheSameBytes()
		{
			var owner = Jobs.NewUser(server, out _);
			string id = NewBoard(owner);
			var init = new ApiInitImageMessage(owner) { boardId = id, right = "pu", fileId = DateTime.UtcNow.ToString("yyMMddHHmmssffffff") };
			Assert.Equal(200, init.Execute(owner.WebRequestUI));
			string blobUrl = init.Result.Get("blockBlobUrl").AsString();

			byte[] bytes = new byte[2500];
			new Random().NextBytes(bytes);
			string local = Path.Combine(owner.SPBoardPostImagesPath, id, "photo.jpg");
			Directory.CreateDirectory(Path.GetDirectoryName(local));
			File.WriteAllBytes(local, bytes);
			Assert.True(ApiBase.UploadBlockBlob(owner.SPTempStoragePath, "img/jpg", blobUrl + "?" + init.Result.Get("sharedAccessSignature").AsString(), local, "p1", id, null, owner.WebRequestPostService));

			string checksum = FileSyncService.GetFileChecksum(local);
			var post = new ApiPostMessage(owner) { boardId = id, right = "pu", msgUrl = blobUrl, ce = "photo.jpg", fSize = "2 KB", fileChksm = "00" };
			// A wrong checksum is refused with 271, and the same call object is then re-run with
			// the right one.
			Assert.Equal(271, post.Execute(owner.WebRequestUI));
			post.fileChksm = checksum;
			Assert.Equal(200, post.Execute(owner.WebRequestUI));
			string postId = post.Result.Get("id").AsString();
			Assert.False(string.IsNullOrEmpty(postId));

			string target = Path.Combine(owner.SPBoardPostImagesPath, id, postId + ".jpg");
			Assert.Equal(HttpStatusCode.OK, ApiBase.DownloadFile(blobUrl, target, postId, id, null, owner.WebRequestFileSync, true, checksum));
			Assert.Equal(bytes, File.ReadAllBytes(target));
			// A download whose checksum does not match gives 416 and leaves no file behind.
			Assert.Equal(HttpStatusCode.RequestedRangeNotSatisfiable, ApiBase.DownloadFile(blobUrl, target + "2", postId, id, null, null, true, "00"));
			Assert.False(File.Exists(target + "2"));
		}

		[Fact]
		public void RatingsOfEachReaderAreCounted()
		{
			var owner = Jobs.NewUser(server, out _);
			var first = Jobs.NewUser(server, out _);
			var second = Jobs.NewUser(server, out _);
			string id = NewBoard(owner);
			Follow(first, id);
			Follow(second, id);
			Assert.Equal(200, PostText(owner, id, "Rate me", out string postId));

			var rate = new ApiRateThePost(first) { boardId = id, postId = postId, rate = 4 };
			Assert.Equal(200, rate.Execute(null));
			// rateSubmitCount is 1 after the first rating.
			Assert.Equal(1, rate.Result.Get("rateSubmitCount").AsInteger());
			Assert.Equal(200, new ApiRateThePost(second) { boardId = id, postId = postId, rate = 2 }.Execute(null));

			var stats = new ApiGetPostRatings(owner) { boardId = id, postId = postId };
			Assert.Equal(200, stats.Execute(null));
			// Counts go from rate1 to rate5. Ratings 4 and 2 land in the fourth and second slots,
			// and the owner's local stat row is updated too.
			Assert.Equal(new[] { 0, 1, 0, 1, 0 }, new[] { stats.rate1Count, stats.rate2Count, stats.rate3Count, stats.rate4Count, stats.rate5Count });
			PostRatingStat row = Db(owner).GetItem<PostRatingStat>(postId);
			Assert.Equal(id, row.BoardId);
			Assert.Equal(1, row.Rate2Count);
			Assert.Equal(1, row.Rate4Count);
		}

		[Fact]
		public void UpdatesFeedListsANewPostOfAFollowedBoard()
		{
			var reader = Jobs.NewUser(server, out _);
			var owner = Jobs.NewUser(server, out _);
			string id = NewBoard(owner);
			Follow(reader, id);

			var urlApi = new ApiGetUpdatesUrl(reader);
			urlApi.Execute(null);
			string url = urlApi.Result.Get(D0B.D0A[0xB62]).AsString();
			var index = new ApiGetBaseIndex(reader);
			Assert.Equal(200, index.Execute(null));
			string token = index.Result.Get("token").AsString();
			Assert.False(string.IsNullOrEmpty(token));

			Assert.Equal(200, PostText(owner, id, "News", out string postId));
			string query = "&x-ms-meta=true&comp=list&prefix=";
			// The listing is asked for with the prefix userId;token. A new post shows as the key
			// userId;postId;A;boardId.
			string listing = ApiBase.GetUpdates(url + query + reader.LoggedInUserId + ";" + token + "&maxresults=5000", reader.WebRequestSyncService);
			var keys = JsonValue.Parse(listing).Get("UpdateToken").AsArray().Select(k => k.Get("Key").AsString());
			Assert.Contains(reader.LoggedInUserId + ";" + postId + ";A;" + id, keys);
		}
	}
}
