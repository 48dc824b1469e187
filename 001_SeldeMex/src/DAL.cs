using System;
using System.Collections.Generic;
using System.IO;
using SQLite;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Media;

namespace SeldeMex
{
    /// <summary>
    /// Per-user data access over one SQLite connection; every call locks the shared dbLock so
    /// callers passing the same lock object never use the database at the same time.
    /// </summary>
    public class DAL
    {
        private SQLiteConnection db;
        private Object dbLock;

        public DAL (string loggedInUser, Object dbLock)
		{
            this.dbLock = dbLock;
            // The email domain is stripped so the file name matches the one InitLocalDB builds
            // from the bare user id; if the two differ, this opens a new empty file with no
            // tables.
            db = new SQLiteConnection(GetDbFilePath(loggedInUser.Replace(Global.EmailDomainWithDotNet, "")), false);
		}

        /// <summary>
        /// An empty or null id maps to a shared default file, so all users without an id end up in
        /// the same database.
        /// </summary>
        public static string GetDbFilePath(string uId)
        {
            string dbSuffix = string.Empty;
            if (string.IsNullOrEmpty(uId))
            {
                dbSuffix = "gbv1default.db3";
            }
            else {
                // The id is put in front of a fixed suffix, so the file name changes whenever the
                // id text changes.
                dbSuffix = dbSuffix + uId + "gbv1.db3";
            }

            return System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), dbSuffix);
        }
    
        #region InBuilt File Initialisation Support

        /// <summary>
        /// Creates the full schema when the file is missing, otherwise applies upgrade steps chosen
        /// by the stored init status. It always returns true, even when a step fails.
        /// </summary>
        public static bool InitLocalDB (string uid, Object dbLock)
        {
            lock (dbLock)
            {
                string databasePath = GetDbFilePath(uid);
                // The file's existence is the only test for a fresh install; a file left over
                // without its tables takes the upgrade path instead.
                if (!File.Exists(databasePath))
                {
                    // Closed when this block ends, also on an exception.
                    using var db = new SQLiteConnection(databasePath, false);

                    db.CreateTable<Board>();
                    db.CreateIndex("Board", "Key", true);
                    db.CreateIndex("Board", "Name", false);
                    db.CreateIndex("Board", "Category", false);
                    db.Execute("CREATE VIEW BoardPost AS SELECT key AS boardId, StorageNameSuffix AS storageNameSuf FROM Board");

                    db.CreateTable<Post>();
                    db.CreateIndex("Post", "Key", true);
                    string[] cols = new string[2];
                    cols[0] = "PostKey";
                    cols[1] = "StickyStatus";
                    db.CreateIndex("Post", cols, false);

                    db.CreateTable<SyncState>();
                    db.CreateIndex("SyncState", "Key", true);

                    db.CreateTable<BoardUpdateDetail>();
                    db.CreateIndex("BoardUpdateDetail", "Key", true);

                    db.CreateTable<PostFileDownload>();
                    db.CreateIndex("PostFileDownload", "Key", true);

                    db.CreateTable<ProfilePicUpdate>();
                    db.CreateIndex("ProfilePicUpdate", "Key", true);

                    db.CreateTable<SyncUpdate>();
                    db.CreateIndex("SyncUpdate", "Key", true);

                    db.CreateTable<SyncLatestPosts>();
                    db.CreateIndex("SyncLatestPosts", "Key", true);

                    db.CreateTable<PostQueue>();
                    db.CreateIndex("PostQueue", "Key", true);

                    db.CreateTable<DownloadQueue>();
                    db.CreateIndex("DownloadQueue", "Key", true);

                    db.CreateTable<BoardProfileUpdateQueue>();
                    db.CreateIndex("BoardProfileUpdateQueue", "Key", true);

                    db.CreateTable<BoardLocalDnUpdateQueue>();
                    db.CreateIndex("BoardLocalDnUpdateQueue", "Key", true);

                    db.CreateTable<ProfilePictureUpdateQueue>();
                    db.CreateIndex("ProfilePictureUpdateQueue", "Key", true);

                    db.CreateTable<CriticalOp>();
                    db.CreateIndex("CriticalOp", "Key", true);

                    db.CreateTable<FollowBoardQueue>();
                    db.CreateIndex("FollowBoardQueue", "Key", true);

                    db.CreateTable<PostRateUpdateQueue>();
                    db.CreateIndex("PostRateUpdateQueue", "Key", true);

                    // BoardMembers gets no unique Key index, so duplicate keys can be stored in
                    // that table.
                    db.CreateTable<BoardMembers>();

					db.CreateTable<SynchronizedUpdates>();
	                db.CreateIndex("SynchronizedUpdates", "Key", true);

                    db.CreateTable<PostRatingStat>();
                    db.CreateIndex("PostRatingStat", "Key", true);
                    db.CreateIndex("PostRatingStat", "PostKey", false);

                    db.CreateTable<PostFields>();
                    db.CreateIndex("PostFields", "Key", true);
                    db.CreateIndex("PostFields", "PostKey", false);

                    db.CreateTable<NewPostSummary>();

                    // LastSyncAt is set 360 seconds in the past, which is more than the 300-second
                    // interval, so the first sync check finds it already due.
                    SyncState ss = new SyncState()
                    {
                        Key = Global.SyncUpdates,
                        SyncIntervalInSec = 300,
                        LastSyncAt = DateTime.UtcNow.AddSeconds(-360)
                    };

                    try
                    {
                        // A new object has ID 0, so this always inserts here.
                        if (ss.ID != 0)
                            db.Update(ss);
                        else
                            db.Insert(ss);
                    }
                    catch (Exception)
                    {
                        // Error in updating the database
                    }

                    // The completion mark is written even when the SyncState insert above failed,
                    // because that exception is swallowed.
                    Global.SetStringPreference(Global.ProfileKeys, Global.DBInitStatusPrefix + uid, Global.DBInitStatusCompleteKey);
                }
                else
                {
                    // Check if any updates required to the database. This is the case, when the app is already installed and then
                    // a new table has been added. As a result of this, the database needs to be updated.
                    string initStatus = Global.GetStringPreference(Global.ProfileKeys, Global.DBInitStatusPrefix + uid, "");
                    SQLiteConnection db = null;
                    bool legacyInitRequired = false;
                    try
                    {
                        // DB init Status should not be empty. So in case it is empty, try to apply missing tables.
                        if (initStatus == "")
                        {
                            db = new SQLiteConnection(databasePath, false);

                            db.CreateTable<SyncUpdate>();
                            db.CreateIndex("SyncUpdate", "Key", true);

                            db.CreateTable<SyncState>();
                            db.CreateIndex("SyncState", "Key", true);

                            db.CreateTable<SynchronizedUpdates>();
                            db.CreateIndex("SynchronizedUpdates", "Key", true);

                            db.CreateTable<PostRatingStat>();
                            db.CreateIndex("PostRatingStat", "Key", true);
                            db.CreateIndex("PostRatingStat", "PostKey", false);

                            legacyInitRequired = true;
                        }

                        // Each stage sets legacyInitRequired, so starting at any stage runs every
                        // stage after it in order. CreateTable and CreateIndex do nothing when the
                        // item already exists, so running a stage again does no harm.
                        if (legacyInitRequired || initStatus == Global.InitStage_One)
                        {
                            if (db == null)
                            {
                                db = new SQLiteConnection(databasePath, false);
                            }

                            // Critical
                            db.CreateTable<PostFields>();
                            db.CreateIndex("PostFields", "Key", true);
                            db.CreateIndex("PostFields", "PostKey", false);

                            legacyInitRequired = true;
                        }

                        // The status is marked complete here and again in the last stage; if the last
                        // stage throws, the status is already complete and the last stage is not tried
                        // again.
                        if (legacyInitRequired || initStatus == Global.InitStage_Two)
                        {
                            if (db == null)
                            {
                                db = new SQLiteConnection(databasePath, false);
                            }

                            db.CreateTable<Post>();

                            Global.SetStringPreference(Global.ProfileKeys, Global.DBInitStatusPrefix + uid, Global.DBInitStatusCompleteKey);
                            legacyInitRequired = true;
                        }

                        if (legacyInitRequired || initStatus == Global.InitStage_Three)
                        {
                            if (db == null)
                            {
                                db = new SQLiteConnection(databasePath, false);
                            }

                            db.CreateTable<Post>();

                            Global.SetStringPreference(Global.ProfileKeys, Global.DBInitStatusPrefix + uid, Global.DBInitStatusCompleteKey);
                        }
                    }
                    finally
                    {
                        // The upgrade connection is closed on every path.
                        db?.Close();
                    }
                }
            }

            return true;
        }

        #endregion

        #region Get/Save/Delete Support

        public T GetItem<T>(int id) where T : LocalDBEntity, new()
		{
            lock (dbLock)
            {
                // The id is an int, so joining it into the SQL text cannot inject anything. The
                // table name comes from the type name and must match the mapped table.
                string q = "SELECT * FROM " + typeof(T).Name + " Where ID = " + id + " LIMIT 1";
                return QueryRecord<T>(q);
            }
        }

        public T GetItem<T>(string key) where T : LocalDBEntity, new()
        {
            lock (dbLock)
            {
                // LIMIT 1 picks an arbitrary row when a table holds duplicate keys.
                string q = "SELECT * FROM " + typeof(T).Name + " Where Key = ? LIMIT 1";
                return QueryRecord<T>(q, key);
            }
        }

        public IEnumerable<T> GetItems<T>(string key) where T : LocalDBEntity, new()
        {
            lock (dbLock)
            {
                string q = "SELECT * FROM " + typeof(T).Name + " Where Key = ?";
                return QueryRecords<T>(q, key);
            }
        }

        /// <summary>
        /// Returns the item's ID on update. On insert it returns db.Insert's result, which is the
        /// number of rows inserted, not the new ID. Any exception is swallowed and returns 0.
        /// </summary>
        public int SaveItem<T>(T item) where T : LocalDBEntity
        {
            lock (dbLock)
            {
				try
				{
                	if (item.ID != 0)
					{
                    	db.Update(item);
						return item.ID;
					}
		            else 
					{
						return db.Insert(item);
					}
                }
				catch (Exception)
				{
					// Error in a database update. Operation must never fail.
					return 0;
				}
            }
        }

        public int DeleteItem<T>(int id) where T : LocalDBEntity, new()
        {
            lock (dbLock)
            {
                // Only the primary key matters for the delete, so a stub holding just the ID is
                // enough.
                var item = new T
                {
                    ID = id
                };

                return db.Delete(item);
            }
        }

        public int DeleteItem<T>(T item) where T : LocalDBEntity
        {
            lock (dbLock)
            {
                return db.Delete(item);
            }
        }

        public List<T> QueryRecords<T>(string sQuery, params object[] args) where T : LocalDBEntity, new()
        {
            lock (dbLock)
            {
                return db.Query<T>(sQuery, args);
            }
        }

        /// <summary>
        /// Never returns null; a missing row comes back as a new T with ID 0, so callers test ID
        /// instead of null.
        /// </summary>
        public T QueryRecord<T>(string sQuery, params object[] args) where T : LocalDBEntity, new()
        {
            lock (dbLock)
            {
                var rows = db.Query<T>(sQuery, args);
                if (rows.Count > 0)
                    return rows[0];
                else
                    return new T();
            }
        }

        public List<string> QueryKeyList(string sQuery, params object[] args)
        {
            lock (dbLock)
            {
                List<string> keys = new List<string>();
                // Rows are mapped to the base entity, so the query must return a column named Key.
                var rows = db.Query<LocalDBEntity>(sQuery, args);
                foreach (var row in rows)
                {
                    keys.Add(row.Key);
                }
                return keys;
            }
        }

        public int Execute (string sQuery, params object[] args)
        {
            lock (dbLock)
            {
                return db.Execute(sQuery, args);
            }
        }

        public T ExecuteScalerValue<T> (string sQuery, params object[] args)
        {
            lock (dbLock)
            {
                return (T) db.ExecuteScalar<T> (sQuery, args);
            }
        }

        #endregion
    }
}
