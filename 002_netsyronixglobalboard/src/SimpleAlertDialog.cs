/*
 * Builds alert dialogs in a custom style, with constructors that take the title and message as
 * strings or as resource ids. An empty string or an id below zero leaves that part unset. Display
 * creates and shows the dialog and keeps a reference so that Dismiss can close it. Cancelling
 * calls the callback given to the first constructor, and the callback passed to Display runs on
 * every dismissal.
 */
using System;
using Android.Content;
using Android.Support.V7.App;
using Android.Views;

namespace net.syronix.globalboard
{
    public class SimpleAlertDialog : AlertDialog.Builder, IDialogInterfaceOnCancelListener
    {
        /// <summary>
        /// Set only by the string constructor; the other constructors leave it null, so for them
        /// OnCancel does nothing.
        /// </summary>
        readonly OnDialogDismissed oddCallback;
        AlertDialog alert;

        public SimpleAlertDialog(Context context, string title, string message, OnDialogDismissed odd = null)
            : base(context, Resource.Style.MyCustomAlertDialogStyle)
        {
            if (!String.IsNullOrEmpty(title))
                SetTitle(title);

            if (!String.IsNullOrEmpty(message))
                SetMessage(message);

            oddCallback = odd;
        }

        public SimpleAlertDialog(Context context, int titleId, int messageId)
            : base(context, Resource.Style.MyCustomAlertDialogStyle)
        {
            if (titleId > -1)
                SetTitle(context.Resources.GetString(titleId));

            if (messageId > -1)
                SetMessage(context.Resources.GetString(messageId));
        }

        public SimpleAlertDialog(Context context, string title, int messageId)
            : base(context, Resource.Style.MyCustomAlertDialogStyle)
        {
            if (!String.IsNullOrEmpty(title))
                SetTitle(title);

            if (messageId > -1)
                SetMessage(context.Resources.GetString(messageId));
        }

        public SimpleAlertDialog(Context context, int titleId, string message)
            : base(context, Resource.Style.MyCustomAlertDialogStyle)
        {
            if (titleId > -1)
                SetTitle(context.Resources.GetString(titleId));

            if (!String.IsNullOrEmpty(message))
                SetMessage(message);
        }

        public void SetPromptIcon(int resId)
        {
            SetIcon(resId);
        }

        /// <summary>
        /// Each call builds a new dialog and overwrites alert, so Dismiss closes only the most
        /// recent one.
        /// </summary>
        public void Display(bool dismissable = true, OnDialogDismissed onDismissed = null, View view = null)
        {
            alert = Create();
            // Routes cancellation, such as the back key, to OnCancel.
            alert.SetOnCancelListener(this);
            if (onDismissed != null)
                alert.DismissEvent += (s, e) => onDismissed();
            // Outside touches never close it; dismissable false also blocks the back key.
            alert.SetCanceledOnTouchOutside(false);
            if (!dismissable)
                alert.SetCancelable(false);

            if (view != null)
                alert.SetView(view);

            alert.Show();
        }

        public void OnCancel(IDialogInterface dialog)
        {
            if (oddCallback != null)
                oddCallback();
        }

        /// <summary>
        /// alert is cleared after closing, so a second call does nothing.
        /// </summary>
        public void Dismiss()
        {
            if (alert != null)
            {
                alert.Dismiss();
                alert = null;
            }
        }
    }
}
