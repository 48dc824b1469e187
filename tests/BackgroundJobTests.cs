using GbObfuscated.IOC;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Background work on the phone: the sync alarm, the connectivity receiver, the board-event
	/// notifications and the feedback button.
	/// </summary>
	[Collection("phone")]
	public class BackgroundJobTests
	{
		readonly PhoneFixture phone;

		public BackgroundJobTests(PhoneFixture phone)
		{
			this.phone = phone;
		}

		/// <summary>
		/// Counts server requests to the name at D0B.D0A[0x277D], the entry HomeJobTests calls
		/// getMyBoards.
		/// </summary>
		int Syncs => phone.Server.Requests(D0B.D0A[0x277D]);

		[Fact]
		public void SyncAlarmRunsWhileSignedInAndIsSetAgainAfterABoot()
		{
			string data;
			using (Device device = Jobs.SignedIn(phone.Server, out _, out data))
			{
				Assert.Contains("every 300 s starts SyncService", device.Send("alarms"));
				int before = Syncs;
				// One second past the 300 s period, so the alarm fires at least once.
				device.Send("wait 301");
				Assert.True(Syncs > before);
			}
			// Restarting on the same data is a boot; the alarm must be set again, and logout must
			// clear it.
			using (var device = new Device(data, phone.Server))
			{
				Assert.Contains("every 300 s starts SyncService", device.Send("alarms"));
				device.Send("choose mnuLogout");
				Assert.Contains("no alarms", device.Send("alarms"));
			}
		}

		[Fact]
		public void OfflineSyncWaitsForTheNetwork()
		{
			using (Device device = Jobs.SignedIn(phone.Server))
			{
				device.Send("network off");
				// Leaving and relaunching while offline must not reach the server.
				device.Send("back");
				int before = Syncs;
				Assert.Contains("activity HomeTab", device.Send("launch"));
				Assert.Equal(before, Syncs);
				device.Send("network on");
				// No wait: the sync must have reached the server by the time the answer to
				// "network on" comes back.
				Assert.True(Syncs > before);
			}
		}

		[Fact]
		public void BoardEventsGetTheirOwnNotificationsThatOpenTheirScreens()
		{
			using (Device device = Jobs.SignedIn(phone.Server))
			{
				string id = Jobs.NewId("b"), other = Jobs.NewId("b");
				Jobs.CreateBoard(device, id);
				Jobs.CreateBoard(device, other);
				// The asserts fix the notification ids: 7 PostRightRevoked, 9 MemberRemoved, 1
				// NewPostReceived, 8 Logout.
				device.Send("broadcast PostRightRevoked boardId=" + id + " gMsg=revoked");
				device.Send("broadcast MemberRemoved boardId=" + other + " gMsg=removed");
				device.Send("broadcast NewPostReceived boardId=" + id + " unreadCount=1 gMsg=posted");
				device.Send("broadcast FollowBoard gMsg=failed");
				device.Send("broadcast Logout gMsg=ended");
				string shown = device.Send("notifications");
				Assert.Contains("notification 7 \"Post right revoked.\" \"revoked\"", shown);
				Assert.Contains("notification 1 \"New post(s) received.\" \"posted\"", shown);
				Assert.Contains("tvDetail TextView \"" + id + "\"", device.Send("open 7"));
				Assert.Contains("tvDetail TextView \"" + other + "\"", device.Send("open 9"));
				Assert.StartsWith("activity BoardPosts \"" + id + "\"", device.Send("open 1").Split('\n')[1]);
				Assert.StartsWith("activity LoginOptions", device.Send("open 8").Split('\n')[1]);
			}
		}

		[Fact]
		public void FeedbackIsOfferedAfterEnoughPostsUntilTheRatingStarts()
		{
			using (Device device = Jobs.SignedIn(phone.Server))
			{
				string id = Jobs.NewId("b");
				Jobs.CreateBoard(device, id);
				Assert.DoesNotContain("fbutton", device.Send("screen"));
				device.Send("tap lvBoards 0");
				// Sends one post fewer than the minimum; with a minimum of 5 it sends 4. The
				// button must show after these.
				for (int i = 1; i < SeldeMex.Global.MinimumPostCountBeforeFeedback; i++)
				{
					device.Send("type etPost post" + i);
					device.Send("tap btnSend");
				}
				Assert.Contains("fbutton", device.Send("back"));
				Assert.Contains("activity Feedback", device.Send("tap fbutton"));
				Assert.Contains("store market://details?id=net.syronix.globalboard", device.Send("tap btnRateApp"));
				// Once the rating has started, the button is not offered again.
				Assert.DoesNotContain("fbutton", device.Send("back"));
			}
		}
	}
}
