// Replacement of the backend server's state (not the real backend): accounts, sessions, boards, posts, blobs and update feeds, in memory.
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using SeldeMex;

namespace BackendReplacement
{
	sealed class User
	{
		public string Id;
		public string Email;
		public string Password;
		public string ReloginSecret;
		public bool Verified;
		public string VerifyCode;
		public int GroupId = 1;
		public string Mobile = "";
		public string PendingMobile;
		public string MobileOtp;
		public DateTime MobileOtpExpiry;
		public string FeedKey;
		public readonly Dictionary<string, string> PushTokens = new Dictionary<string, string>();
		public readonly List<FeedEntry> Feed = new List<FeedEntry>();
		public readonly HashSet<string> FeedKeys = new HashSet<string>();
	}

	sealed class FeedEntry
	{
		public string Stamp;
		public string Key;
	}

	sealed class Session
	{
		public string Token;
		public string UserId;
		public string Inst;
	}

	sealed class Member
	{
		public string Email;
		public string Name;
	}

	sealed class Otp
	{
		public string Code;
		public DateTime Expiry;
	}

	sealed class Post
	{
		public string Id;
		public string PosterId;
		public DateTime Time;
		public readonly Dictionary<string, int> Ratings = new Dictionary<string, int>();
		public bool RatingClosed;
	}

	sealed class Board
	{
		public string Id;
		public string Dn;
		/// <summary>The owner's kind of board: "pu" public, "pr" private, "cr" members board.</summary>
		public string Kind;
		public string OwnerId;
		public string Profile;
		public string ProfileVersion;
		public DateTime Created;
		public string PictureSuffix;
		public string StorageSuffix;
		/// <summary>null while there is no picture; Store.PictureRemoved after a removal.</summary>
		public string PictureToken;
		public readonly HashSet<string> Followers = new HashSet<string>();
		public readonly Dictionary<string, string> Writers = new Dictionary<string, string>();
		public readonly Dictionary<string, string> LocalNames = new Dictionary<string, string>();
		public readonly List<Member> Members = new List<Member>();
		public readonly List<Otp> PostOtps = new List<Otp>();
		public readonly List<Otp> OwnerOtps = new List<Otp>();
		public readonly List<Post> Posts = new List<Post>();

		public string Access => Kind == "pu" ? "Public" : "Private";
		public string BlobPrefix => Access + "/BoardProfile/" + Id + "/";
		public bool HasPicture => PictureToken != null && PictureToken != Store.PictureRemoved;
	}

	sealed class Blob
	{
		public byte[] Data;
		public string ContentType;
	}

	sealed class Store
	{
		public const int MinAppVersion = 22;
		public const int MaxBoardsPerUser = 25;
		public const int MaxFollowsPerUser = 500;
		public const int MaxMembersPerBoard = 250;
		public const int MaxWritersPerBoard = 25;
		public const int RatingsToClose = 3;
		public static readonly TimeSpan OtpLifetime = TimeSpan.FromDays(1);
		public static readonly TimeSpan MobileOtpLifetime = TimeSpan.FromMinutes(15);
		/// <summary>The picture token the client itself uses to mark a removed picture.</summary>
		public const string PictureRemoved = "$x<E81QL0Ku+/mW(z0=Y{Hba9.skP(q/UWgBFo021mR-lH}goJg80>e9#]7h%F%O/";
		/// <summary>Storage path of the update-feed listing.</summary>
		public const string FeedPath = "updates";

		public string ApiRoot = "http://127.0.0.1/";
		public string StorageRoot = "http://127.0.0.1/storage/";

		public readonly Dictionary<string, User> Users = new Dictionary<string, User>();
		public readonly Dictionary<string, User> UsersByEmail = new Dictionary<string, User>();
		public readonly Dictionary<string, Session> Sessions = new Dictionary<string, Session>();
		public readonly Dictionary<string, Board> Boards = new Dictionary<string, Board>();
		public readonly Dictionary<string, Blob> Blobs = new Dictionary<string, Blob>();
		readonly HashSet<string> postIds = new HashSet<string>();
		readonly string blobSecret = Hex(32);
		int userSeq = 1000;
		long eventSeq;

		/// <summary>Writes a line a person reads (codes a real server would mail or text).</summary>
		public static void Print(string line)
		{
			Console.Out.WriteLine(line);
			Console.Out.Flush();
		}

		public static string Hex(int bytes) => Convert.ToHexString(RandomNumberGenerator.GetBytes(bytes)).ToLowerInvariant();

		public static string Digits(int n)
		{
			var sb = new StringBuilder();
			for (int i = 0; i < n; i++)
			{
				sb.Append((char)('0' + RandomNumberGenerator.GetInt32(10)));
			}
			return sb.ToString();
		}

		public static string Iso(DateTime utc) => utc.ToString("yyyy-MM-ddTHH:mm:ss.fffZ");

		public static string Stamp(DateTime utc) => utc.ToString("yyyyMMddHHmmssfff");

		/// <summary>A new password of letters and digits that the client's own rule accepts.</summary>
		public static string NewPassword()
		{
			const string letters = "abcdefghjkmnpqrstuvwxyzABCDEFGHJKLMNPQRSTUVWXYZ";
			var sb = new StringBuilder();
			for (int i = 0; i < 6; i++)
			{
				sb.Append(letters[RandomNumberGenerator.GetInt32(letters.Length)]);
			}
			return sb.ToString() + Digits(2);
		}

		#region Accounts and sessions

		public User UserByEmail(string email)
		{
			if (string.IsNullOrEmpty(email))
			{
				return null;
			}
			UsersByEmail.TryGetValue(email.Trim().ToLowerInvariant(), out var u);
			return u;
		}

		public User UserById(string id)
		{
			if (string.IsNullOrEmpty(id))
			{
				return null;
			}
			Users.TryGetValue(id, out var u);
			return u;
		}

		public User UserByToken(string token)
		{
			if (string.IsNullOrEmpty(token) || !Sessions.TryGetValue(token, out var s))
			{
				return null;
			}
			return UserById(s.UserId);
		}

		public User AddUser(string email, string password)
		{
			// A readable id (the UI shows it as a poster's name) that is safe in feed keys, queries and folder names.
			string local = Regex.Replace(email.Split('@')[0], "[^A-Za-z0-9]", "").ToLowerInvariant();
			local = local.Length > 16 ? local.Substring(0, 16) : local;
			var u = new User
			{
				Id = (local.Length > 0 && char.IsLetter(local[0]) ? local : "u" + local) + (++userSeq),
				Email = email.Trim().ToLowerInvariant(),
				Password = password,
				ReloginSecret = Hex(16),
				FeedKey = Hex(16),
			};
			Users[u.Id] = u;
			UsersByEmail[u.Email] = u;
			return u;
		}

		public void SendVerificationCode(User u)
		{
			u.VerifyCode = Digits(6);
			Print("Verification code for " + u.Email + ": " + u.VerifyCode + " (confirm: " + ApiRoot + "verify?email=" + Uri.EscapeDataString(u.Email) + "&code=" + u.VerifyCode + ")");
		}

		public bool VerifyAccount(string email, string code)
		{
			var u = UserByEmail(email);
			if (u == null || u.Verified || string.IsNullOrEmpty(code) || u.VerifyCode != code)
			{
				return false;
			}
			u.Verified = true;
			u.VerifyCode = null;
			return true;
		}

		/// <summary>One token per user and installation; it does not expire and is reused on every login from there.</summary>
		public Session OpenSession(User u, string inst)
		{
			if (!string.IsNullOrEmpty(inst))
			{
				var existing = Sessions.Values.FirstOrDefault(s => s.UserId == u.Id && s.Inst == inst);
				if (existing != null)
				{
					return existing;
				}
			}
			var session = new Session { Token = Hex(24), UserId = u.Id, Inst = inst ?? "" };
			Sessions[session.Token] = session;
			return session;
		}

		/// <summary>Remembers the installation's push token; a new one is printed, as pushes would go to it.</summary>
		public void SetPushToken(User u, string inst, string token)
		{
			if (!string.IsNullOrEmpty(inst) && !string.IsNullOrEmpty(token) && (!u.PushTokens.TryGetValue(inst, out var known) || known != token))
			{
				u.PushTokens[inst] = token;
				Print("Push token for " + u.Email + ": " + token);
			}
		}

		/// <summary>Ends all sessions of a user, as if they had timed out; false for an unknown email.</summary>
		public bool ExpireSessions(string email)
		{
			var u = UserByEmail(email);
			if (u == null)
			{
				return false;
			}
			foreach (var s in Sessions.Values.Where(s => s.UserId == u.Id).ToList())
			{
				Sessions.Remove(s.Token);
			}
			return true;
		}

		/// <summary>Checks a request signature made with the library's helper; a missing one is accepted.</summary>
		public static bool RequestSigned(string given, string content)
		{
			return string.IsNullOrEmpty(given) || given == Global.GetRequestParameters3_av22(content);
		}

		#endregion

		#region Boards

		public Board BoardById(string id)
		{
			if (string.IsNullOrEmpty(id))
			{
				return null;
			}
			Boards.TryGetValue(id.Trim().ToLowerInvariant(), out var b);
			return b;
		}

		public bool IsMember(Board b, User u) => b.Members.Any(m => m.Email == u.Email);

		/// <summary>Owner and followers (writers follow too): the users who hold the board and get its updates.</summary>
		public IEnumerable<string> Readers(Board b) => new[] { b.OwnerId }.Concat(b.Followers).Distinct().ToList();

		public bool IsReader(Board b, User u) => b.OwnerId == u.Id || b.Followers.Contains(u.Id);

		public bool CanRead(Board b, User u) => b.Kind == "pu" || IsReader(b, u) || IsMember(b, u) || b.Writers.ContainsKey(u.Id);

		public bool CanPost(Board b, User u) => b.OwnerId == u.Id || b.Writers.ContainsKey(u.Id);

		/// <summary>The caller's relation as GetMyBoards names it: the owner's kind, "cl" for followers, else null.</summary>
		public string Relation(Board b, User u) => b.OwnerId == u.Id ? b.Kind : b.Followers.Contains(u.Id) ? "cl" : null;

		public string NextProfileVersion(Board b)
		{
			string v = Stamp(DateTime.UtcNow);
			if (b.ProfileVersion != null && string.CompareOrdinal(v, b.ProfileVersion) <= 0)
			{
				v = (long.Parse(b.ProfileVersion) + 1).ToString();
			}
			return v;
		}

		public string NewOtp(List<Otp> list)
		{
			list.RemoveAll(o => o.Expiry < DateTime.UtcNow);
			string code;
			do
			{
				code = Digits(6);
			}
			while (list.Any(o => o.Code == code));
			list.Add(new Otp { Code = code, Expiry = DateTime.UtcNow + OtpLifetime });
			return code;
		}

		/// <summary>Consumes a valid, unexpired one-time code.</summary>
		public bool TakeOtp(List<Otp> list, string code)
		{
			list.RemoveAll(o => o.Expiry < DateTime.UtcNow);
			var otp = list.FirstOrDefault(o => o.Code == code);
			if (otp == null)
			{
				return false;
			}
			list.Remove(otp);
			return true;
		}

		public void DeleteBlobs(string prefix)
		{
			foreach (var k in Blobs.Keys.Where(k => k.StartsWith(prefix, StringComparison.Ordinal)).ToList())
			{
				Blobs.Remove(k);
			}
		}

		public string NewPostId()
		{
			string id;
			do
			{
				id = Stamp(DateTime.UtcNow) + Digits(4);
			}
			while (!postIds.Add(id));
			return id;
		}

		#endregion

		#region Blob signatures

		/// <summary>Write permission for one blob path, signed with the library's HMAC helper.</summary>
		public string Sas(string path) => "sp=w&sig=" + Uri.EscapeDataString(Global.CreateValue(path, blobSecret));

		public bool SignatureOk(string path, string sig) => !string.IsNullOrEmpty(path) && !string.IsNullOrEmpty(sig) && sig == Global.CreateValue(path, blobSecret);

		#endregion

		#region Update feed

		/// <summary>An event id: the UTC yyyyMMddHHmm… time of the event, unique.</summary>
		public string EventId() => Stamp(DateTime.UtcNow) + ((++eventSeq) % 10000).ToString("D4");

		static string Field(string s) => (s ?? "").Replace(';', ',');

		/// <summary>Appends "uid;eventId;type;fields…" to the user's feed.</summary>
		public void Emit(string userId, string type, params string[] fields)
		{
			AppendKey(userId, EventId(), type, fields);
		}

		public void Emit(IEnumerable<string> userIds, string type, params string[] fields)
		{
			string id = EventId();
			foreach (var uid in userIds)
			{
				AppendKey(uid, id, type, fields);
			}
		}

		/// <summary>Appends "uid;postId;A;boardId": a new post for the user to fetch.</summary>
		public void EmitPost(string userId, string postId, string boardId)
		{
			AppendKey(userId, postId, "A", boardId);
		}

		void AppendKey(string userId, string f1, string type, params string[] fields)
		{
			var u = UserById(userId);
			if (u == null)
			{
				return;
			}
			string key = u.Id + ";" + Field(f1) + ";" + type + (fields.Length > 0 ? ";" + string.Join(";", fields.Select(Field)) : "");
			if (!u.FeedKeys.Add(key))
			{
				u.Feed.RemoveAll(e => e.Key == key);
			}
			u.Feed.Add(new FeedEntry { Stamp = Stamp(DateTime.UtcNow), Key = key });
		}

		#endregion
	}
}
