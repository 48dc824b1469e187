/*
 * Declares delegate types: a bool API callback taking an identifier, a code and an optional
 * Intent, plus two parameterless notifications.
 */
using Android.Content;

namespace net.syronix.globalboard
{
    public delegate bool ApiCallback(string identifier, int code, Intent intent = null);
    public delegate void OnDialogDismissed();
    public delegate void OnProgressKilled();
}
