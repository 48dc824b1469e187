using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Android.Graphics;
using Android.Runtime;
using Microsoft.WindowsAzure.MobileServices;
using SeldeMex;
using Windows.Data.Json;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The board profile and member jobs on the phone, against the replacement server.
	/// </summary>
	[Collection("phone")]
	public class BoardProfileJobTests
	{
		const string Password = "pass1234";
		readonly PhoneFixture phone;

		public BoardProfileJobTests(PhoneFixture phone)
		{
			this.phone = phone;
		}

		static string NewId(string prefix) => prefix + Guid.NewGuid().ToString("N").Substring(0, 12);

		static string NewDataDir() => System.IO.Path.Combine(System.IO.Path.GetTempPath(), NewId("gb-device-"));

		/// <summary>A confirmed user, also signed in on an Instance of the test for checks on the server.</summary>
		Instance NewUser(out string email)
		{
			var inst = new Instance((MainApplication)Phone.Application);
			email = NewId("m") + "@mail.com";
			Assert.Equal(200, new ApiRegister(inst) { loginId = email, password = Password }.Execute(null));
			ServerApiTests.OpenConfirmLink(phone.Server, email);
			Assert.Equal(200, new ApiCustomLogin(inst) { loginId = email, password = Password, av = 22 }.Execute(inst.WebRequestUI));
			return inst;
		}

		Device SignIn(string email, string data)
		{
			var device = new Device(data, phone.Server);
			device.Send("allow");
			device.Send("tap btn_got_it");
			device.Send("tap btn_signin_email");
			device.Send("type tv_email " + email);
			device.Send("type tv_password " + Password);
			Assert.Contains("activity HomeTab", Awaited(device, "tap btn_login", "activity HomeTab"));
			return device;
		}

		/// <summary>The answer to the command once it shows the text; the phone is given a few seconds.</summary>
		static string Awaited(Device device, string command, string text)
		{
			string screen = device.Send(command);
			for (int i = 0; i < 20 && !screen.Contains(text); i++)
				screen = device.Send("wait 0.5");
			return screen;
		}

		/// <summary>A new user's phone on the home screen with a board made there, in row 0.</summary>
		Device OwnerWithBoard(string boardId, bool isPrivate, out Instance owner, string data = null)
		{
			owner = NewUser(out string email);
			Device device = SignIn(email, data ?? NewDataDir());
			device.Send("choose mnuNewBoard");
			device.Send("type create_board_tvBoardId " + boardId);
			if (isPrivate)
				device.Send("tap create_board_rbPrivate");
			Assert.Contains("Board created successfully.", Awaited(device, "tap create_button", "Board created successfully."));
			device.Send("dialog negative");
			return device;
		}

		static void Eventually(Func<bool> condition)
		{
			for (int i = 0; i < 100 && !condition(); i++)
				Thread.Sleep(100);
			Assert.True(condition());
		}

		static BoardProfileDoc ServerProfile(Instance inst, string boardId, out string pictureToken)
		{
			var api = new ApiGetBoardDetails(inst) { boardId = boardId };
			Assert.Equal(200, api.Execute(null));
			pictureToken = api.ProfilePictureUpdateToken;
			return api.ProfileDoc;
		}

		[Fact]
		public void OwnerEditsTheProfileAndTheServerHasIt()
		{
			string boardId = NewId("b");
			using (var device = OwnerWithBoard(boardId, false, out Instance owner))
			{
				device.Send("longtap lvBoards 0");
				Assert.Contains("tvDetail TextView \"" + boardId + "\"", device.Send("choose mnuViewMembers"));
				device.Send("tap imgEdit 0");
				device.Send("type edit_profile_field_value x!");
				Assert.Contains("toast \"The display name must have 3 to 40 characters", device.Send("tap submit_button"));
				device.Send("type edit_profile_field_value Chess Club");
				device.Send("tap submit_button");
				device.Send("tap imgEdit 1");
				device.Send("type edit_profile_field_value Weekly games");
				device.Send("key edit_profile_field_value");
				Assert.Contains("tvBoardName TextView \"Chess Club\"", device.Send("back"));

				Eventually(() => ServerProfile(owner, boardId, out _).d == "Weekly games");
				Assert.Equal("Chess Club", ServerProfile(owner, boardId, out _).dn);
				device.Send("longtap lvBoards 0");
				string profile = device.Send("choose mnuViewMembers");
				Assert.Contains("tvDetail TextView \"Chess Club\"", profile);
				Assert.Contains("tvDetail TextView \"Weekly games\"", profile);
			}
		}

		/// <summary>The row of the file list on screen that shows the name.</summary>
		static string FileRow(string screen, string name) =>
			Regex.Match(screen, @"row (\d+)\n(?:(?!\s+row \d).*\n)*?\s+fileName TextView """ + Regex.Escape(name) + @"""").Groups[1].Value;

		[Fact]
		public void OwnerSetsAndRemovesThePictureAndTheThumbnailFollows()
		{
			string boardId = NewId("b"), data = NewDataDir();
			string picture = System.IO.Path.Combine(data, "sdcard", "pic.png");
			Directory.CreateDirectory(System.IO.Path.GetDirectoryName(picture));
			using (var file = File.Create(picture))
				Bitmap.CreateBitmap(64, 48, Bitmap.Config.Argb8888).Compress(Bitmap.CompressFormat.Png, 100, file);
			using (var device = OwnerWithBoard(boardId, false, out Instance owner, data))
			{
				ServerProfile(owner, boardId, out string noPicture);
				device.Send("longtap lvBoards 0");
				device.Send("choose mnuViewMembers");
				string screen = device.Send("choose mnuSetPicture");
				foreach (string name in picture.Split('/', StringSplitOptions.RemoveEmptyEntries))
					screen = device.Send("tap list " + FileRow(screen, name));
				Assert.Contains("imgProfile ImageView bitmap=", screen);
				Assert.Contains("imgBoard ImageView bitmap=", device.Send("back"));
				string token = noPicture;
				Eventually(() => { ServerProfile(owner, boardId, out token); return token != noPicture; });
				NewUser(out string follower);
				using (var other = SignIn(follower, NewDataDir()))
				{
					other.Send("choose mnuFollowBoard");
					other.Send("type etPromptText " + boardId);
					Assert.Contains("imgBoard ImageView bitmap=", Awaited(other, "dialog positive", "imgBoard ImageView bitmap="));
				}

				device.Send("longtap lvBoards 0");
				device.Send("choose mnuViewMembers");
				Assert.Contains("imgProfile ImageView src=@drawable/board__btn_logo", device.Send("choose mnuRemovePicture"));
				Assert.Contains("imgBoard ImageView src=@drawable/board__btn_logo", device.Send("back"));
				Eventually(() => { ServerProfile(owner, boardId, out token); return token == noPicture; });
			}
		}

		[Fact]
		public void OwnerAddsOneMemberByEmail()
		{
			using (var device = OwnerWithBoard(NewId("b"), true, out _))
			{
				device.Send("longtap lvBoards 0");
				device.Send("choose mnuAddMembers");
				device.Send("type asm_etEmail ann.mail.com");
				Assert.Contains("toast \"Invalid email, please re-enter.\"", device.Send("tap asm_btnAdd"));
				device.Send("type asm_etEmail Ann@Mail.com");
				device.Send("type asm_etName 9ann");
				Assert.Contains("toast \"The name must have 3 to 20 characters", device.Send("tap asm_btnAdd"));
				device.Send("type asm_etName Ann");
				Assert.Contains("message \"User added successfully.\"", device.Send("tap asm_btnAdd"));
				device.Send("dialog negative");
				device.Send("type asm_etEmail ann@mail.com");
				Assert.Contains("message \"User already exist.\"", device.Send("key asm_etName"));
			}
		}

		[Fact]
		public void OwnerAddsMembersInBulkAndSeesTheCountAndTheRejected()
		{
			using (var device = OwnerWithBoard(NewId("b"), true, out _))
			{
				device.Send("longtap lvBoards 0");
				device.Send("choose mnuAddMembers");
				device.Send("tab 1");
				device.Send("type abm_etvEmails " + string.Join(",", Enumerable.Range(0, 101).Select(i => "u" + i + "@mail.com")));
				Assert.Contains("toast \"Maximum 100 emails can be added at a time.\"", device.Send("tap abm_btnAdd"));
				device.Send("type abm_etvEmails \"bob@mail.com, x@, bob@mail.com, cy@mail.com\"");
				Assert.Contains("Invalid: x@\\n\\nDuplicate: bob@mail.com\"", device.Send("tap abm_btnAdd"));
				Assert.Contains("message \"2 members added successfully.\"", device.Send("dialog positive"));
				device.Send("dialog negative");
				device.Send("type abm_etvEmails \"bob@mail.com, dan@mail.com\"");
				Assert.Contains("message \"1 members added successfully.\\n\\nThese members are rejected: bob@mail.com\"", device.Send("tap abm_btnAdd"));
				device.Send("dialog negative");
				device.Send("type abm_etvEmails eve@mail.com");
				Assert.Contains("message \"1 members added successfully.\"\n", device.Send("tap abm_btnAdd"));
			}
		}

		[Fact]
		public void OwnerManagesMembers()
		{
			string boardId = NewId("b");
			using (var device = OwnerWithBoard(boardId, true, out Instance owner))
			{
				var emails = new JsonArray();
				foreach (string email in new[] { "bob@mail.com", "cy@mail.com", "dan@mail.com" })
					emails.Add(JsonValue.CreateStringValue(email));
				Assert.Equal(200, new ApiBulkAddBoardMembers(owner) { boardId = boardId, emails = emails }.Execute(null));
				device.Send("longtap lvBoards 0");
				device.Send("choose mnuViewMembers");
				Assert.Contains("tvCount TextView \"3/", device.Send("choose mnuManageMembers"));
				device.Send("tap btnMemberDelete 1");
				device.Send("choose mnuDeleteMembers");
				Assert.DoesNotContain("cy@mail.com", device.Send("dialog positive"));
				device.Send("tap lstView 0");
				device.Send("type etPromptText Bobby");
				Assert.Contains("tvName TextView \"Bobby\"", device.Send("dialog positive"));

				// A member added from here shows in the list, which keeps the other changes.
				device.Send("choose mnuAddMembers");
				device.Send("type asm_etEmail eve@mail.com");
				device.Send("tap asm_btnAdd");
				string list = device.Send("dialog positive");
				Assert.Contains("tvCount TextView \"3/", list);
				Assert.Contains("eve@mail.com", list);
				Assert.Contains("tvName TextView \"Bobby\"", list);

				var members = new ApiGetBoardMembers(owner) { boardId = boardId };
				Assert.Equal(200, members.Execute(null));
				Assert.Equal("[{\"e\":\"bob@mail.com\",\"n\":\"Bobby\",\"f\":false},{\"e\":\"dan@mail.com\",\"n\":\"\",\"f\":false},{\"e\":\"eve@mail.com\",\"n\":\"\",\"f\":false}]",
					members.Result.Get("members").Stringify());
			}
		}

		[Fact]
		public void FollowerSeesTheFollowerCountAndRenamesOnlyTheBoardsName()
		{
			Instance owner = NewUser(out _);
			string boardId = NewId("b");
			Assert.Equal(200, new ApiCreateBoard(owner) { boardId = boardId, dn = "Town Hall", type = "pu", profile = new BoardProfileDoc { dn = "Town Hall", d = "Town news" }.GetJsonString() }.Execute(null));
			NewUser(out string email);
			using (var device = SignIn(email, NewDataDir()))
			{
				device.Send("choose mnuFollowBoard");
				device.Send("type etPromptText " + boardId);
				device.Send("dialog positive");
				Assert.Equal(200, new ApiFollowBoard(NewUser(out _)) { boardId = boardId, dn = "Other" }.Execute(null));
				device.Send("longtap lvBoards 0");
				string profile = device.Send("choose mnuViewMembers");
				Assert.Contains("tvFollowCount TextView \"Followers: 2\"", profile);
				Assert.Contains("tvDetail TextView \"Town news\"", profile);
				Assert.Single(Regex.Matches(profile, "imgEdit ImageView"));
				Assert.DoesNotContain("mnuSetPicture", device.Send("menu"));
				device.Send("tap imgEdit 0");
				device.Send("type edit_profile_field_value My Town");
				device.Send("tap submit_button");
				Assert.Contains("tvBoardName TextView \"My Town\"", device.Send("back"));
			}
		}
	}
}
