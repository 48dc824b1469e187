using System;
using SeldeMex;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Posting rights, ownership transfer, deleting a board after a new login and mobile linking,
	/// on phones of their own against the fixture's server.
	/// </summary>
	[Collection("phone")]
	public class RightsJobTests
	{
		readonly PhoneFixture phone;

		public RightsJobTests(PhoneFixture phone)
		{
			this.phone = phone;
		}

		/// <summary>
		/// Texts from the string table, compared as the app shows them.
		/// </summary>
		static string ST(int n) => StringTable.Get(n);

		/// <summary>
		/// Returns the screen after the last command, or null when no command is given.
		/// </summary>
		static string Run(Device device, params string[] commands)
		{
			string screen = null;
			foreach (string command in commands)
				screen = device.Send(command);
			return screen;
		}

		static string NewBoard(Device owner)
		{
			string id = Jobs.NewId("rb");
			Run(owner, "menu", "choose mnuNewBoard", "type create_board_tvBoardId " + id, "type create_board_tvDisplayName Rights board");
			// Creating a board ends on a dialog, and "Later" dismisses it.
			Jobs.Expect(owner, "tap create_button", "negative \"Later\"");
			owner.Send("dialog negative");
			return id;
		}

		static void Follow(Device reader, string id)
		{
			Run(reader, "menu", "choose mnuFollowBoard", "type etPromptText " + id);
			Jobs.Expect(reader, "dialog positive", "tvBoardName TextView \"" + id + "\"");
		}

		/// <summary>
		/// OwnerPreferences of the first board of a tab, once it shows the expected text.
		/// </summary>
		static string Settings(Device device, int tab, string expected = "activity OwnerPreferences")
		{
			// Tab 1 is used for the owner's boards and tab 3 for followed ones. The first board of
			// the tab is the one opened.
			Run(device, "tab " + tab, "longtap lvBoards 0");
			return Jobs.Expect(device, "choose mnuEditBoard", expected);
		}

		/// <summary>
		/// The server logs each code on a line, and the code is the last word of that line.
		/// </summary>
		string Otp(string line) => phone.Server.LastWordOfLine(line);

		/// <summary>
		/// The owner's board, followed by a second account that enters a wrong code, then the
		/// owner's posting-right code.
		/// </summary>
		void WriterWithRight(out Device owner, out Device writer, out string id)
		{
			owner = Jobs.SignedIn(phone.Server);
			id = NewBoard(owner);
			Settings(owner, 1);
			Jobs.Expect(owner, "tap op_btnPostRightOtp", "A one-time code has been sent to you.");
			writer = Jobs.SignedIn(phone.Server);
			Follow(writer, id);
			Settings(writer, 3);
			// A wrong code goes first and must be refused before the right one is accepted.
			// "writer1" is the name the owner later sees in the holder list.
			Run(writer, "tap op_btnPostingRight", "type prn_etName writer1", "type prn_etOtp 000000");
			Jobs.Expect(writer, "tap prn_btnAcquire", "toast \"" + ST(15278) + id + ST(14634) + "\"");
			writer.Send("type prn_etOtp " + Otp("Posting-right OTP for board " + id + ":"));
			Jobs.Expect(writer, "tap prn_btnAcquire", "toast \"" + ST(15134) + "\"");
		}

		[Fact]
		public void PostingRightIsGotWithTheOwnersOtpAndTheBoardIsListedUnderPost()
		{
			WriterWithRight(out Device owner, out Device writer, out string id);
			using (owner)
			using (writer)
			{
				writer.Send("back");
				string post = writer.Send("tab 2");
				// Tab 2 lists the boards the user may post on, and the new right makes it one row.
				Assert.Contains("rows=1", post);
				Assert.Contains("tvBoardName TextView \"" + id + "\"", post);
			}
		}

		[Fact]
		public void OwnerListsTheHoldersAndRevokesOne()
		{
			WriterWithRight(out Device owner, out Device writer, out string id);
			using (owner)
			using (writer)
			{
				owner.Send("back");
				// The holder shows as "writer1 (". Tapping the row and confirming revokes the
				// right and leaves no holder.
				Settings(owner, 1, "- TextView \"writer1 (");
				owner.Send("tap op_lvUsers 0");
				Jobs.Expect(owner, "dialog positive", "No one holds a posting right.");
			}
		}

		[Fact]
		public void HolderGivesThePostingRightUp()
		{
			WriterWithRight(out Device owner, out Device writer, out string id);
			using (owner)
			using (writer)
			{
				writer.Send("tap op_btnPostingRight");
				// Any toast means giving up is done, and the owner's list must then be empty.
				Jobs.Awaited(writer, "tap prn_btnGiveUp", s => s.Contains("toast \""));
				owner.Send("back");
				Settings(owner, 1, "No one holds a posting right.");
			}
		}

		[Fact]
		public void FollowerTakesTheBoardOverWithTheOwnersOtpAfterANewLogin()
		{
			using (Device owner = Jobs.SignedIn(phone.Server))
			using (Device heir = Jobs.SignedIn(phone.Server))
			{
				string id = NewBoard(owner);
				Settings(owner, 1);
				owner.Send("tap op_btnOwnershipOtp");
				Follow(heir, id);
				Settings(heir, 3);
				heir.Send("tap op_btnTakeOwnership");
				// Taking over asks for a fresh sign-in before the code.
				Jobs.Expect(heir, "dialog positive", "activity LoginOptions");
				Run(heir, "tap btn_signin_email", "type tv_password pass1234");
				Jobs.Expect(heir, "tap btn_login", "activity Confirmation");
				heir.Send("type cf_etOtp 000000");
				// A wrong ownership code gives the same toast as a wrong posting-right code.
				Jobs.Expect(heir, "tap cf_btnConfirm", "toast \"" + ST(15278) + id + ST(14634) + "\"");
				heir.Send("type cf_etOtp " + Otp("Ownership OTP for board " + id + ":"));
				Jobs.Expect(heir, "tap cf_btnConfirm", "toast \"" + ST(15652) + "\"");
				Jobs.Expect(heir, "tab 1", "tvBoardName TextView \"" + id + "\"");
				owner.Send("back");
				// The former owner can no longer open the board's settings.
				Settings(owner, 1, "You are not permitted to do this operation");
			}
		}

		[Fact]
		public void OwnerDeletesTheBoardAfterANewLogin()
		{
			using (Device owner = Jobs.SignedIn(phone.Server))
			{
				NewBoard(owner);
				Run(owner, "tab 1", "longtap lvBoards 0", "choose mnuDeleteFollowing");
				// Deleting also asks for a fresh sign-in, and the confirm screen then names the
				// board.
				Jobs.Expect(owner, "dialog positive", "activity LoginOptions");
				Run(owner, "tap btn_signin_email", "type tv_password pass1234");
				Jobs.Expect(owner, "tap btn_login", "Delete the board Rights board");
				Jobs.Expect(owner, "tap cf_btnConfirm", "toast \"" + ST(13940) + "Rights board" + ST(15954) + "\"");
			}
		}

		[Fact]
		public void MobileIsLinkedChangedAndUnlinked()
		{
			// Two ten-digit numbers that differ only in the first digit, such as 9123456789 and
			// 8123456789.
			string first = "9" + new Random().Next(100000000, 999999999), second = "8" + first.Substring(1);
			using (Device device = Jobs.SignedIn(phone.Server))
			{
				Run(device, "menu", "choose mnuMobileLinking", "tap linkMobBtn");
				// Five digits are refused while being typed.
				Jobs.Expect(device, "type editTextMobilenum 12345", "errtext TextView \"Wrong number\"");
				device.Send("type editTextMobilenum " + first);
				Jobs.Expect(device, "tap nextbtn", "submitbtn Button");
				device.Send("type editTextOtp 000000");
				Jobs.Expect(device, "tap submitbtn", "errtext TextView \"Invalid OTP\"");
				// Resending the code clears the "Invalid OTP" error.
				Assert.DoesNotContain("errtext TextView \"", Jobs.Expect(device, "tap resendtext", "submitbtn Button"));
				device.Send("type editTextOtp " + Otp("OTP for " + first + ":"));
				Jobs.Expect(device, "tap submitbtn", "linkedMob TextView \"" + first + "\"");
				Run(device, "tap changeMob", "type editTextMobilenum " + second);
				Jobs.Expect(device, "tap nextbtn", "submitbtn Button");
				device.Send("type editTextOtp " + Otp("OTP for " + second + ":"));
				Jobs.Expect(device, "tap submitbtn", "linkedMob TextView \"" + second + "\"");
				Jobs.Expect(device, "tap unlinkMob", "Unlink the mobile number " + second + "?");
				Jobs.Expect(device, "dialog positive", "No mobile number is linked to your account.");
			}
		}
	}
}
