using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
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
		readonly PhoneFixture phone;

		public BoardProfileJobTests(PhoneFixture phone)
		{
			this.phone = phone;
		}

		/// <summary>A new user's phone on the home screen with a board made there, in row 0.</summary>
		Device OwnerWithBoard(string boardId, bool isPrivate, out Instance owner, string data = null)
		{
			owner = Jobs.NewUser(phone.Server, out string email);
			Device device = Jobs.SignIn(phone.Server, email, data ?? Jobs.NewDataDir());
			Jobs.CreateBoard(device, boardId, isPrivate);
			return device;
		}

		/// <summary>
		/// Reads the profile from the server as the given user. The picture token shows whether a
		/// picture is set.
		/// </summary>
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
			string boardId = Jobs.NewId("b");
			using (var device = OwnerWithBoard(boardId, false, out Instance owner))
			{
				device.Send("longtap lvBoards 0");
				Assert.Contains("tvDetail TextView \"" + boardId + "\"", device.Send("choose mnuViewMembers"));
				device.Send("tap imgEdit 0");
				device.Send("type edit_profile_field_value x!");
				// "x!" has 2 characters, below the 3 to 40 range. Only the start of the toast is
				// matched.
				Assert.Contains("toast \"The display name must have 3 to 40 characters", device.Send("tap submit_button"));
				device.Send("type edit_profile_field_value Chess Club");
				device.Send("tap submit_button");
				device.Send("tap imgEdit 1");
				device.Send("type edit_profile_field_value Weekly games");
				// Pressing the field's key submits the description without tapping submit_button.
				device.Send("key edit_profile_field_value");
				Assert.Contains("tvBoardName TextView \"Chess Club\"", device.Send("back"));

				// The server is updated in the background, so this waits. The name was submitted
				// first and is then checked once.
				Assert.True(Jobs.Eventually(() => ServerProfile(owner, boardId, out _).d == "Weekly games"));
				Assert.Equal("Chess Club", ServerProfile(owner, boardId, out _).dn);
				device.Send("longtap lvBoards 0");
				string profile = device.Send("choose mnuViewMembers");
				Assert.Contains("tvDetail TextView \"Chess Club\"", profile);
				Assert.Contains("tvDetail TextView \"Weekly games\"", profile);
			}
		}

		[Fact]
		public void OwnerSetsAndRemovesThePictureAndTheThumbnailFollows()
		{
			string boardId = Jobs.NewId("b"), data = Jobs.NewDataDir();
			// The picture goes under the device's sdcard folder so the file browser can reach it.
			string picture = System.IO.Path.Combine(data, "sdcard", "pic.png");
			Directory.CreateDirectory(System.IO.Path.GetDirectoryName(picture));
			Jobs.WritePng(picture, 64, 48);
			using (var device = OwnerWithBoard(boardId, false, out Instance owner, data))
			{
				// The token with no picture is kept; setting a picture must change it, and
				// removing it must bring back the same value.
				ServerProfile(owner, boardId, out string noPicture);
				device.Send("longtap lvBoards 0");
				device.Send("choose mnuViewMembers");
				string screen = Jobs.Browse(device, "choose mnuSetPicture", picture);
				Assert.Contains("imgProfile ImageView bitmap=", screen);
				Assert.Contains("imgBoard ImageView bitmap=", device.Send("back"));
				string token = noPicture;
				Assert.True(Jobs.Eventually(() => { ServerProfile(owner, boardId, out token); return token != noPicture; }));
				// A follower's phone must get the new thumbnail from the server too.
				Jobs.NewUser(phone.Server, out string follower);
				using (var other = Jobs.SignIn(phone.Server, follower, Jobs.NewDataDir()))
				{
					other.Send("choose mnuFollowBoard");
					other.Send("type etPromptText " + boardId);
					Jobs.Expect(other, "dialog positive", "imgBoard ImageView bitmap=");
				}

				device.Send("longtap lvBoards 0");
				device.Send("choose mnuViewMembers");
				Assert.Contains("imgProfile ImageView src=@drawable/board__btn_logo", device.Send("choose mnuRemovePicture"));
				Assert.Contains("imgBoard ImageView src=@drawable/board__btn_logo", device.Send("back"));
				Assert.True(Jobs.Eventually(() => { ServerProfile(owner, boardId, out token); return token == noPicture; }));
			}
		}

		[Fact]
		public void OwnerAddsOneMemberByEmail()
		{
			using (var device = OwnerWithBoard(Jobs.NewId("b"), true, out _))
			{
				device.Send("longtap lvBoards 0");
				device.Send("choose mnuAddMembers");
				// Without an @ the email is refused.
				device.Send("type asm_etEmail ann.mail.com");
				Assert.Contains("toast \"Invalid email, please re-enter.\"", device.Send("tap asm_btnAdd"));
				device.Send("type asm_etEmail Ann@Mail.com");
				// "9ann" has 4 characters and is still refused with this toast, whose text is
				// matched only to its start.
				device.Send("type asm_etName 9ann");
				Assert.Contains("toast \"The name must have 3 to 20 characters", device.Send("tap asm_btnAdd"));
				device.Send("type asm_etName Ann");
				Assert.Contains("message \"User added successfully.\"", device.Send("tap asm_btnAdd"));
				device.Send("dialog negative");
				// The same email in other case is taken as the member just added.
				device.Send("type asm_etEmail ann@mail.com");
				Assert.Contains("message \"User already exist.\"", device.Send("key asm_etName"));
			}
		}

		[Fact]
		public void OwnerAddsMembersInBulkAndSeesTheCountAndTheRejected()
		{
			using (var device = OwnerWithBoard(Jobs.NewId("b"), true, out _))
			{
				device.Send("longtap lvBoards 0");
				device.Send("choose mnuAddMembers");
				device.Send("tab 1");
				// u0 to u100 makes 101 emails, one past the limit of 100.
				device.Send("type abm_etvEmails " + string.Join(",", Enumerable.Range(0, 101).Select(i => "u" + i + "@mail.com")));
				Assert.Contains("toast \"Maximum 100 emails can be added at a time.\"", device.Send("tap abm_btnAdd"));
				device.Send("type abm_etvEmails \"bob@mail.com, x@, bob@mail.com, cy@mail.com\"");
				// The list is checked first: "x@" is invalid and the second bob is a duplicate, so
				// confirming adds bob and cy.
				Assert.Contains("Invalid: x@\\n\\nDuplicate: bob@mail.com\"", device.Send("tap abm_btnAdd"));
				Assert.Contains("message \"2 members added successfully.\"", device.Send("dialog positive"));
				device.Send("dialog negative");
				device.Send("type abm_etvEmails \"bob@mail.com, dan@mail.com\"");
				// bob is already a member, so only dan is added and bob is listed as rejected.
				Assert.Contains("message \"1 members added successfully.\\n\\nThese members are rejected: bob@mail.com\"", device.Send("tap abm_btnAdd"));
				device.Send("dialog negative");
				device.Send("type abm_etvEmails eve@mail.com");
				// The newline right after the quote proves the message has no rejected part when
				// none is rejected.
				Assert.Contains("message \"1 members added successfully.\"\n", device.Send("tap abm_btnAdd"));
			}
		}

		[Fact]
		public void OwnerManagesMembers()
		{
			string boardId = Jobs.NewId("b");
			using (var device = OwnerWithBoard(boardId, true, out Instance owner))
			{
				var emails = new JsonArray();
				foreach (string email in new[] { "bob@mail.com", "cy@mail.com", "dan@mail.com" })
					emails.Add(JsonValue.CreateStringValue(email));
				Assert.Equal(200, new ApiBulkAddBoardMembers(owner) { boardId = boardId, emails = emails }.Execute(null));
				device.Send("longtap lvBoards 0");
				device.Send("choose mnuViewMembers");
				// Only the count is checked; the text after the slash is not.
				Assert.Contains("tvCount TextView \"3/", device.Send("choose mnuManageMembers"));
				// Row 1 is cy, as the assert on the answer shows.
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
				// The count stays 3: cy went and eve came.
				Assert.Contains("tvCount TextView \"3/", list);
				Assert.Contains("eve@mail.com", list);
				Assert.Contains("tvName TextView \"Bobby\"", list);

				var members = new ApiGetBoardMembers(owner) { boardId = boardId };
				Assert.Equal(200, members.Execute(null));
				// The server keeps the members in order with their names; unnamed members get "".
				Assert.Equal("[{\"e\":\"bob@mail.com\",\"n\":\"Bobby\",\"f\":false},{\"e\":\"dan@mail.com\",\"n\":\"\",\"f\":false},{\"e\":\"eve@mail.com\",\"n\":\"\",\"f\":false}]",
					members.Result.Get("members").Stringify());
			}
		}

		[Fact]
		public void FollowerSeesTheFollowerCountAndRenamesOnlyTheBoardsName()
		{
			Instance owner = Jobs.NewUser(phone.Server, out _);
			string boardId = Jobs.NewId("b");
			// The board is made over the API as a public board with a description.
			Assert.Equal(200, new ApiCreateBoard(owner) { boardId = boardId, dn = "Town Hall", type = "pu", profile = new BoardProfileDoc { dn = "Town Hall", d = "Town news" }.GetJsonString() }.Execute(null));
			Jobs.NewUser(phone.Server, out string email);
			string data = Jobs.NewDataDir();
			using (var device = Jobs.SignIn(phone.Server, email, data))
			{
				device.Send("choose mnuFollowBoard");
				device.Send("type etPromptText " + boardId);
				device.Send("dialog positive");
				// A second follower, added over the API, makes the count 2.
				Assert.Equal(200, new ApiFollowBoard(Jobs.NewUser(phone.Server, out _)) { boardId = boardId, dn = "Other" }.Execute(null));
				device.Send("longtap lvBoards 0");
				string profile = device.Send("choose mnuViewMembers");
				Assert.Contains("tvFollowCount TextView \"Followers: 2\"", profile);
				Assert.Contains("tvDetail TextView \"Town news\"", profile);
				// A follower gets exactly one edit icon, the one for the name, and no picture
				// menu.
				Assert.Single(Regex.Matches(profile, "imgEdit ImageView"));
				Assert.DoesNotContain("mnuSetPicture", device.Send("menu"));
				device.Send("tap imgEdit 0");
				device.Send("type edit_profile_field_value My Town");
				device.Send("tap submit_button");
				Assert.Contains("tvBoardName TextView \"My Town\"", device.Send("back"));

				// The name the server took leaves no queued retry.
				Assert.True(Jobs.Eventually(() => {
					using (var db = Jobs.Database(data))
						return db.ExecuteScalar<int>("select count(*) from BoardLocalDnUpdateQueue") == 0;
				}));
			}
		}
	}
}
