/*
 * A SQLite row type that carries a retry count, which starts at zero from both the field
 * initializer and the constructor.
 */
using SQLite;
using Android.Runtime;

namespace SeldeMex
{
    [Android.Runtime.Preserve(AllMembers = true)]
    public class BoardProfileUpdateQueue : LocalDBEntity
    {
        public BoardProfileUpdateQueue()
        {
            RetryCount = 0;
        }

        private int _RetryCount = 0;

        public int RetryCount
        {
            get { return _RetryCount; }
            set { _RetryCount = value; }
        }

    }
}
