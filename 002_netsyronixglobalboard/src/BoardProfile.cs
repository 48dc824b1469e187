using System;
using System.IO;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Support.V4.Content;
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;
using SeldeMex;

namespace net.syronix.globalboard
{
    /// <summary>
    /// A board's profile: its picture, follower count and BoardProfileDoc in three sections. The
    /// owner edits every field and the picture, and reaches the members of a private board; others
    /// edit only the name they see the board under.
    /// </summary>
    [Activity(Label = "Board profile", Theme = "@style/Theme.AppTheme", ParentActivity = typeof(HomeTab), ScreenOrientation = ScreenOrientation.Portrait)]
    public class BoardProfile : AppCompatActivity
    {
        /// <summary>
        /// The picture token by which SyncService removes the picture instead of uploading it.
        /// </summary>
        const string PictureRemovedToken = "$x<E81QL0Ku+/mW(z0=Y{Hba9.skP(q/UWgBFo021mR-lH}goJg80>e9#]7h%F%O/";

        string boardId;
        Board board;
        ProfileDetailFragment fragBoard, fragOrganizer, fragContact;
        ImageView imgProfile;
        TextView tvFollowCount;
        AppServiceBroadcastReceiver bcReceiver;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.board_profile);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            boardId = Intent.GetStringExtra("boardId");
            imgProfile = FindViewById<ImageView>(Resource.Id.imgProfile);
            tvFollowCount = FindViewById<TextView>(Resource.Id.tvFollowCount);
            fragBoard = (ProfileDetailFragment)SupportFragmentManager.FindFragmentById(Resource.Id.fragProfileBoard);
            fragOrganizer = (ProfileDetailFragment)SupportFragmentManager.FindFragmentById(Resource.Id.fragProfileOrganizer);
            fragContact = (ProfileDetailFragment)SupportFragmentManager.FindFragmentById(Resource.Id.fragProfileContact);

            // The board's details are fetched again; the screen follows when the sync ends.
            Intent intent = new Intent(this, MainApp.INST.TypeSyncService);
            intent.PutExtra(StarterService.ServiceCmdKey, "sync");
            intent.PutExtra("boardId", boardId);
            MainApp.INST.InitService(intent);
        }

        protected override void OnStart()
        {
            base.OnStart();
            // A sync pass or a downloaded picture may have changed the board.
            bcReceiver = new AppServiceBroadcastReceiver(OnBroadcastReceived, this);
            IntentFilter filter = new IntentFilter(MainApp.INST.BROADCAST_SYNCRONIZATION_SERVICE_STOPPED);
            filter.AddAction(MainApp.INST.BROADCAST_REFRESH_PROFILEPIC);
            LocalBroadcastManager.GetInstance(this).RegisterReceiver(bcReceiver, filter);
        }

        protected override void OnResume()
        {
            base.OnResume();
            Global.LogoutIfSessionIsExpired(this);
            // The screen reloads from the store on every resume. The follower count then comes
            // from the server.
            LoadBoard();
            UpdateFollowCount();
        }

        protected override void OnStop()
        {
            base.OnStop();
            bcReceiver.Unregister();
            bcReceiver = null;
        }

        bool OnBroadcastReceived(string action, int code, Intent intent)
        {
            LoadBoard();
            return true;
        }

        bool IsOwner
        {
            get { return board.Type == 1; }
        }

        string ThumbnailPath
        {
            get { return System.IO.Path.Combine(MainApp.INST.SPBoardProfileTnImagesPath, boardId); }
        }

        string OriginalPicturePath
        {
            get { return System.IO.Path.Combine(MainApp.INST.SPBoardProfileImagesPath, boardId + "_original"); }
        }

        /// <summary>
        /// Shows the board as this device stores it.
        /// </summary>
        void LoadBoard()
        {
            board = new DAL(MainApp.INST.LoggedInUserId, MainApp.INST.DbLock).GetItem<Board>(boardId);
            BoardProfileDoc doc = new BoardProfileDoc();
            // The profile JSON gives every field except the name. The name is the board's Dn,
            // which a non-owner may have changed.
            doc.LoadFromJsonString(board.Profile);
            doc.dn = board.Dn;
            ShowSection(fragBoard, "Board", doc, "dn", "Name", "d", "Description", "mb", "Market budget");
            ShowSection(fragOrganizer, "Organizer", doc, "on", "Name", "t", "Phone", "e", "Email");
            ShowSection(fragContact, "Contact", doc, "adr", "Address", "w", "Website", "cns", "Connect");
            // The stored count shows first. UpdateFollowCount replaces it when the server answers.
            tvFollowCount.Text = "Followers: " + board.SubscriberCountText;
            // A missing or undecodable thumbnail falls back to the logo.
            Bitmap bitmap = File.Exists(ThumbnailPath) ? BitmapFactory.DecodeFile(ThumbnailPath) : null;
            if (bitmap != null)
                imgProfile.SetImageBitmap(bitmap);
            else
                imgProfile.SetImageResource(Resource.Mipmap.board__btn_logo);
        }

        /// <summary>
        /// Fills a section with fields given as code, title pairs; the codes are the names of
        /// BoardProfileDoc's fields.
        /// </summary>
        void ShowSection(ProfileDetailFragment section, string title, BoardProfileDoc doc, params string[] fields)
        {
            section.SectionTitle = title;
            section.RemoveAllFields();
            // Fields alternate between code and title, so their count must be even. An odd count
            // throws at i + 1.
            for (int i = 0; i < fields.Length; i += 2)
            {
                ProfileDetailField field = new ProfileDetailField();
                field.Name = fields[i];
                field.DisplayTitle = fields[i + 1];
                field.EditCaption = title + " " + fields[i + 1].ToLower();
                // A code that names no public field of BoardProfileDoc makes GetField return null,
                // and this line throws.
                field.Value = (string)typeof(BoardProfileDoc).GetField(field.Name).GetValue(doc);
                // A non-owner can edit only the name.
                field.IsEditable = IsOwner || field.Name == "dn";
                section.Fields.Add(field);
            }
            section.RefreshDetails();
        }

        async void UpdateFollowCount()
        {
            ApiGetFollowCount api = new ApiGetFollowCount(MainApp.INST);
            api.boardId = boardId;
            await api.ExecuteAsync();
            // The screen may have closed during the await. A code other than 200 leaves the stored
            // count in place.
            if (api.ResultCode == 200 && !IsFinishing)
                tvFollowCount.Text = "Followers: " + api.FollowCount;
        }

        /// <summary>
        /// Saves an edited field and has SyncService send it: the owner's whole profile, or the
        /// name another user gives the board.
        /// </summary>
        public bool OnFragmentFieldUpdated(string fieldCode, string value)
        {
            DAL dal = new DAL(MainApp.INST.LoggedInUserId, MainApp.INST.DbLock);
            board = dal.GetItem<Board>(boardId);
            // ID 0 means the board is not stored, so the edit is refused.
            if (board.ID == 0)
                return false;
            Intent intent = new Intent(this, MainApp.INST.TypeSyncService);
            intent.PutExtra("boardId", boardId);
            if (fieldCode == "dn")
                board.Dn = value;
            if (IsOwner)
            {
                BoardProfileDoc doc = new BoardProfileDoc();
                doc.LoadFromJsonString(board.Profile);
                doc.dn = board.Dn;
                // The field is set by name through reflection, so fieldCode must be a public
                // string field of BoardProfileDoc.
                typeof(BoardProfileDoc).GetField(fieldCode).SetValue(doc, value);
                board.Profile = doc.GetJsonString();
                board.IsProfileUpdated = true;
                // A new stamp tells SyncService the profile changed while it was being sent.
                board.ProfileUpdatedAt = DateTime.UtcNow.Ticks.ToString();
                // Every owner edit, text fields included, goes under this command. The intent
                // carries only the board id.
                intent.PutExtra(StarterService.ServiceCmdKey, "postBoardProfilePicture");
            }
            else
            {
                intent.PutExtra(StarterService.ServiceCmdKey, "postBoardDisplayName");
                intent.PutExtra("displayName", value);
            }
            // The board is saved before the service starts. For the owner the service has only the
            // board id to go on.
            dal.SaveItem(board);
            MainApp.INST.InitService(intent);
            return true;
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.board_profile_menu, menu);
            return true;
        }

        public override bool OnPrepareOptionsMenu(IMenu menu)
        {
            // Either spelling of private access lets the owner manage members.
            menu.FindItem(Resource.Id.mnuManageMembers).SetVisible(IsOwner && (board.AccessType == "Private" || board.AccessType == SeldeMex.Global.BAPrivate));
            menu.FindItem(Resource.Id.mnuSetPicture).SetVisible(IsOwner);
            menu.FindItem(Resource.Id.mnuRemovePicture).SetVisible(IsOwner);
            return base.OnPrepareOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Android.Resource.Id.Home:
                    Finish();
                    break;
                case Resource.Id.mnuManageMembers:
                    Intent intent = new Intent(this, typeof(ManageMembers));
                    intent.PutExtra("boardId", boardId);
                    intent.PutExtra("dn", board.Dn);
                    StartActivity(intent);
                    break;
                case Resource.Id.mnuSetPicture:
                    // Request code 1 is matched in OnActivityResult.
                    StartActivityForResult(new Intent(this, typeof(FileSelector)), 1);
                    break;
                case Resource.Id.mnuRemovePicture:
                    // The local files go first, so LoadBoard falls back to the logo.
                    foreach (string path in new[] { ThumbnailPath, OriginalPicturePath })
                    {
                        if (File.Exists(path))
                            File.Delete(path);
                    }
                    UpdatePicture(PictureRemovedToken);
                    break;
            }
            return true;
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            if (requestCode == 1 && resultCode == Result.Ok)
            {
                // The chosen picture is copied and scaled down in place; the thumbnail is made
                // from that copy.
                Directory.CreateDirectory(MainApp.INST.SPBoardProfileImagesPath);
                // Overwriting replaces the previous original picture.
                File.Copy(data.GetStringExtra("filePath"), OriginalPicturePath, true);
                SeldeMex.Imaging.CompressImageEx(OriginalPicturePath);
                // If the copy cannot be turned into a thumbnail, the token is left alone and
                // nothing is sent.
                if (SeldeMex.Imaging.CompressBitmapToFile(SeldeMex.Imaging.DecodeBitmap(OriginalPicturePath), ThumbnailPath))
                    UpdatePicture(DateTime.UtcNow.Ticks.ToString());
                else
                    Toast.MakeText(this, "The file is not a picture.", ToastLength.Short).Show();
            }
        }

        /// <summary>
        /// Marks the board's picture as changed under a new token and has SyncService upload it,
        /// or remove it for the removal token.
        /// </summary>
        void UpdatePicture(string token)
        {
            DAL dal = new DAL(MainApp.INST.LoggedInUserId, MainApp.INST.DbLock);
            board = dal.GetItem<Board>(boardId);
            board.ThumbPicUpdateToken = token;
            board.IsPictureUpdated = true;
            dal.SaveItem(board);
            Intent intent = new Intent(this, MainApp.INST.TypeSyncService);
            intent.PutExtra(StarterService.ServiceCmdKey, "updateProfilePicture");
            intent.PutExtra("boardId", boardId);
            MainApp.INST.InitService(intent);
            // The board is reloaded so the new or removed picture shows at once.
            LoadBoard();
        }
    }
}
