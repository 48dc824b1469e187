// Replacement of the backend server (not the real backend): posts, file uploads, ratings and the updates feed.
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using GbObfuscated.IOC;
using SeldeMex;

namespace BackendReplacement
{
	static class RoutesPosts
	{
		static readonly string KBoardId = D0B.D0A[0x3DF];

		public static void Map(Dictionary<string, Route> r)
		{
			r["initImageMessage"] = Route.Auth(InitImageMessage);
			r["postMessage"] = Route.Auth(PostMessage);
			r[D0B.D0A[0xC3A]] = Route.Auth(GetLatestPostIds);
			r["rateThePost"] = Route.Auth(RateThePost);
			r[D0B.D0A[0xCC6]] = Route.Auth(GetPostRatings);
			r[D0B.D0A[0xB22]] = Route.Auth(GetUpdatesUrl);
			r["getBaseIndex"] = Route.Auth(GetBaseIndex);
		}

		static Board Postable(Req q, string id, out Reply fail)
		{
			var b = q.S.BoardById(id);
			fail = b == null ? Reply.Code(273) : !q.S.CanPost(b, q.User) ? Reply.Code(272) : null;
			return fail == null ? b : null;
		}

		static string FilePrefix(Board b) => b.BlobPrefix + "BoardPostFile/";

		#region Posts

		/// <summary>An upload slot for a post's file: the blob URL and a write signature for it.</summary>
		static Reply InitImageMessage(Req q)
		{
			var b = Postable(q, q.Str("boardId"), out var fail);
			if (b == null)
			{
				return fail;
			}
			string fileId = q.Str("fileId");
			if (fileId == null || !Regex.IsMatch(fileId, "^[A-Za-z0-9_-]{1,40}$"))
			{
				return Reply.Code(271);
			}
			string path = FilePrefix(b) + fileId + "-" + Store.Hex(3);
			return Reply.Ok(new JsonObject
			{
				["blockBlobUrl"] = q.S.StorageRoot + path,
				["sharedAccessSignature"] = q.S.Sas(path),
			});
		}

		/// <summary>Stores a text or file post, writes its post item to storage and gives every holder of the board an "A" key.</summary>
		static Reply PostMessage(Req q)
		{
			string boardId = q.Str("boardId");
			var b = Postable(q, boardId, out var fail);
			if (b == null)
			{
				return fail;
			}
			string text = q.Str("msgText");
			string msgUrl = q.Str("msgUrl");
			string docUrl = q.Str("docUrl");
			string ce = q.Str("ce");
			string signed = new[] { text, msgUrl, docUrl }.LastOrDefault(x => !string.IsNullOrEmpty(x));
			if (signed != null && !Store.RequestSigned(q.Str("rp3"), q.User.Id + "|" + boardId + signed))
			{
				return Reply.Code(271);
			}

			var item = new JsonObject();
			string fileUrl = !string.IsNullOrEmpty(docUrl) ? docUrl : msgUrl;
			if (!string.IsNullOrEmpty(fileUrl))
			{
				// The file must be one uploaded to this board's slot, named by a plain file name.
				string path = fileUrl.StartsWith(q.S.StorageRoot, StringComparison.Ordinal) ? fileUrl.Substring(q.S.StorageRoot.Length).Split('?')[0] : null;
				if (path == null || !path.StartsWith(FilePrefix(b), StringComparison.Ordinal) || !q.S.Blobs.TryGetValue(path, out var blob))
				{
					return Reply.Code(271);
				}
				if (string.IsNullOrEmpty(ce) || ce.Contains('/') || ce.Contains('\\') || ce.Contains("..") || ce.Length > 200)
				{
					return Reply.Code(271);
				}
				string checksum = Convert.ToHexString(SHA256.HashData(blob.Data));
				string given = q.Str("file_chksm");
				if (!string.IsNullOrEmpty(given) && !string.Equals(given, checksum, StringComparison.OrdinalIgnoreCase))
				{
					return Reply.Code(271);
				}
				item["type"] = !string.IsNullOrEmpty(docUrl) ? "file2" : "file";
				item["cEnc"] = ce;
				item["cnt"] = q.S.StorageRoot + path;
				item["sizeText"] = q.Str("fSize") ?? "";
				item["chksum"] = checksum;
			}
			else
			{
				item["type"] = "text";
				if (ce == "base64" && !string.IsNullOrEmpty(text))
				{
					try
					{
						Convert.FromBase64String(text);
					}
					catch (FormatException)
					{
						return Reply.Code(271);
					}
					item["cEnc"] = "b64/utf8";
				}
				item["cnt"] = text ?? "";
			}

			var post = new Post { Id = q.S.NewPostId(), PosterId = q.User.Id, Time = DateTime.UtcNow };
			item["id"] = post.Id;
			item["version"] = "1";
			item["time"] = Store.Iso(post.Time);
			item["postedBy"] = q.User.Id;
			b.LocalNames.TryGetValue(q.User.Id, out var name);
			item["postedByUserName"] = !string.IsNullOrEmpty(name) ? name : !string.IsNullOrEmpty(q.Str("dn")) ? q.Str("dn") : q.User.Id;
			b.Posts.Add(post);
			q.S.Blobs[b.BlobPrefix + "BoardPostItem/" + b.StorageSuffix + "/" + post.Id] = new Blob { Data = Encoding.UTF8.GetBytes(item.ToJsonString()), ContentType = "application/json" };
			foreach (var reader in q.S.Readers(b))
			{
				q.S.EmitPost(reader, post.Id, b.Id);
			}
			return Reply.Ok(new JsonObject { ["id"] = post.Id, ["by"] = q.User.Id, ["msgtime"] = Store.Iso(post.Time) });
		}

		static Reply GetLatestPostIds(Req q)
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
			var ids = new JsonArray();
			foreach (var p in b.Posts.AsEnumerable().Reverse().Take(20))
			{
				ids.Add(p.Id);
			}
			return Reply.Ok(new JsonObject { ["ids"] = ids });
		}

		#endregion

		#region Ratings

		static int Aggregate(Post p) => p.Ratings.Count == 0 ? 0 : (int)Math.Round(p.Ratings.Values.Average(), MidpointRounding.AwayFromZero);

		static int Count(Post p, int rate) => p.Ratings.Values.Count(v => v == rate);

		/// <summary>One rating per holder and post; holders get "Y", and "X" when the third rating closes it.</summary>
		static Reply RateThePost(Req q)
		{
			var b = q.S.BoardById(q.Str("boardId"));
			string postId = q.Str("postId");
			var post = b?.Posts.FirstOrDefault(p => p.Id == postId);
			if (post == null)
			{
				return Reply.Code(273);
			}
			if (!q.S.IsReader(b, q.User))
			{
				return Reply.Code(272);
			}
			double? rate = q.Num("rate");
			if (rate == null || rate.Value != Math.Floor(rate.Value) || rate.Value < 1 || rate.Value > 5 || post.PosterId == q.User.Id)
			{
				return Reply.Code(271);
			}
			if (post.RatingClosed || post.Ratings.ContainsKey(q.User.Id))
			{
				return Reply.Code(274, new JsonObject { ["rate"] = Aggregate(post) });
			}
			post.Ratings[q.User.Id] = (int)rate.Value;
			var readers = q.S.Readers(b);
			q.S.Emit(readers, "Y", b.Id, post.Id, Aggregate(post).ToString(), post.Ratings.Count.ToString());
			if (post.Ratings.Count >= Store.RatingsToClose)
			{
				post.RatingClosed = true;
				q.S.Emit(readers, "X", b.Id, post.Id, Count(post, 1).ToString(), Count(post, 2).ToString(), Count(post, 3).ToString(), Count(post, 4).ToString(), Count(post, 5).ToString());
			}
			return Reply.Ok(new JsonObject { ["rateSubmitCount"] = post.Ratings.Count });
		}

		static Reply GetPostRatings(Req q)
		{
			var b = q.S.BoardById(q.Str(KBoardId));
			string postId = q.Str(D0B.D0A[0x3C3]);
			var post = b?.Posts.FirstOrDefault(p => p.Id == postId);
			if (post == null)
			{
				return Reply.Code(273);
			}
			if (!q.S.CanRead(b, q.User))
			{
				return Reply.Code(272);
			}
			return Reply.Ok(new JsonObject
			{
				[D0B.D0A[0xCD4]] = Count(post, 1).ToString(),
				[D0B.D0A[0xCE2]] = Count(post, 2).ToString(),
				[D0B.D0A[0xCEE]] = Count(post, 3).ToString(),
				[D0B.D0A[0xCFA]] = Count(post, 4).ToString(),
				[D0B.D0A[0xD06]] = Count(post, 5).ToString(),
			});
		}

		#endregion

		#region Updates feed

		/// <summary>The caller's listing URL (signed for that user, long-lived, already holding "?").</summary>
		static Reply GetUpdatesUrl(Req q)
		{
			string url = q.S.StorageRoot + Store.FeedPath + "?restype=container&sig=" + q.User.FeedKey;
			return Reply.Ok(new JsonObject { ["url"] = url, [D0B.D0A[0xB62]] = url });
		}

		/// <summary>Where a new installation's history starts: a week back.</summary>
		static Reply GetBaseIndex(Req q)
		{
			return Reply.Ok(new JsonObject { ["token"] = DateTime.UtcNow.AddDays(-7).ToString("yyyyMMddHHmm") });
		}

		/// <summary>
		/// The feed listing for GET storage/updates: the user's keys written at or after the prefix's time,
		/// in the order they were written. The query is split on '&amp;' only and the prefix is taken as sent.
		/// Returns null when the signature does not match the prefix's user.
		/// </summary>
		public static string Listing(Store s, string rawQuery)
		{
			var query = new Dictionary<string, string>();
			foreach (var part in (rawQuery ?? "").TrimStart('?').Split('&'))
			{
				int eq = part.IndexOf('=');
				if (eq > 0)
				{
					query[part.Substring(0, eq)] = part.Substring(eq + 1);
				}
			}
			query.TryGetValue("sig", out var sig);
			query.TryGetValue("prefix", out var prefix);
			prefix = prefix ?? "";
			int semi = prefix.IndexOf(';');
			string userId = semi < 0 ? prefix : prefix.Substring(0, semi);
			string since = semi < 0 ? "" : prefix.Substring(semi + 1);
			var u = s.UserById(userId);
			if (u == null || string.IsNullOrEmpty(sig) || sig != u.FeedKey)
			{
				return null;
			}
			int max = query.TryGetValue("maxresults", out var m) && int.TryParse(m, out var n) && n > 0 ? Math.Min(n, 5000) : 5000;
			var keys = u.Feed.Where(e => string.CompareOrdinal(e.Stamp, since) >= 0).Take(max).ToList();
			if (keys.Count == 0)
			{
				return "NoUpdates";
			}
			var list = new JsonArray();
			foreach (var e in keys)
			{
				list.Add(new JsonObject { ["Key"] = e.Key });
			}
			return new JsonObject { ["UpdateToken"] = list }.ToJsonString(new System.Text.Json.JsonSerializerOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping });
		}

		#endregion
	}
}
