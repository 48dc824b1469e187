/*
 * Holds one board's locally stored state as a SQLite row type: its type, display name, unread
 * count, latest post details, access and subscription strings, picture and storage suffixes,
 * profile text and several flags. Column attributes store some properties under names that differ
 * from the property names. UserRole and BoardId keep no value of their own: they read and write
 * through Type and the inherited Key.
 */
using System;
using SQLite;
using Android.Runtime;

using Windows.Data.Json;
using Microsoft.WindowsAzure.MobileServices;

namespace SeldeMex
{
    /// <summary>
    /// Preserve(AllMembers = true) keeps the Xamarin.Android linker from removing members that are
    /// reached only by reflection, such as the property accessors the SQLite mapper reads and
    /// writes.
    /// </summary>
    [Android.Runtime.Preserve(AllMembers = true)]
    public class Board : LocalDBEntity
    {

        /// <summary>
        /// Starts at 0, and UserRole below writes through to it, so 0 is also the value UserRole
        /// cannot set.
        /// </summary>
        private int _Type = 0;

        public int Type
        {
            get { return _Type; }
            set { _Type = value; }
        }


        private string _Dn = default(string);

        public string Dn
        {
            get { return _Dn; }
            set { _Dn = value; }
        }


        private int _TotalUnread = 0;

        /// <summary>
        /// Stored in the column UnreadCount, so SQL written against the table must use that name,
        /// not TotalUnread.
        /// </summary>
        [Column("UnreadCount")]
        public int TotalUnread
        {
            get { return _TotalUnread; }
            set { _TotalUnread = value; }
        }


        private DateTime _LatestPostDatetime = default(DateTime);

        /// <summary>
        /// Stored as LastPostAt; an unset value is DateTime.MinValue, which is default(DateTime).
        /// </summary>
        [Column("LastPostAt")]
        public DateTime LatestPostDatetime
        {
            get { return _LatestPostDatetime; }
            set { _LatestPostDatetime = value; }
        }


        private string _LatestPostLine = default(string);
        [Column("LastPostExcerpt")]
        public string LatestPostLine
        {
            get { return _LatestPostLine; }
            set { _LatestPostLine = value; }
        }

        private int _LatestPostId = 0;
        /// <summary>
        /// The column name LastPostQuickDetailId differs from the property name; queries must use
        /// the column name.
        /// </summary>
        [Column("LastPostQuickDetailId")]
        public int LatestPostId
        {
            get { return _LatestPostId; }
            set { _LatestPostId = value; }
        }

        private string _AccessType = default(string);

        public string AccessType
        {
            get { return _AccessType; }
            set { _AccessType = value; }
        }


        /// <summary>
        /// A new Board starts with the not-subscribed constant, so it reads as unsubscribed until a
        /// value is assigned.
        /// </summary>
        private string _Subscription = SSK2Def.BOARD_SUBSCRIPTION_NOT_SUB;

        public string Subscription
        {
            get { return _Subscription; }
            set { _Subscription = value; }
        }


        private string _PictureNameSuffix = default(string);

        /// <summary>
        /// Stored in the column picNameSuf, unlike StorageNameSuffix below, which keeps its own
        /// name as its column name.
        /// </summary>
        [Column("picNameSuf")]
        public string PictureNameSuffix
        {
            get { return _PictureNameSuffix; }
            set { _PictureNameSuffix = value; }
        }


        private string _StorageNameSuffix = default(string);

        public string StorageNameSuffix
        {
            get { return _StorageNameSuffix; }
            set { _StorageNameSuffix = value; }
        }


        private string _Profile = default(string);

        public string Profile
        {
            get { return _Profile; }
            set { _Profile = value; }
        }

        private string _ThumbPicUpdateToken = default(string);
        public string ThumbPicUpdateToken
        {
            get { return _ThumbPicUpdateToken; }
            set { _ThumbPicUpdateToken = value; }
        }

        /// <summary>
        /// Starts as an empty string rather than null, unlike the other string fields, so reading
        /// it before assignment gives "".
        /// </summary>
        private string _SubscriberCountText = "";
        public string SubscriberCountText
        {
            get { return _SubscriberCountText; }
            set { _SubscriberCountText = value; }
        }


        private DateTime _CreationTime = default(DateTime);

        public DateTime CreationTime
        {
            get { return _CreationTime; }
            set { _CreationTime = value; }
        }


        private string _ProfileUpdatedAt = default(string);

        public string ProfileUpdatedAt
        {
            get { return _ProfileUpdatedAt; }
            set { _ProfileUpdatedAt = value; }
        }

        private bool _IsMarkedToSync = false;

        public bool IsMarkedToSync
        {
            get { return _IsMarkedToSync; }
            set { _IsMarkedToSync = value; }
        }

        private bool _IsProfileUpdated = false;

        public bool IsProfileUpdated
        {
            get { return _IsProfileUpdated; }
            set { _IsProfileUpdated = value; }
        }

        public string Name { get; set; }
        public string Category { get; set; }
        /// <summary>
        /// Stored beside Type with the same value, for statements that set the user's role on the
        /// board by UserRole; a role read back from that column becomes the Type.
        /// </summary>
        public int UserRole
        {
            get { return Type; }
            set
            {
                // A zero role is ignored, so zero can never overwrite Type: setting UserRole = 0
                // leaves Type unchanged, while UserRole = 3 sets Type to 3.
                if (value != 0)
                    Type = value;
            }
        }

        /// <summary>
        /// Stored beside Key with the same value, for statements that name the board by BoardId.
        /// </summary>
        public string BoardId
        {
            get { return Key; }
            // The setter discards its value, so a BoardId read back from storage never changes
            // Key; Key has to be set directly.
            set { }
        }

        private bool _IsPictureUpdated = false;

        public bool IsPictureUpdated
        {
            get { return _IsPictureUpdated; }
            set { _IsPictureUpdated = value; }
        }
    }
}
