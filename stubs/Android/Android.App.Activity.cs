// Stand-in for the Android platform: activities, their action bar, and dialogs (Android.App).
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.App
{
	public enum Result
	{
		Canceled = 0,
		Ok = -1,
	}

	/// <summary>
	/// A screen. The phone creates it from an intent and drives its lifecycle on the main thread
	/// (see Phone's activity stack); the calls here reach the phone the way an app reaches the system.
	/// </summary>
	public class Activity : ContextWrapper, View.IOnCreateContextMenuListener
	{
		Window window;
		internal ActivityRecord Record;
		internal Result ResultCode = Result.Canceled;
		internal Intent ResultData;

		public Activity()
		{
		}

		/// <summary>Called by the phone before OnCreate.</summary>
		internal void Attach(ActivityRecord record)
		{
			Record = record;
			AttachBaseContext(new ContextImpl());
			Intent = record.Intent;
			window = new Window(this);
		}

		public Intent Intent { get; set; }

		public virtual Window Window
		{
			get { return window; }
		}

		public virtual LayoutInflater LayoutInflater
		{
			get { return LayoutInflater.From(this); }
		}

		public virtual MenuInflater MenuInflater
		{
			get { return new MenuInflater(this); }
		}

		public Application Application
		{
			get { return Phone.Application; }
		}

		public bool IsFinishing
		{
			get { return Record != null && Record.Finishing; }
		}

		public bool IsDestroyed
		{
			get { return Record != null && Record.State == ActivityState.Destroyed; }
		}

		public Android.Database.ICursor ManagedQuery(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
		{
			// This stub only runs a plain query; Android's ManagedQuery also ties the cursor to
			// the activity's lifecycle.
			return ContentResolver.Query(uri, projection, selection, selectionArgs, sortOrder);
		}

		#region Content

		public virtual void SetContentView(int layoutResID)
		{
			window.Content.RemoveAllViews();
			LayoutInflater.Inflate(layoutResID, window.Content, true);
			OnContentChanged();
		}

		public virtual void OnContentChanged()
		{
		}

		public View FindViewById(int id)
		{
			return window.FindViewById(id);
		}

		public T FindViewById<T>(int id) where T : View
		{
			return window.FindViewById<T>(id);
		}

		#endregion

		#region Starting and finishing

		public override void StartActivity(Intent intent)
		{
			Phone.StartActivity(intent, this, -1);
		}

		public void StartActivityForResult(Intent intent, int requestCode)
		{
			Phone.StartActivity(intent, this, requestCode);
		}

		public void SetResult(Result resultCode, Intent data)
		{
			ResultCode = resultCode;
			ResultData = data;
		}

		public virtual void Finish()
		{
			Phone.FinishActivity(Record);
		}

		public void RunOnUiThread(Action action)
		{
			if (Phone.IsMainThread)
			{
				action();
			}
			else
			{
				Phone.Post(action);
			}
		}

		public void RunOnUiThread(Java.Lang.IRunnable action)
		{
			RunOnUiThread(action.Run);
		}

		/// <summary>The declared parent activity (ActivityAttribute.ParentActivity), or null.</summary>
		public virtual Intent ParentActivityIntent
		{
			get
			{
				Type parent = Record?.Attribute?.ParentActivity;
				return parent == null ? null : new Intent(this, parent);
			}
		}

		public virtual bool OnNavigateUp()
		{
			Intent upIntent = ParentActivityIntent;
			if (upIntent == null)
			{
				return false;
			}
			return NavigateUpTo(upIntent);
		}

		public virtual bool NavigateUpTo(Intent upIntent)
		{
			upIntent.AddFlags(ActivityFlags.ClearTop);
			StartActivity(upIntent);
			Finish();
			return true;
		}

		#endregion

		#region Permissions

		public void RequestPermissions(string[] permissions, int requestCode)
		{
			Phone.RequestPermissions(Record, permissions, requestCode);
		}

		public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
		{
		}

		#endregion

		#region Menus

		public virtual bool OnCreateOptionsMenu(IMenu menu)
		{
			return true;
		}

		public virtual bool OnPrepareOptionsMenu(IMenu menu)
		{
			return true;
		}

		/// <summary>The options menu is created again before it next shows.</summary>
		public void InvalidateOptionsMenu()
		{
			Record.MenuInvalid = true;
		}

		public virtual bool OnOptionsItemSelected(IMenuItem item)
		{
			return false;
		}

		public virtual void OnCreateContextMenu(IContextMenu menu, View v, IContextMenuContextMenuInfo menuInfo)
		{
		}

		public virtual bool OnContextItemSelected(IMenuItem item)
		{
			return false;
		}

		public virtual void OnContextMenuClosed(IMenu menu)
		{
		}

		internal bool DispatchOptionsItemSelected(IMenuItem item)
		{
			return OnOptionsItemSelected(item) || NavigateUpFromHome(item);
		}

		/// <summary>The Up button (the home item while the bar shows it) goes to the parent activity.</summary>
		internal virtual bool NavigateUpFromHome(IMenuItem item)
		{
			if (item.ItemId == Android.Resource.Id.Home && Record?.Bar != null && Record.Bar.HomeAsUp)
			{
				return OnNavigateUp();
			}
			return false;
		}

		internal virtual bool DispatchContextItemSelected(IMenuItem item)
		{
			return OnContextItemSelected(item);
		}

		#endregion

		#region Lifecycle

		protected virtual void OnCreate(Bundle savedInstanceState)
		{
		}

		protected virtual void OnPostCreate(Bundle savedInstanceState)
		{
		}

		protected virtual void OnStart()
		{
		}

		protected virtual void OnRestart()
		{
		}

		protected virtual void OnResume()
		{
		}

		protected virtual void OnPostResume()
		{
		}

		protected virtual void OnPause()
		{
		}

		protected virtual void OnStop()
		{
		}

		protected virtual void OnDestroy()
		{
		}

		protected virtual void OnNewIntent(Intent intent)
		{
		}

		protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data)
		{
		}

		protected virtual void OnSaveInstanceState(Bundle outState)
		{
		}

		protected virtual void OnUserLeaveHint()
		{
		}

		public virtual void OnUserInteraction()
		{
		}

		public virtual void OnWindowFocusChanged(bool hasFocus)
		{
		}

		public virtual void OnBackPressed()
		{
			Finish();
		}

		public virtual bool OnTouchEvent(MotionEvent e)
		{
			return false;
		}

		public virtual bool OnKeyDown(Keycode keyCode, KeyEvent e)
		{
			// This stub calls OnBackPressed as soon as Back goes down; Android calls it when the
			// key comes back up, from OnKeyUp.
			if (keyCode == Keycode.Back)
			{
				OnBackPressed();
				return true;
			}
			return false;
		}

		internal void PerformCreate()
		{
			// Saved state is always null in this stub, unlike Android, which passes the saved
			// bundle when it recreates an activity.
			OnCreate(null);
			OnPostCreate(null);
		}

		internal void PerformStart(bool restart)
		{
			if (restart)
			{
				OnRestart();
			}
			OnStart();
		}

		internal void PerformNewIntent(Intent intent)
		{
			OnNewIntent(intent);
		}

		internal void PerformActivityResult(int requestCode, Result resultCode, Intent data)
		{
			OnActivityResult(requestCode, resultCode, data);
		}

		internal void PerformResume()
		{
			OnResume();
			OnPostResume();
			window.Showing = true;
			window.ScheduleTraversal();
			OnWindowFocusChanged(true);
		}

		internal void PerformPause(bool userLeaving)
		{
			if (userLeaving)
			{
				OnUserLeaveHint();
			}
			OnPause();
		}

		internal void PerformStop()
		{
			window.Showing = false;
			OnStop();
		}

		internal void PerformDestroy()
		{
			OnDestroy();
		}

		internal void ShowWindow(bool showing)
		{
			window.Showing = showing;
			if (showing)
			{
				window.ScheduleTraversal();
			}
		}

		#endregion
	}

	internal enum ActivityState
	{
		Initialized,
		Created,
		Started,
		Resumed,
		Paused,
		Stopped,
		Destroyed,
	}

	/// <summary>What the phone keeps for one entry of the back stack.</summary>
	internal sealed class ActivityRecord
	{
		public Intent Intent;
		public Type Type;
		public ActivityAttribute Attribute;
		public Activity Activity;
		public ActivityState State = ActivityState.Initialized;
		public bool Finishing;
		public ActivityRecord ResultTo;
		public int RequestCode = -1;
		public readonly List<Tuple<int, Result, Intent>> PendingResults = new List<Tuple<int, Result, Intent>>();
		public readonly List<Intent> PendingNewIntents = new List<Intent>();
		public bool Floating;
		public bool NoHistory;
		public ActionBarState Bar;
		public Android.Views.Menu OptionsMenu;
		public bool MenuInvalid = true;

		/// <summary>An activity of another app (browser, store): the phone shows its intent only.</summary>
		public bool External;

		public override string ToString()
		{
			return External ? "external " + Intent : Type.Name;
		}
	}

	/// <summary>The action bar's state, shared by the platform and the AppCompat action bar objects.</summary>
	internal sealed class ActionBarState
	{
		public string Title;
		public bool HomeAsUp;
		public bool Showing = true;
		/// <summary>The texts of the navigation tabs (tab mode only), the selected one and how a touch selects one.</summary>
		public List<string> Tabs;
		public int SelectedTab;
		public Action<int> SelectTab;
	}

	/// <summary>
	/// A window over its activity. A shown dialog is listed by the phone; the cancel and dismiss
	/// listeners run later on the main thread, as the platform posts them.
	/// </summary>
	public class Dialog : Java.Lang.Object, IDialogInterface
	{
		sealed class Listeners : Java.Lang.Object, IDialogInterfaceOnDismissListener
		{
			public EventHandler Dismiss;
			public Dialog Owner;

			public void OnDismiss(IDialogInterface dialog)
			{
				Dismiss?.Invoke(Owner, EventArgs.Empty);
			}
		}

		readonly Context context;
		readonly Window window;
		bool created;
		bool showing;
		IDialogInterfaceOnCancelListener cancelListener;
		IDialogInterfaceOnDismissListener dismissListener;
		Listeners events;
		internal string TitleText;
		internal bool IsCancelable = true;

		public Dialog(Context context) : this(context, 0)
		{
		}

		/// <summary>
		/// The theme is ignored in this stub, unlike Android, which applies it to the dialog's
		/// window.
		/// </summary>
		public Dialog(Context context, int themeResId)
		{
			this.context = context;
			window = new Window(context);
		}

		public Activity OwnerActivity { get; set; }

		public void SetTitle(string title)
		{
			TitleText = title;
		}

		public void SetCancelable(bool flag)
		{
			IsCancelable = flag;
		}

		/// <summary>
		/// This stub ignores the flag; on Android it decides whether a touch outside the dialog
		/// cancels it.
		/// </summary>
		public void SetCanceledOnTouchOutside(bool cancel)
		{
		}

		public void SetContentView(View view)
		{
			window.SetContentView(view);
		}

		/// <summary>The view set as the dialog's content, or null.</summary>
		internal View ContentView
		{
			get { return window.Content.GetChildAt(0); }
		}

		protected virtual void OnCreate(Bundle savedInstanceState)
		{
		}

		protected virtual void OnStart()
		{
		}

		protected virtual void OnStop()
		{
		}

		public virtual void OnBackPressed()
		{
			if (IsCancelable)
			{
				Cancel();
			}
		}

		internal void EnsureCreated()
		{
			if (!created)
			{
				created = true;
				OnCreate(null);
			}
		}

		public virtual void Show()
		{
			if (showing)
			{
				return;
			}
			Activity owner = OwnerActivity ?? Phone.ActivityOf(context);
			if (owner == null)
			{
				throw new WindowManagerBadTokenException("Unable to add window -- token null is not for an application");
			}
			if (owner.IsFinishing || owner.IsDestroyed)
			{
				throw new WindowManagerBadTokenException("Unable to add window -- token is not valid; is your activity running?");
			}
			EnsureCreated();
			OnStart();
			showing = true;
			window.Showing = true;
			window.ScheduleTraversal();
			Phone.AddDialog(this, owner);
		}

		public virtual void Dismiss()
		{
			if (!showing)
			{
				return;
			}
			showing = false;
			window.Showing = false;
			Phone.RemoveDialog(this);
			OnStop();
			if (dismissListener != null)
			{
				IDialogInterfaceOnDismissListener listener = dismissListener;
				Phone.Post(() => listener.OnDismiss(this));
			}
		}

		public virtual void Cancel()
		{
			if (cancelListener != null)
			{
				IDialogInterfaceOnCancelListener listener = cancelListener;
				Phone.Post(() => listener.OnCancel(this));
			}
			Dismiss();
		}

		public void SetOnCancelListener(IDialogInterfaceOnCancelListener listener)
		{
			cancelListener = listener;
		}

		Listeners Events
		{
			get
			{
				if (events == null)
				{
					events = new Listeners { Owner = this };
				}
				return events;
			}
		}

		public event EventHandler DismissEvent
		{
			add
			{
				Events.Dismiss += value;
				dismissListener = Events;
			}
			remove { Events.Dismiss -= value; }
		}

		/// <summary>The text the screen shows for the dialog (title, message, buttons).</summary>
		internal virtual AlertController Alert
		{
			get { return null; }
		}
	}

	public class WindowManagerBadTokenException : Exception
	{
		public WindowManagerBadTokenException(string message) : base(message)
		{
		}
	}

	/// <summary>Title, message, buttons, list items and custom view of an alert dialog; both AlertDialogs keep one.</summary>
	internal sealed class AlertController
	{
		public string Title;
		public string Message;
		public View View;
		public readonly Dictionary<DialogButtonType, Tuple<string, EventHandler<DialogClickEventArgs>>> Buttons = new Dictionary<DialogButtonType, Tuple<string, EventHandler<DialogClickEventArgs>>>();
		public bool Progress;

		public static EventHandler<DialogClickEventArgs> Wrap(IDialogInterfaceOnClickListener listener)
		{
			return listener == null ? null : (EventHandler<DialogClickEventArgs>)((sender, e) => listener.OnClick((IDialogInterface)sender, e.Which));
		}

		/// <summary>A button press: its handler, then the dialog closes.</summary>
		public void Press(Dialog dialog, DialogButtonType which)
		{
			Tuple<string, EventHandler<DialogClickEventArgs>> button;
			if (Buttons.TryGetValue(which, out button))
			{
				button.Item2?.Invoke(dialog, new DialogClickEventArgs((int)which));
			}
			dialog.Dismiss();
		}
	}

	public class AlertDialog : Dialog
	{
		internal readonly AlertController Controller = new AlertController();

		protected internal AlertDialog(Context context) : base(context)
		{
		}

		internal override AlertController Alert
		{
			get
			{
				Controller.Title = TitleText;
				return Controller;
			}
		}

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			if (Controller.View != null && Controller.View.Parent == null)
			{
				SetContentView(Controller.View);
			}
		}

		public void SetMessage(string message)
		{
			Controller.Message = message;
		}
	}

	public class ProgressDialog : AlertDialog
	{
		public ProgressDialog(Context context) : base(context)
		{
			Controller.Progress = true;
		}

		public static ProgressDialog Show(Context context, string title, string message, bool indeterminate, bool cancelable)
		{
			return Show(context, title, message, indeterminate, cancelable, null);
		}

		public static ProgressDialog Show(Context context, string title, string message, bool indeterminate, bool cancelable, IDialogInterfaceOnCancelListener cancelListener)
		{
			var dialog = new ProgressDialog(context);
			dialog.SetTitle(title);
			dialog.SetMessage(message);
			dialog.SetCancelable(cancelable);
			if (cancelListener != null)
			{
				dialog.SetOnCancelListener(cancelListener);
			}
			dialog.Show();
			return dialog;
		}
	}
}

namespace Android.Content
{
	public interface IDialogInterface : IJavaObject
	{
	}

	public interface IDialogInterfaceOnCancelListener : IJavaObject
	{
		void OnCancel(IDialogInterface dialog);
	}

	public interface IDialogInterfaceOnDismissListener : IJavaObject
	{
		void OnDismiss(IDialogInterface dialog);
	}

	public interface IDialogInterfaceOnClickListener : IJavaObject
	{
		void OnClick(IDialogInterface dialog, int which);
	}

	public enum DialogButtonType
	{
		Positive = -1,
		Negative = -2,
		Neutral = -3,
	}

	public class DialogClickEventArgs : EventArgs
	{
		public DialogClickEventArgs(int which)
		{
			Which = which;
		}

		public int Which { get; }
	}
}
