// Stand-in for the Android platform: activities, their action bar, and dialogs (Android.App).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Android.App
{
	public enum Result
	{
		Canceled = 0,
		FirstUser = 1,
		Ok = -1,
	}

	/// <summary>
	/// A screen. The phone creates it from an intent and drives its lifecycle on the main thread
	/// (see Phone's activity stack); the calls here reach the phone the way an app reaches the system.
	/// </summary>
	public class Activity : ContextWrapper, View.IOnCreateContextMenuListener
	{
		Window window;
		ActionBar actionBar;
		string title;
		internal ActivityRecord Record;
		internal Result ResultCode = Result.Canceled;
		internal Intent ResultData;

		public Activity()
		{
		}

		protected Activity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		/// <summary>Called by the phone before OnCreate.</summary>
		internal void Attach(ActivityRecord record)
		{
			Record = record;
			AttachBaseContext(new ContextImpl());
			Intent = record.Intent;
			window = new Window(this);
			title = record.Label;
		}

		public Intent Intent { get; set; }

		public virtual Window Window
		{
			get { return window; }
		}

		public IWindowManager WindowManager
		{
			get { return new WindowManagerImpl(); }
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

		public bool IsChangingConfigurations
		{
			get { return false; }
		}

		public int TaskId
		{
			get { return 1; }
		}

		public ComponentName ComponentName
		{
			get { return Record?.Intent.Component; }
		}

		public ComponentName CallingActivity
		{
			get { return Record?.ResultTo?.Intent.Component; }
		}

		public View CurrentFocus
		{
			get { return window?.CurrentFocus; }
		}

		public ScreenOrientation RequestedOrientation { get; set; } = ScreenOrientation.Unspecified;

		public string Title
		{
			get { return title; }
			set
			{
				title = value;
				if (Record?.Bar != null)
				{
					Record.Bar.Title = value;
				}
			}
		}

		public Java.Lang.ICharSequence TitleFormatted
		{
			get { return title == null ? null : new Java.Lang.String(title); }
			set { Title = value?.ToString(); }
		}

		public void SetTitle(int titleId)
		{
			Title = Resources.GetString(titleId);
		}

		/// <summary>The platform action bar; null when the theme has none (AppCompat activities use SupportActionBar).</summary>
		public ActionBar ActionBar
		{
			get
			{
				if (actionBar == null && Record?.Bar != null && !(this is Android.Support.V7.App.AppCompatActivity))
				{
					actionBar = new ActionBar(Record.Bar);
				}
				return actionBar;
			}
		}

		public override Java.Lang.Object GetSystemService(string name)
		{
			return name == WindowService ? new WindowManagerImpl() : base.GetSystemService(name);
		}

		public Android.Database.ICursor ManagedQuery(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
		{
			return ContentResolver.Query(uri, projection, selection, selectionArgs, sortOrder);
		}

		#region Content

		public virtual void SetContentView(int layoutResID)
		{
			window.Content.RemoveAllViews();
			LayoutInflater.Inflate(layoutResID, window.Content, true);
			OnContentChanged();
		}

		public virtual void SetContentView(View view)
		{
			window.SetContentView(view);
			OnContentChanged();
		}

		public virtual void SetContentView(View view, ViewGroup.LayoutParams layoutParams)
		{
			view.LayoutParameters = layoutParams;
			SetContentView(view);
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
			Phone.StartActivity(intent, this, -1, null);
		}

		public void StartActivityForResult(Intent intent, int requestCode)
		{
			Phone.StartActivity(intent, this, requestCode, null);
		}

		public void StartActivityForResult(Type activityType, int requestCode)
		{
			StartActivityForResult(new Intent(this, activityType), requestCode);
		}

		internal void StartActivityFromFragment(object fragment, Intent intent, int requestCode)
		{
			Phone.StartActivity(intent, this, requestCode, fragment);
		}

		public void SetResult(Result resultCode)
		{
			SetResult(resultCode, null);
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

		public void FinishAffinity()
		{
			Phone.FinishAll();
		}

		public void FinishAndRemoveTask()
		{
			Phone.FinishAll();
		}

		public bool MoveTaskToBack(bool nonRoot)
		{
			Phone.FinishAll();
			return true;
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
			Phone.RequestPermissions(Record, null, permissions, requestCode);
		}

		public bool ShouldShowRequestPermissionRationale(string permission)
		{
			return false;
		}

		public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
		{
		}

		#endregion

		#region Menus

		public void InvalidateOptionsMenu()
		{
			Phone.InvalidateOptionsMenu(Record);
		}

		public virtual bool OnCreateOptionsMenu(IMenu menu)
		{
			return true;
		}

		public virtual bool OnPrepareOptionsMenu(IMenu menu)
		{
			return true;
		}

		public virtual bool OnOptionsItemSelected(IMenuItem item)
		{
			return false;
		}

		public virtual void OnOptionsMenuClosed(IMenu menu)
		{
		}

		public void RegisterForContextMenu(View view)
		{
			view.SetOnCreateContextMenuListener(this);
		}

		public void UnregisterForContextMenu(View view)
		{
			view.SetOnCreateContextMenuListener(null);
		}

		public void OpenContextMenu(View view)
		{
			view.ShowContextMenu();
		}

		public void CloseContextMenu()
		{
			Phone.CloseMenus(null);
		}

		public void OpenOptionsMenu()
		{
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

		/// <summary>The options menu as the phone builds it: the activity's items, then its fragments'.</summary>
		internal virtual bool DispatchCreateOptionsMenu(IMenu menu)
		{
			return OnCreateOptionsMenu(menu);
		}

		internal virtual bool DispatchPrepareOptionsMenu(IMenu menu)
		{
			return OnPrepareOptionsMenu(menu);
		}

		internal virtual bool DispatchOptionsItemSelected(IMenuItem item)
		{
			if (OnOptionsItemSelected(item))
			{
				return true;
			}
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

		protected virtual void OnRestoreInstanceState(Bundle savedInstanceState)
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

		public virtual void OnAttachedToWindow()
		{
		}

		public virtual void OnConfigurationChanged(Configuration newConfig)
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
			if (keyCode == Keycode.Back)
			{
				OnBackPressed();
				return true;
			}
			return false;
		}

		public virtual bool OnKeyUp(Keycode keyCode, KeyEvent e)
		{
			return false;
		}

		internal void PerformCreate()
		{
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

		internal virtual void PerformActivityResult(object who, int requestCode, Result resultCode, Intent data)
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
		public object ResultWho;
		public readonly List<Tuple<object, int, Result, Intent>> PendingResults = new List<Tuple<object, int, Result, Intent>>();
		public readonly List<Intent> PendingNewIntents = new List<Intent>();
		public string Label;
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
		public string Subtitle;
		public bool HomeAsUp;
		public bool Showing = true;
		public int NavigationMode;
		public readonly List<object> Tabs = new List<object>();
		public int SelectedTab = -1;
	}

	public enum ActionBarNavigationMode
	{
		Standard = 0,
		List = 1,
		Tabs = 2,
	}

	[Flags]
	public enum ActionBarDisplayOptions
	{
		UseLogo = 1,
		ShowHome = 2,
		HomeAsUp = 4,
		ShowTitle = 8,
		ShowCustom = 16,
	}

	public class ActionBar : Java.Lang.Object
	{
		internal readonly ActionBarState State;

		internal ActionBar(ActionBarState state)
		{
			State = state;
		}

		public string Title
		{
			get { return State.Title; }
			set { State.Title = value; }
		}

		public string Subtitle
		{
			get { return State.Subtitle; }
			set { State.Subtitle = value; }
		}

		public bool IsShowing
		{
			get { return State.Showing; }
		}

		public ActionBarNavigationMode NavigationMode
		{
			get { return (ActionBarNavigationMode)State.NavigationMode; }
			set { State.NavigationMode = (int)value; }
		}

		public void SetTitle(int resId)
		{
			Title = Resources.App.GetString(resId);
		}

		public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp)
		{
			State.HomeAsUp = showHomeAsUp;
		}

		public void SetHomeButtonEnabled(bool enabled)
		{
		}

		public void SetDisplayShowHomeEnabled(bool showHome)
		{
		}

		public void SetDisplayShowTitleEnabled(bool showTitle)
		{
		}

		public void SetIcon(int resId)
		{
		}

		public void SetIcon(Drawable icon)
		{
		}

		public void SetBackgroundDrawable(Drawable d)
		{
		}

		public void Hide()
		{
			State.Showing = false;
		}

		public void Show()
		{
			State.Showing = true;
		}
	}

	public interface IDialogInterfaceOnShowListener : IJavaObject
	{
		void OnShow(IDialogInterface dialog);
	}

	/// <summary>
	/// A window over its activity. A shown dialog is listed by the phone; the cancel and dismiss
	/// listeners run later on the main thread, as the platform posts them.
	/// </summary>
	public class Dialog : Java.Lang.Object, IDialogInterface
	{
		sealed class Listeners : Java.Lang.Object, IDialogInterfaceOnCancelListener, IDialogInterfaceOnDismissListener, IDialogInterfaceOnShowListener
		{
			public EventHandler Cancel;
			public EventHandler Dismiss;
			public EventHandler Show;
			public Dialog Owner;

			public void OnCancel(IDialogInterface dialog)
			{
				Cancel?.Invoke(Owner, EventArgs.Empty);
			}

			public void OnDismiss(IDialogInterface dialog)
			{
				Dismiss?.Invoke(Owner, EventArgs.Empty);
			}

			public void OnShow(IDialogInterface dialog)
			{
				Show?.Invoke(Owner, EventArgs.Empty);
			}
		}

		readonly Context context;
		readonly Window window;
		bool created;
		bool showing;
		IDialogInterfaceOnCancelListener cancelListener;
		IDialogInterfaceOnDismissListener dismissListener;
		IDialogInterfaceOnShowListener showListener;
		Listeners events;
		internal string TitleText;
		internal bool IsCancelable = true;

		public Dialog(Context context) : this(context, 0)
		{
		}

		public Dialog(Context context, int themeResId)
		{
			this.context = context;
			window = new Window(context);
		}

		protected Dialog(Context context, bool cancelable, IDialogInterfaceOnCancelListener cancelListener) : this(context, 0)
		{
			IsCancelable = cancelable;
			this.cancelListener = cancelListener;
		}

		public Context Context
		{
			get { return context; }
		}

		public Window Window
		{
			get { return window; }
		}

		public bool IsShowing
		{
			get { return showing; }
		}

		public Activity OwnerActivity { get; set; }

		internal Activity Owner
		{
			get { return OwnerActivity ?? Phone.ActivityOf(context); }
		}

		public LayoutInflater LayoutInflater
		{
			get { return LayoutInflater.From(context); }
		}

		public void SetTitle(string title)
		{
			TitleText = title;
		}

		public void SetTitle(int titleId)
		{
			TitleText = context.Resources.GetString(titleId);
		}

		public void SetTitle(Java.Lang.ICharSequence title)
		{
			TitleText = title?.ToString();
		}

		public void SetCancelable(bool flag)
		{
			IsCancelable = flag;
		}

		public void SetCanceledOnTouchOutside(bool cancel)
		{
		}

		public void SetContentView(int layoutResID)
		{
			window.Content.RemoveAllViews();
			LayoutInflater.Inflate(layoutResID, window.Content, true);
		}

		public void SetContentView(View view)
		{
			window.SetContentView(view);
		}

		public View FindViewById(int id)
		{
			return window.FindViewById(id);
		}

		public T FindViewById<T>(int id) where T : View
		{
			return window.FindViewById<T>(id);
		}

		/// <summary>The view set as the dialog's content, or null.</summary>
		internal View ContentView
		{
			get { return window.Content.GetChildAt(0); }
		}

		internal Window DialogWindow
		{
			get { return window; }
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
			Activity owner = Owner;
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
			if (showListener != null)
			{
				IDialogInterfaceOnShowListener listener = showListener;
				Phone.Post(() => listener.OnShow(this));
			}
		}

		public void Hide()
		{
			window.Showing = false;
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

		public void SetOnDismissListener(IDialogInterfaceOnDismissListener listener)
		{
			dismissListener = listener;
		}

		public void SetOnShowListener(IDialogInterfaceOnShowListener listener)
		{
			showListener = listener;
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

		public event EventHandler CancelEvent
		{
			add
			{
				Events.Cancel += value;
				cancelListener = Events;
			}
			remove { Events.Cancel -= value; }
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

		public event EventHandler ShowEvent
		{
			add
			{
				Events.Show += value;
				showListener = Events;
			}
			remove { Events.Show -= value; }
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
		public string[] Items;
		public EventHandler<DialogClickEventArgs> ItemHandler;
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

		public void ChooseItem(Dialog dialog, int index)
		{
			ItemHandler?.Invoke(dialog, new DialogClickEventArgs(index));
			dialog.Dismiss();
		}
	}

	public class AlertDialog : Dialog
	{
		internal readonly AlertController Controller = new AlertController();

		protected internal AlertDialog(Context context) : base(context)
		{
		}

		protected internal AlertDialog(Context context, int themeResId) : base(context, themeResId)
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

		public void SetMessage(Java.Lang.ICharSequence message)
		{
			Controller.Message = message?.ToString();
		}

		public void SetView(View view)
		{
			Controller.View = view;
		}

		public void SetIcon(int resId)
		{
		}

		public void SetIcon(Drawable icon)
		{
		}

		public void SetButton(int whichButton, string text, EventHandler<DialogClickEventArgs> handler)
		{
			Controller.Buttons[(DialogButtonType)whichButton] = Tuple.Create(text, handler);
		}

		public void SetButton(string text, EventHandler<DialogClickEventArgs> handler)
		{
			SetButton((int)DialogButtonType.Positive, text, handler);
		}

		public void SetButton2(string text, EventHandler<DialogClickEventArgs> handler)
		{
			SetButton((int)DialogButtonType.Negative, text, handler);
		}

		public Button GetButton(int whichButton)
		{
			Tuple<string, EventHandler<DialogClickEventArgs>> button;
			if (!Controller.Buttons.TryGetValue((DialogButtonType)whichButton, out button))
			{
				return null;
			}
			var view = new Button(Context) { Text = button.Item1 };
			view.Click += (s, e) => Controller.Press(this, (DialogButtonType)whichButton);
			return view;
		}

		public class Builder : Java.Lang.Object
		{
			readonly Context context;
			readonly int theme;
			readonly AlertController p = new AlertController();
			string title;
			bool cancelable = true;
			IDialogInterfaceOnCancelListener cancelListener;
			IDialogInterfaceOnDismissListener dismissListener;

			public Builder(Context context) : this(context, 0)
			{
			}

			public Builder(Context context, int themeResId)
			{
				this.context = context;
				theme = themeResId;
			}

			public Context Context
			{
				get { return context; }
			}

			public Builder SetTitle(string title)
			{
				this.title = title;
				return this;
			}

			public Builder SetTitle(int titleId)
			{
				return SetTitle(context.Resources.GetString(titleId));
			}

			public Builder SetTitle(Java.Lang.ICharSequence title)
			{
				return SetTitle(title?.ToString());
			}

			public Builder SetMessage(string message)
			{
				p.Message = message;
				return this;
			}

			public Builder SetMessage(int messageId)
			{
				return SetMessage(context.Resources.GetString(messageId));
			}

			public Builder SetMessage(Java.Lang.ICharSequence message)
			{
				return SetMessage(message?.ToString());
			}

			public Builder SetIcon(int iconId)
			{
				return this;
			}

			public Builder SetIcon(Drawable icon)
			{
				return this;
			}

			public Builder SetView(View view)
			{
				p.View = view;
				return this;
			}

			public Builder SetView(int layoutResId)
			{
				p.View = LayoutInflater.From(context).Inflate(layoutResId, null);
				return this;
			}

			Builder Button(DialogButtonType which, string text, EventHandler<DialogClickEventArgs> handler)
			{
				p.Buttons[which] = Tuple.Create(text, handler);
				return this;
			}

			public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
			{
				return Button(DialogButtonType.Positive, text, handler);
			}

			public Builder SetPositiveButton(int textId, EventHandler<DialogClickEventArgs> handler)
			{
				return Button(DialogButtonType.Positive, context.Resources.GetString(textId), handler);
			}

			public Builder SetPositiveButton(string text, IDialogInterfaceOnClickListener listener)
			{
				return Button(DialogButtonType.Positive, text, AlertController.Wrap(listener));
			}

			public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler)
			{
				return Button(DialogButtonType.Negative, text, handler);
			}

			public Builder SetNegativeButton(int textId, EventHandler<DialogClickEventArgs> handler)
			{
				return Button(DialogButtonType.Negative, context.Resources.GetString(textId), handler);
			}

			public Builder SetNegativeButton(string text, IDialogInterfaceOnClickListener listener)
			{
				return Button(DialogButtonType.Negative, text, AlertController.Wrap(listener));
			}

			public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler)
			{
				return Button(DialogButtonType.Neutral, text, handler);
			}

			public Builder SetNeutralButton(int textId, EventHandler<DialogClickEventArgs> handler)
			{
				return Button(DialogButtonType.Neutral, context.Resources.GetString(textId), handler);
			}

			public Builder SetNeutralButton(string text, IDialogInterfaceOnClickListener listener)
			{
				return Button(DialogButtonType.Neutral, text, AlertController.Wrap(listener));
			}

			public Builder SetItems(string[] items, EventHandler<DialogClickEventArgs> handler)
			{
				p.Items = items;
				p.ItemHandler = handler;
				return this;
			}

			public Builder SetItems(int itemsId, EventHandler<DialogClickEventArgs> handler)
			{
				return SetItems(context.Resources.GetStringArray(itemsId), handler);
			}

			public Builder SetCancelable(bool cancelable)
			{
				this.cancelable = cancelable;
				return this;
			}

			public Builder SetOnCancelListener(IDialogInterfaceOnCancelListener listener)
			{
				cancelListener = listener;
				return this;
			}

			public Builder SetOnDismissListener(IDialogInterfaceOnDismissListener listener)
			{
				dismissListener = listener;
				return this;
			}

			public AlertDialog Create()
			{
				var dialog = new AlertDialog(context, theme);
				dialog.SetTitle(title);
				dialog.Controller.Message = p.Message;
				dialog.Controller.View = p.View;
				dialog.Controller.Items = p.Items;
				dialog.Controller.ItemHandler = p.ItemHandler;
				foreach (var button in p.Buttons)
				{
					dialog.Controller.Buttons[button.Key] = button.Value;
				}
				dialog.SetCancelable(cancelable);
				if (cancelListener != null)
				{
					dialog.SetOnCancelListener(cancelListener);
				}
				if (dismissListener != null)
				{
					dialog.SetOnDismissListener(dismissListener);
				}
				return dialog;
			}

			public AlertDialog Show()
			{
				AlertDialog dialog = Create();
				dialog.Show();
				return dialog;
			}
		}
	}

	public enum ProgressDialogStyle
	{
		Spinner = 0,
		Horizontal = 1,
	}

	public class ProgressDialog : AlertDialog
	{
		public ProgressDialog(Context context) : base(context)
		{
			Controller.Progress = true;
		}

		public ProgressDialog(Context context, int theme) : base(context, theme)
		{
			Controller.Progress = true;
		}

		public bool Indeterminate { get; set; } = true;
		public int Max { get; set; } = 100;
		public int Progress { get; set; }

		public void SetProgressStyle(ProgressDialogStyle style)
		{
		}

		public static ProgressDialog Show(Context context, string title, string message)
		{
			return Show(context, title, message, false, false, null);
		}

		public static ProgressDialog Show(Context context, string title, string message, bool indeterminate)
		{
			return Show(context, title, message, indeterminate, false, null);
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
			dialog.Indeterminate = indeterminate;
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
		void Cancel();
		void Dismiss();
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
