using Android.App;
using Android.Content;
using Android.Runtime;
using System;
using System.Runtime.CompilerServices;

namespace SeldeMex
{
    /// <summary>
    /// Application-wide state shared across activities; each API call keeps a state and result-code
    /// pair here so screens can read the outcome after the call returns.
    /// </summary>
    public class MainApplication : Application
    {
        /// <summary>
        /// Core instance reached through CoreINST; the connectivity receiver reads the sync service
        /// type and logged-in user id from it, so it must be set before that receiver is enabled.
        /// </summary>
        private Instance coreInst;
        private int apiCustomLoginState;
        private int apiCustomLoginResultCode;
        private int apiLoginState;
        private int apiLoginResultCode;
        private int apiSendAccountPasswordState;
        private int apiSendAccountPasswordResultCode;
        private int apiRegisterState;
        private int apiRegisterResultCode;
        /// <summary>
        /// The create-board pair is stored with the key that the same call produced, read through
        /// ApiCreateBoardKey.
        /// </summary>
        private int apiCreateBoardState;
        private int apiCreateBoardResultCode;
        private string apiCreateBoardKey;
        private int apiFollowBoardState;
        private int apiFollowBoardResultCode;

        public Instance CoreINST { [MethodImpl(MethodImplOptions.NoInlining)] get { return coreInst; } [MethodImpl(MethodImplOptions.NoInlining)] set { coreInst = value; } }
        public int ApiCustomLoginState { [MethodImpl(MethodImplOptions.NoInlining)] get { return apiCustomLoginState; } [MethodImpl(MethodImplOptions.NoInlining)] set { apiCustomLoginState = value; } }
        public int ApiCustomLoginResultCode { [MethodImpl(MethodImplOptions.NoInlining)] get { return apiCustomLoginResultCode; } [MethodImpl(MethodImplOptions.NoInlining)] set { apiCustomLoginResultCode = value; } }
        public int ApiLoginState { [MethodImpl(MethodImplOptions.NoInlining)] get { return apiLoginState; } [MethodImpl(MethodImplOptions.NoInlining)] set { apiLoginState = value; } }
        public int ApiLoginResultCode { [MethodImpl(MethodImplOptions.NoInlining)] get { return apiLoginResultCode; } [MethodImpl(MethodImplOptions.NoInlining)] set { apiLoginResultCode = value; } }
        public int ApiSendAccountPasswordState { [MethodImpl(MethodImplOptions.NoInlining)] get { return apiSendAccountPasswordState; } [MethodImpl(MethodImplOptions.NoInlining)] set { apiSendAccountPasswordState = value; } }
        public int ApiSendAccountPasswordResultCode { [MethodImpl(MethodImplOptions.NoInlining)] get { return apiSendAccountPasswordResultCode; } [MethodImpl(MethodImplOptions.NoInlining)] set { apiSendAccountPasswordResultCode = value; } }
        public int ApiRegisterState { [MethodImpl(MethodImplOptions.NoInlining)] get { return apiRegisterState; } [MethodImpl(MethodImplOptions.NoInlining)] set { apiRegisterState = value; } }
        public int ApiRegisterResultCode { [MethodImpl(MethodImplOptions.NoInlining)] get { return apiRegisterResultCode; } [MethodImpl(MethodImplOptions.NoInlining)] set { apiRegisterResultCode = value; } }
        public int ApiCreateBoardState { [MethodImpl(MethodImplOptions.NoInlining)] get { return apiCreateBoardState; } [MethodImpl(MethodImplOptions.NoInlining)] set { apiCreateBoardState = value; } }
        public int ApiCreateBoardResultCode { [MethodImpl(MethodImplOptions.NoInlining)] get { return apiCreateBoardResultCode; } [MethodImpl(MethodImplOptions.NoInlining)] set { apiCreateBoardResultCode = value; } }
        public string ApiCreateBoardKey { [MethodImpl(MethodImplOptions.NoInlining)] get { return apiCreateBoardKey; } [MethodImpl(MethodImplOptions.NoInlining)] set { apiCreateBoardKey = value; } }
        public int ApiFollowBoardState { [MethodImpl(MethodImplOptions.NoInlining)] get { return apiFollowBoardState; } [MethodImpl(MethodImplOptions.NoInlining)] set { apiFollowBoardState = value; } }
        public int ApiFollowBoardResultCode { [MethodImpl(MethodImplOptions.NoInlining)] get { return apiFollowBoardResultCode; } [MethodImpl(MethodImplOptions.NoInlining)] set { apiFollowBoardResultCode = value; } }

        /// <summary>
        /// Android calls this constructor when it creates the Application from a native handle;
        /// removing it stops the app from starting.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public MainApplication(System.IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer)
        { } 

        /// <summary>
        /// Empty by default; a subclass overrides this to show upload progress for a post, with
        /// percentageCompleted as a percentage figure.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void UpdatePostProgress(string postId, string boardId, int percentageCompleted) { }
    }
}
