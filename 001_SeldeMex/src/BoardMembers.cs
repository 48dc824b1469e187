/*
 * A SQLite row type that holds a board's members as one string plus a maximum member count; these
 * stay null and 0 until they are set.
 */
using SQLite;
using Android.Runtime;

using Windows.Data.Json;
using Microsoft.WindowsAzure.MobileServices;

namespace SeldeMex
{
    [Android.Runtime.Preserve(AllMembers = true)]
    public class BoardMembers : LocalDBEntity
    {
        private string _Members = default(string);

        public string Members
        {
            get { return _Members; }
            set { _Members = value; }
        }

        /// <summary>
        /// Starts at 0 until it is assigned.
        /// </summary>
        private int _MaxAllowedMemberCount = 0;
        public int MaxAllowedMemberCount
        {
            get { return _MaxAllowedMemberCount; }
            set { _MaxAllowedMemberCount = value; }
        }
    }
}
