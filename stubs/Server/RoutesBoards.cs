// Replacement of the backend server (not the real backend): boards, following, members, posting rights, ownership and board pictures.
using System.Text.Json.Nodes;
using GbObfuscated.IOC;
using SeldeMex;
using WindowsCE;

namespace BackendReplacement
{
	static class RoutesBoards
	{
		static readonly string KBoardId = D0B.D0A[0x3DF];
		static readonly string KInBoardId = NLS.Get("apiInputBoardId");
		static readonly string KInBoardDn = NLS.Get("apiInputBoardDn");
		static readonly string KInUserId = NLS.Get("apiInputUserId");
		static readonly string KLimitMessage = StringTable.Get(14020);

		public static void Map(Dictionary<string, Route> r)
		{
			r["CreateBoard"] = Route.Auth(CreateBoard);
			r[D0B.D0A[0x277D]] = Route.Auth(GetMyBoards);
			r[D0B.D0A[0xC53]] = Route.Auth(GetMyBoardProfiles);
			r[D0B.D0A[0x7D4]] = Route.Auth(GetBoardDetails);
			r[NLS.Get("apiUpdateBoardProfile")] = Route.Auth(UpdateBoardProfile);
			r[NLS.Get("apiUpdateLocalDisplayName")] = Route.Auth(UpdateLocalDisplayName);
			r["deleteAppBoard"] = Route.Auth(DeleteBoard);
			r[D0B.D0A[0xCA4]] = Route.Auth(GetMembershipType);
			r[D0B.D0A[0xC2E]] = Route.Auth(GetFollowCount);

			r["followBoard"] = Route.Auth(FollowBoard);
			r[NLS.Get("apiUnfollowBoard")] = Route.Auth(UnfollowBoard);

			r["AddMember"] = Route.Auth(AddMember);
			r["v2/AddMembers"] = Route.Auth(AddMembers);
			r["deleteBoardMember"] = Route.Auth(DeleteMember);
			r["editBoardMember"] = Route.Auth(EditMember);
			r[D0B.D0A[0xCDD]] = Route.Auth(GetBoardMembers);

			r["gnrtOtpFrPst"] = Route.Auth(GeneratePostRightOtp);
			r["AcquireRight"] = Route.Auth(AcquirePostRight);
			r[D0B.D0A[0xD12]] = Route.Auth(GetPostRightUsers);
			r[NLS.Get("apiRevokePostingRight")] = Route.Auth(RevokePostingRight);
			r[D0B.D0A[0xB8C]] = Route.Auth(GiveUpPostingRight);
			r["gnrtOtpFrApp"] = Route.Auth(GenerateOwnershipOtp);
			r["AcquireOwnership"] = Route.Auth(AcquireOwnership);

			r[D0B.D0A[0xAFA]] = Route.Auth(GetProfileImageUrl);
			r["profilePictureUpdated"] = Route.Auth(ProfilePictureUpdated);
			r[NLS.Get("apiRemoveProfilePicture")] = Route.Auth(RemoveProfilePicture);
		}

		static Reply Limit(string message) => Reply.Code(278, new JsonObject { [KLimitMessage] = message });

		/// <summary>The board, or the reply to send instead: 273 when it does not exist, 272 when the caller is not its owner.</summary>
		static Board Owned(Req q, string id, out Reply fail)
		{
			var b = q.S.BoardById(id);
			fail = b == null ? Reply.Code(273) : b.OwnerId != q.User.Id ? Reply.Code(272) : null;
			return fail == null ? b : null;
		}

		static string ServerKind(string type)
		{
			switch ((type ?? "").Trim().ToLowerInvariant())
			{
				case "pu":
				case "public":
					return "pu";
				case "pr":
				case "private":
					return "pr";
				case "cr":
					return "cr";
				default:
					return null;
			}
		}

		static string CountText(Board b) => b.Followers.Count.ToString();

		/// <summary>Tells the owner ("J") and the other holders ("K") the new follower count.</summary>
		static void EmitCount(Store s, Board b)
		{
			s.Emit(b.OwnerId, "J", b.Id, CountText(b));
			s.Emit(b.Followers, "K", b.Id, CountText(b));
		}

		static void AddFollower(Store s, Board b, User u)
		{
			if (b.Followers.Add(u.Id))
			{
				s.Emit(u.Id, "F", b.Id, b.Access, b.Dn, b.StorageSuffix);
				EmitCount(s, b);
			}
		}

		static void RemoveFollower(Store s, Board b, string userId)
		{
			b.Writers.Remove(userId);
			if (b.Followers.Remove(userId))
			{
				EmitCount(s, b);
			}
		}

		#region Boards

		static Reply CreateBoard(Req q)
		{
			string id = q.Str("boardId")?.Trim();
			string kind = ServerKind(q.Str("type"));
			string dn = q.Str("dn")?.Trim();
			if (id == null || !Global.IsBoardIdValid(id) || kind == null || dn == null || !Global.IsDisplayNameValid(dn))
			{
				return Reply.Code(271);
			}
			id = id.ToLowerInvariant();
			if (q.S.Boards.ContainsKey(id))
			{
				return Reply.Code(274);
			}
			if (q.S.Boards.Values.Count(b => b.OwnerId == q.User.Id) >= Store.MaxBoardsPerUser)
			{
				return Limit("You can own at most " + Store.MaxBoardsPerUser + " boards.");
			}
			var board = new Board
			{
				Id = id,
				Dn = dn,
				Kind = kind,
				OwnerId = q.User.Id,
				Profile = q.Str("profile") ?? "",
				Created = DateTime.UtcNow,
				PictureSuffix = Store.Hex(6),
				StorageSuffix = Store.Hex(6),
			};
			board.ProfileVersion = q.S.NextProfileVersion(board);
			q.S.Boards[id] = board;
			return Reply.Ok(new JsonObject
			{
				["creationTime"] = Store.Iso(board.Created),
				["profileUpdatedAt"] = board.ProfileVersion,
				["subsCountText"] = CountText(board),
				["pictureNameSuffix"] = board.PictureSuffix,
				["storageNameSuffix"] = board.StorageSuffix,
			});
		}

		static Reply GetMyBoards(Req q)
		{
			var list = new JsonArray();
			foreach (var b in q.S.Boards.Values.OrderBy(b => b.Created))
			{
				string relation = q.S.Relation(b, q.User);
				if (relation != null)
				{
					list.Add(new JsonObject
					{
						[D0B.D0A[0x548]] = b.Id,
						[D0B.D0A[0x2FE]] = b.Dn,
						[D0B.D0A[0x351]] = relation,
					});
				}
			}
			return Reply.Ok(list);
		}

		static Reply GetMyBoardProfiles(Req q)
		{
			var asked = q.Arr(D0B.D0A[0xC82]);
			if (asked == null)
			{
				return Reply.Code(271);
			}
			var list = new JsonArray();
			foreach (var item in asked)
			{
				if (item.ValueKind != System.Text.Json.JsonValueKind.Object || !item.TryGetProperty(D0B.D0A[0xC6C], out var idEl) || idEl.ValueKind != System.Text.Json.JsonValueKind.String)
				{
					continue;
				}
				string id = idEl.GetString();
				string version = item.TryGetProperty(D0B.D0A[0xC76], out var vEl) && vEl.ValueKind == System.Text.Json.JsonValueKind.String ? vEl.GetString() : null;
				var b = q.S.BoardById(id);
				if (b == null || !q.S.CanRead(b, q.User))
				{
					list.Add(new JsonObject { [D0B.D0A[0xC9F]] = id, [D0B.D0A[0xCA5]] = true });
				}
				else if (version == b.ProfileVersion)
				{
					list.Add(new JsonObject { [D0B.D0A[0xC9F]] = id, [D0B.D0A[0x145]] = false });
				}
				else
				{
					list.Add(new JsonObject
					{
						[D0B.D0A[0xC9F]] = id,
						[D0B.D0A[0x145]] = true,
						[D0B.D0A[0x2B8]] = b.Profile,
						[D0B.D0A[0xC76]] = b.ProfileVersion,
						[D0B.D0A[0x39A]] = Store.Iso(b.Created),
						[D0B.D0A[0x47E]] = CountText(b),
						[D0B.D0A[0x351]] = b.Access,
						[D0B.D0A[0x68E]] = Global.BSPaid,
						[D0B.D0A[0x2DE]] = b.PictureSuffix,
						[D0B.D0A[0x30A]] = b.StorageSuffix,
						[D0B.D0A[0x69C]] = b.HasPicture ? b.PictureToken : D0B.D0A[0xE3B],
					});
				}
			}
			return Reply.Ok(list);
		}

		static Reply GetBoardDetails(Req q)
		{
			var b = q.S.BoardById(q.Str(KBoardId));
			if (b == null)
			{
				return Reply.Code(273);
			}
			if (!q.S.CanRead(b, q.User))
			{
				return Reply.Code(272);
			}
			return Reply.Ok(new JsonObject
			{
				[D0B.D0A[0x39A]] = Store.Iso(b.Created),
				[D0B.D0A[0x47E]] = CountText(b),
				[D0B.D0A[0x474]] = b.ProfileVersion,
				[D0B.D0A[0x69C]] = b.HasPicture ? b.PictureToken : Store.PictureRemoved,
				[D0B.D0A[0x351]] = b.Access,
				[D0B.D0A[0x68E]] = Global.BSPaid,
				[D0B.D0A[0x2DE]] = b.PictureSuffix,
				[D0B.D0A[0x30A]] = b.StorageSuffix,
				[D0B.D0A[0x2B8]] = b.Profile,
			});
		}

		/// <summary>Owner edits profile and name: holders get "B" (and "L" for a new name).</summary>
		static Reply UpdateBoardProfile(Req q)
		{
			string id = q.Str(KInBoardId);
			string profile = q.Str(NLS.Get("apiInputAivaProfile"));
			string dn = q.Str(KInBoardDn);
			var b = Owned(q, id, out var fail);
			if (b == null)
			{
				return fail;
			}
			if (!Store.RequestSigned(q.Str(NLS.Get("apiInputV3")), q.User.Id + "updateBoardProfile" + id + dn + profile))
			{
				return Reply.Code(271);
			}
			if (!string.IsNullOrEmpty(dn) && !Global.IsDisplayNameValid(dn))
			{
				return Reply.Code(271);
			}
			b.Profile = profile ?? "";
			b.ProfileVersion = q.S.NextProfileVersion(b);
			var readers = q.S.Readers(b);
			q.S.Emit(readers, "B", b.Id, b.ProfileVersion);
			if (!string.IsNullOrEmpty(dn) && dn != b.Dn)
			{
				b.Dn = dn;
				q.S.Emit(readers, "L", b.Id, b.Dn);
			}
			return Reply.Ok(new JsonObject { ["profileUpdatedAt"] = b.ProfileVersion });
		}

		/// <summary>The caller's own name on a board, shown on their posts; holders get "N".</summary>
		static Reply UpdateLocalDisplayName(Req q)
		{
			var b = q.S.BoardById(q.Str(KInBoardId));
			if (b == null)
			{
				return Reply.Code(273);
			}
			if (!q.S.IsReader(b, q.User))
			{
				return Reply.Code(272);
			}
			string dn = q.Str(KInBoardDn);
			if (string.IsNullOrEmpty(dn))
			{
				b.LocalNames.Remove(q.User.Id);
			}
			else
			{
				b.LocalNames[q.User.Id] = dn;
			}
			q.S.Emit(q.S.Readers(b), "N", b.Id, q.User.Id);
			return Reply.Ok();
		}

		/// <summary>Deletes the board with its posts, blobs, members, rights and OTPs; holders get "E".</summary>
		static Reply DeleteBoard(Req q)
		{
			string id = q.Str("boardId");
			var b = Owned(q, id, out var fail);
			if (b == null)
			{
				return fail;
			}
			if (!Store.RequestSigned(q.Str("requestId"), q.User.Id + "-" + id))
			{
				return Reply.Code(271);
			}
			q.S.Emit(q.S.Readers(b), "E", b.Id);
			q.S.DeleteBlobs(b.BlobPrefix);
			q.S.Boards.Remove(b.Id);
			return Reply.Ok();
		}

		static Reply GetMembershipType(Req q)
		{
			var b = q.S.BoardById(q.Str(KBoardId));
			string relation = b == null ? null : q.S.Relation(b, q.User);
			if (relation == null)
			{
				return Reply.Code(273);
			}
			return Reply.Ok(new JsonObject { [StringTable.Get(14)] = relation });
		}

		static Reply GetFollowCount(Req q)
		{
			var b = q.S.BoardById(q.Str(KBoardId));
			if (b == null)
			{
				return Reply.Code(273);
			}
			return Reply.Ok(new JsonObject { [D0B.D0A[0xC52]] = b.Followers.Count });
		}

		#endregion

		#region Following

		/// <summary>Follows a board and back-fills its recent posts as "A" keys.</summary>
		static Reply FollowBoard(Req q)
		{
			var b = q.S.BoardById(q.Str("boardId"));
			if (b == null)
			{
				return Reply.Code(273);
			}
			if (b.OwnerId == q.User.Id || b.Followers.Contains(q.User.Id))
			{
				return Reply.Code(274);
			}
			if (b.Kind != "pu" && !q.S.IsMember(b, q.User) && !b.Writers.ContainsKey(q.User.Id))
			{
				return Reply.Code(272);
			}
			if (q.S.Boards.Values.Count(x => x.Followers.Contains(q.User.Id)) >= Store.MaxFollowsPerUser)
			{
				return Limit("You can follow at most " + Store.MaxFollowsPerUser + " boards.");
			}
			AddFollower(q.S, b, q.User);
			var recent = b.Posts.AsEnumerable().Reverse().Take(20).ToList();
			foreach (var p in recent.AsEnumerable().Reverse())
			{
				q.S.EmitPost(q.User.Id, p.Id, b.Id);
			}
			var reply = new JsonObject
			{
				["profile"] = b.Profile,
				["sub"] = CountText(b),
				["profileUpdatedAt"] = b.ProfileVersion,
				["thumbPicUpdateToken"] = b.HasPicture ? b.PictureToken : "0",
				["access"] = b.Access,
				[D0B.D0A[0x68E]] = Global.BSPaid,
				["picNameSuffix"] = b.PictureSuffix,
				["storageNameSuffix"] = b.StorageSuffix,
				["ct"] = Store.Iso(b.Created),
			};
			if (recent.Count > 0)
			{
				// Recent post ids, newest first; the client starts a sync pass for them.
				var infos = new JsonArray();
				foreach (var p in recent)
				{
					infos.Add(p.Id);
				}
				reply["infos"] = infos;
			}
			return Reply.Ok(reply);
		}

		/// <summary>Stops following (a posting right goes with it).</summary>
		static Reply UnfollowBoard(Req q)
		{
			var b = q.S.BoardById(q.Str(KInBoardId));
			if (b == null || !b.Followers.Contains(q.User.Id))
			{
				return Reply.Code(273);
			}
			RemoveFollower(q.S, b, q.User.Id);
			return Reply.Ok();
		}

		#endregion

		#region Members of private boards

		static Board MembersBoard(Req q, string id, out Reply fail)
		{
			var b = Owned(q, id, out fail);
			if (b != null && b.Kind == "pu")
			{
				fail = Reply.Code(271);
				return null;
			}
			return b;
		}

		static Reply AddMember(Req q)
		{
			string id = q.Str("boardId");
			string email = q.Str("email")?.Trim().ToLowerInvariant();
			string name = q.Str("name");
			var b = MembersBoard(q, id, out var fail);
			if (b == null)
			{
				return fail;
			}
			if (!Store.RequestSigned(q.Str("k"), q.User.Id + "gqrcrvcrrbgrestb" + id + q.Str("email")))
			{
				return Reply.Code(271);
			}
			if (email == null || !Global.IsEmailValid(email) || (!string.IsNullOrEmpty(name) && !Global.IsUserNameValid(name)))
			{
				return Reply.Code(271);
			}
			if (b.Members.Any(m => m.Email == email))
			{
				return Reply.Code(274);
			}
			if (b.Members.Count >= Store.MaxMembersPerBoard)
			{
				return Limit("A board can have at most " + Store.MaxMembersPerBoard + " members.");
			}
			b.Members.Add(new Member { Email = email, Name = name ?? "" });
			return Reply.Ok();
		}

		static Reply AddMembers(Req q)
		{
			string id = q.Str("boardId");
			var emails = q.Arr("emails");
			var b = MembersBoard(q, id, out var fail);
			if (b == null)
			{
				return fail;
			}
			if (emails == null || emails.Count < 1 || emails.Count > 100)
			{
				return Reply.Code(271);
			}
			var given = emails.Select(e => e.ValueKind == System.Text.Json.JsonValueKind.String ? e.GetString() : "").ToList();
			if (!Store.RequestSigned(q.Str("k"), q.User.Id + "gqrcrvcrrbgrestb" + id + string.Concat(given)))
			{
				return Reply.Code(271);
			}
			var added = new JsonArray();
			var rejected = new JsonArray();
			foreach (var raw in given)
			{
				string email = raw.Trim().ToLowerInvariant();
				if (!Global.IsEmailValid(email) || b.Members.Any(m => m.Email == email) || b.Members.Count >= Store.MaxMembersPerBoard)
				{
					rejected.Add(raw);
					continue;
				}
				b.Members.Add(new Member { Email = email, Name = "" });
				added.Add(email);
			}
			return Reply.Ok(new JsonObject { ["added"] = added, ["rejected"] = rejected });
		}

		/// <summary>Removes a member and their follow; a registered member gets "E".</summary>
		static Reply DeleteMember(Req q)
		{
			string id = q.Str("boardId");
			string email = q.Str("email");
			var b = Owned(q, id, out var fail);
			if (b == null)
			{
				return fail;
			}
			if (!Store.RequestSigned(q.Str("requestId"), q.User.Id + "-deleteMember-" + id + email))
			{
				return Reply.Code(271);
			}
			var member = b.Members.FirstOrDefault(m => m.Email == email?.Trim().ToLowerInvariant());
			if (member == null)
			{
				return Reply.Code(273);
			}
			b.Members.Remove(member);
			var u = q.S.UserByEmail(member.Email);
			if (u != null && u.Id != b.OwnerId)
			{
				RemoveFollower(q.S, b, u.Id);
				q.S.Emit(u.Id, "E", b.Id);
			}
			return Reply.Ok();
		}

		static Reply EditMember(Req q)
		{
			var b = Owned(q, q.Str("boardId"), out var fail);
			if (b == null)
			{
				return fail;
			}
			string email = q.Str("email")?.Trim().ToLowerInvariant();
			string name = q.Str("newName");
			var member = b.Members.FirstOrDefault(m => m.Email == email);
			if (member == null)
			{
				return Reply.Code(273);
			}
			if (!string.IsNullOrEmpty(name) && !Global.IsUserNameValid(name))
			{
				return Reply.Code(271);
			}
			member.Name = name ?? "";
			return Reply.Ok();
		}

		/// <summary>The members in the client's cache shape: e(mail), n(ame), f(ollowing), with the limit.</summary>
		static Reply GetBoardMembers(Req q)
		{
			var b = Owned(q, q.Str(KBoardId), out var fail);
			if (b == null)
			{
				return fail;
			}
			var members = new JsonArray();
			foreach (var m in b.Members)
			{
				var u = q.S.UserByEmail(m.Email);
				members.Add(new JsonObject { ["e"] = m.Email, ["n"] = m.Name, ["f"] = u != null && b.Followers.Contains(u.Id) });
			}
			return Reply.Ok(new JsonObject { ["members"] = members, ["maxAllowedMemberCount"] = Store.MaxMembersPerBoard });
		}

		#endregion

		#region Posting rights and ownership

		static Reply GeneratePostRightOtp(Req q)
		{
			string id = q.Str("boardId");
			var b = Owned(q, id, out var fail);
			if (b == null)
			{
				return fail;
			}
			if (!Store.RequestSigned(q.Str("requestId"), q.User.Id + "-postRightOtpRequest-" + id))
			{
				return Reply.Code(271);
			}
			string otp = q.S.NewOtp(b.PostOtps);
			Store.Print("Posting-right OTP for board " + b.Id + ": " + otp);
			return Reply.Ok(new JsonObject { ["otp"] = otp });
		}

		/// <summary>Trades a posting-right OTP for the right to post under a name; the caller also follows.</summary>
		static Reply AcquirePostRight(Req q)
		{
			var b = q.S.BoardById(q.Str("boardId"));
			string userName = q.Str("userName");
			if (b == null)
			{
				return Reply.Code(273);
			}
			if (b.OwnerId == q.User.Id || b.Writers.ContainsKey(q.User.Id))
			{
				return Reply.Code(274);
			}
			if (string.IsNullOrEmpty(userName) || userName.Length > 40)
			{
				return Reply.Code(271);
			}
			if (b.Writers.Count >= Store.MaxWritersPerBoard)
			{
				return Limit("A board can have at most " + Store.MaxWritersPerBoard + " writers.");
			}
			string otp = q.Str("otp");
			if (otp == null || !Global.IsOtpValid(otp) || !q.S.TakeOtp(b.PostOtps, otp))
			{
				return Reply.Code(273);
			}
			b.Writers[q.User.Id] = userName;
			b.LocalNames[q.User.Id] = userName;
			AddFollower(q.S, b, q.User);
			return Reply.Ok();
		}

		static Reply GetPostRightUsers(Req q)
		{
			var b = Owned(q, q.Str(KBoardId), out var fail);
			if (b == null)
			{
				return fail;
			}
			var users = new JsonArray();
			foreach (var w in b.Writers)
			{
				users.Add(new JsonObject { ["userId"] = w.Key, ["userName"] = w.Value });
			}
			return Reply.Ok(new JsonObject { ["users"] = users });
		}

		/// <summary>Owner takes a writer's right away; the writer gets "U" (stays a follower).</summary>
		static Reply RevokePostingRight(Req q)
		{
			var b = Owned(q, q.Str(KInBoardId), out var fail);
			if (b == null)
			{
				return fail;
			}
			string userId = q.Str(KInUserId);
			if (userId == null || !b.Writers.Remove(userId))
			{
				return Reply.Code(273);
			}
			q.S.Emit(userId, "U", b.Id, "", userId);
			return Reply.Ok();
		}

		static Reply GiveUpPostingRight(Req q)
		{
			var b = q.S.BoardById(q.Str(KBoardId));
			if (b == null || !b.Writers.Remove(q.User.Id))
			{
				return Reply.Code(273);
			}
			return Reply.Ok();
		}

		static Reply GenerateOwnershipOtp(Req q)
		{
			string id = q.Str("boardId");
			var b = Owned(q, id, out var fail);
			if (b == null)
			{
				return fail;
			}
			if (!Store.RequestSigned(q.Str("requestId"), q.User.Id + "-ownerOtpRequest-" + id))
			{
				return Reply.Code(271);
			}
			string otp = q.S.NewOtp(b.OwnerOtps);
			Store.Print("Ownership OTP for board " + b.Id + ": " + otp);
			return Reply.Ok(new JsonObject { ["otp"] = otp });
		}

		/// <summary>Trades an ownership OTP for the board: the new owner gets "M", the old one follows on and gets "U".</summary>
		static Reply AcquireOwnership(Req q)
		{
			var b = q.S.BoardById(q.Str("boardId"));
			string userName = q.Str("userName");
			if (b == null)
			{
				return Reply.Code(273);
			}
			if (b.OwnerId == q.User.Id)
			{
				return Reply.Code(274);
			}
			if (userName != null && userName.Length > 40)
			{
				return Reply.Code(271);
			}
			string otp = q.Str("otp");
			if (otp == null || !Global.IsOtpValid(otp) || !q.S.TakeOtp(b.OwnerOtps, otp))
			{
				return Reply.Code(273);
			}
			string oldOwner = b.OwnerId;
			b.Writers.Remove(q.User.Id);
			b.Followers.Remove(q.User.Id);
			b.OwnerId = q.User.Id;
			b.Followers.Add(oldOwner);
			b.PostOtps.Clear();
			b.OwnerOtps.Clear();
			if (!string.IsNullOrEmpty(userName))
			{
				b.LocalNames[q.User.Id] = userName;
			}
			q.S.Emit(q.User.Id, "M", b.Id, b.Access, b.Dn, b.StorageSuffix);
			q.S.Emit(oldOwner, "U", b.Id, userName ?? "", oldOwner);
			EmitCount(q.S, b);
			return Reply.Ok();
		}

		#endregion

		#region Board pictures

		static string StagedThumb(Board b) => b.BlobPrefix + "BoardPicture/Staging/Thumbnail/" + b.PictureSuffix;
		static string StagedOriginal(Board b) => b.BlobPrefix + "BoardPicture/Staging/Original/" + b.PictureSuffix;
		static string Thumb(Board b) => b.BlobPrefix + "BoardPicture/Thumbnail/" + b.PictureSuffix;
		static string Original(Board b) => b.BlobPrefix + "BoardPicture/Original/" + b.PictureSuffix;

		/// <summary>Upload URLs for the picture; the blobs go live on profilePictureUpdated.</summary>
		static Reply GetProfileImageUrl(Req q)
		{
			var b = Owned(q, q.Str(KBoardId), out var fail);
			if (b == null)
			{
				return fail;
			}
			return Reply.Ok(new JsonObject
			{
				["thumb"] = q.S.StorageRoot + StagedThumb(b) + "?" + q.S.Sas(StagedThumb(b)),
				["original"] = q.S.StorageRoot + StagedOriginal(b) + "?" + q.S.Sas(StagedOriginal(b)),
			});
		}

		/// <summary>Moves the uploaded picture to where clients read it, with a new token; holders get "V".</summary>
		static Reply ProfilePictureUpdated(Req q)
		{
			var b = Owned(q, q.Str("boardId"), out var fail);
			if (b == null)
			{
				return fail;
			}
			if (!q.S.Blobs.TryGetValue(StagedThumb(b), out var thumb))
			{
				return Reply.Code(271);
			}
			q.S.Blobs[Thumb(b)] = thumb;
			q.S.Blobs.Remove(StagedThumb(b));
			if (q.S.Blobs.TryGetValue(StagedOriginal(b), out var original))
			{
				q.S.Blobs[Original(b)] = original;
				q.S.Blobs.Remove(StagedOriginal(b));
			}
			b.PictureToken = Store.Hex(8);
			q.S.Emit(q.S.Readers(b), "V", b.Id, b.PictureToken);
			return Reply.Ok(new JsonObject { ["token"] = b.PictureToken });
		}

		static Reply RemoveProfilePicture(Req q)
		{
			var b = Owned(q, q.Str(KInBoardId), out var fail);
			if (b == null)
			{
				return fail;
			}
			q.S.Blobs.Remove(Thumb(b));
			q.S.Blobs.Remove(Original(b));
			b.PictureToken = Store.PictureRemoved;
			q.S.Emit(q.S.Readers(b), "V", b.Id, b.PictureToken);
			return Reply.Ok(new JsonObject { ["token"] = b.PictureToken });
		}

		#endregion
	}
}
