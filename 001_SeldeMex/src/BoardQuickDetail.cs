/*
 * A smaller SQLite row type for a board, holding some of Board's properties: type, display name,
 * unread count, latest post time, excerpt and id, thumbnail update token and access type. The
 * latest-post and unread properties use the same Column names that Board uses for them, so both
 * types describe those values with the same columns.
 */
using System;
using SQLite;
using Android.Runtime;

using Windows.Data.Json;
using Microsoft.WindowsAzure.MobileServices;

namespace SeldeMex
{
    [Android.Runtime.Preserve(AllMembers = true)]
    public class BoardQuickDetail : LocalDBEntity
    {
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
        /// Stored as UnreadCount, which matches the column Board uses for the same property.
        /// </summary>
        [Column("UnreadCount")]
        public int TotalUnread
        {
            get { return _TotalUnread; }
            set { _TotalUnread = value; }
        }


        private DateTime _LatestPostDatetime = default(DateTime);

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
        /// The column name LastPostQuickDetailId differs from the property name; SQL must use the
        /// column name.
        /// </summary>
        [Column("LastPostQuickDetailId")]
        public int LatestPostId
        {
            get { return _LatestPostId; }
            set { _LatestPostId = value; }
        }

        private string _ThumbPicUpdateToken = default(string);
        public string ThumbPicUpdateToken
        {
            get { return _ThumbPicUpdateToken; }
            set { _ThumbPicUpdateToken = value; }
        }

        /// <summary>
        /// A string that stays null until it is assigned.
        /// </summary>
        private string _AccessType = default(string);

        public string AccessType
        {
            get { return _AccessType; }
            set { _AccessType = value; }
        }
    }
}
