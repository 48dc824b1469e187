// Stand-in for the Android platform: Android.Views (views, view groups, inflation, menus, windows, input).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;

namespace Android.Views
{
	public enum ViewStates
	{
		Visible = 0,
		Invisible = 4,
		Gone = 8,
	}

	public interface IViewParent : IJavaObject
	{
	}

	/// <summary>
	/// A node of a window's view tree. Attributes of a layout element (id, visibility, enabled,
	/// clickable) are read in the (Context, IAttributeSet) constructor, as inflation calls it.
	/// </summary>
	public class View : Java.Lang.Object
	{
		public interface IOnClickListener : IJavaObject
		{
			void OnClick(View v);
		}

		public interface IOnLongClickListener : IJavaObject
		{
			bool OnLongClick(View v);
		}

		public interface IOnCreateContextMenuListener : IJavaObject
		{
			void OnCreateContextMenu(IContextMenu menu, View v, IContextMenuContextMenuInfo menuInfo);
		}

		sealed class ClickDispatcher : Java.Lang.Object, IOnClickListener
		{
			public EventHandler Handlers;
			public void OnClick(View v)
			{
				Handlers?.Invoke(v, EventArgs.Empty);
			}
		}

		ViewStates visibility;
		bool enabled = true;
		IOnClickListener clickListener;
		IOnLongClickListener longClickListener;
		ViewTreeObserver observer;
		internal IOnCreateContextMenuListener ContextMenuListener;

		public View(Context context)
		{
			Context = context;
		}

		public View(Context context, IAttributeSet attrs) : this(context)
		{
			if (attrs == null)
			{
				return;
			}
			string id = attrs.GetAttributeValue(AttributeSet.AndroidNs, "id");
			if (id != null)
			{
				Id = AppResources.IdOf(id);
			}
			switch (attrs.GetAttributeValue(AttributeSet.AndroidNs, "visibility"))
			{
				case "gone":
					visibility = ViewStates.Gone;
					break;
				case "invisible":
					visibility = ViewStates.Invisible;
					break;
			}
			enabled = attrs.GetAttributeBooleanValue(AttributeSet.AndroidNs, "enabled", true);
			Clickable = attrs.GetAttributeBooleanValue(AttributeSet.AndroidNs, "clickable", Clickable);
			LongClickable = attrs.GetAttributeBooleanValue(AttributeSet.AndroidNs, "longClickable", LongClickable);
			Focusable = attrs.GetAttributeBooleanValue(AttributeSet.AndroidNs, "focusable", Focusable);
			string tag = attrs.GetAttributeValue(AttributeSet.AndroidNs, "tag");
			if (tag != null)
			{
				Tag = AppResources.ResolveText(tag);
			}
		}

		protected View(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		public Context Context { get; private set; }

		public virtual Resources Resources
		{
			get { return Context?.Resources ?? Resources.App; }
		}

		public int Id { get; set; } = -1;

		public Java.Lang.Object Tag { get; set; }

		public IViewParent Parent { get; internal set; }

		public View RootView
		{
			get
			{
				View view = this;
				while (view.Parent is View parent)
				{
					view = parent;
				}
				return view;
			}
		}

		public virtual ViewStates Visibility
		{
			get { return visibility; }
			set
			{
				if (visibility != value)
				{
					visibility = value;
					RequestLayout();
				}
			}
		}

		public virtual bool Enabled
		{
			get { return enabled; }
			set { enabled = value; }
		}

		public bool Clickable { get; set; }
		public bool LongClickable { get; set; }
		public bool Focusable { get; set; }

		public int Width { get; protected set; }
		public int Height { get; protected set; }
		public int Left { get; protected set; }
		public int Top { get; protected set; }
		public float Alpha { get; set; } = 1f;
		public float TranslationX { get; set; }
		public float ScaleX { get; set; } = 1f;
		public float ScaleY { get; set; } = 1f;

		/// <summary>The phone draws no background, but the resource must exist, as on a device.</summary>
		public void SetBackgroundResource(int resid)
		{
			if (resid != 0)
			{
				Resources.GetDrawable(resid);
			}
		}

		/// <summary>
		/// Empty in this stub, while Android sets the view's background to the given color.
		/// </summary>
		public virtual void SetBackgroundColor(Color color)
		{
		}

		public ViewTreeObserver ViewTreeObserver
		{
			get
			{
				if (observer == null)
				{
					observer = new ViewTreeObserver();
				}
				return observer;
			}
		}

		internal ViewTreeObserver ObserverIfAny
		{
			get { return observer; }
		}

		/// <summary>The window this view is attached to, or null.</summary>
		internal Window AttachedWindow
		{
			get { return (RootView as Window.DecorFrame)?.Window; }
		}

		public IBinder WindowToken
		{
			get { return AttachedWindow?.Token; }
		}

		public bool IsAttachedToWindow
		{
			get { return AttachedWindow != null; }
		}

		#region Listeners and events

		public void SetOnClickListener(IOnClickListener l)
		{
			// A null listener leaves Clickable as it was in this stub, while Android makes the
			// view clickable even for null.
			Clickable = Clickable || l != null;
			clickListener = l;
		}

		public void SetOnLongClickListener(IOnLongClickListener l)
		{
			// A null listener also leaves LongClickable unchanged here, where Android sets it
			// anyway.
			LongClickable = LongClickable || l != null;
			longClickListener = l;
		}

		public void SetOnCreateContextMenuListener(IOnCreateContextMenuListener l)
		{
			LongClickable = true;
			ContextMenuListener = l;
		}

		public event EventHandler Click
		{
			add
			{
				var dispatcher = clickListener as ClickDispatcher;
				if (dispatcher == null)
				{
					dispatcher = new ClickDispatcher();
					SetOnClickListener(dispatcher);
				}
				dispatcher.Handlers += value;
			}
			remove
			{
				if (clickListener is ClickDispatcher dispatcher)
				{
					dispatcher.Handlers -= value;
				}
			}
		}

		/// <summary>Calls the click listener; true if there was one.</summary>
		public virtual bool PerformClick()
		{
			if (clickListener == null)
			{
				return false;
			}
			clickListener.OnClick(this);
			return true;
		}

		internal bool HasLongClickListener
		{
			get { return longClickListener != null; }
		}

		/// <summary>The long-click listener first; if it doesn't consume the click, the context menu.</summary>
		public virtual bool PerformLongClick()
		{
			if (longClickListener != null && longClickListener.OnLongClick(this))
			{
				return true;
			}
			return ShowContextMenu();
		}

		public bool ShowContextMenu()
		{
			return ShowContextMenuForChild(this);
		}

		public virtual bool ShowContextMenuForChild(View originalView)
		{
			return Phone.ShowContextMenu(this, ContextMenuInfo);
		}

		protected virtual IContextMenuContextMenuInfo ContextMenuInfo
		{
			get { return null; }
		}

		/// <summary>Asks this view's listener and then its parents' to fill the context menu.</summary>
		internal void CreateContextMenu(IContextMenu menu, IContextMenuContextMenuInfo menuInfo)
		{
			OnCreateContextMenu(menu);
			ContextMenuListener?.OnCreateContextMenu(menu, this, menuInfo);
			(Parent as View)?.CreateContextMenu(menu, menuInfo);
		}

		protected virtual void OnCreateContextMenu(IContextMenu menu)
		{
		}

		public virtual bool DispatchTouchEvent(MotionEvent e)
		{
			return OnTouchEvent(e);
		}

		public virtual bool OnTouchEvent(MotionEvent e)
		{
			// This only reports whether the view takes touches. Unlike Android, no press state or
			// click follows from the event here.
			return Clickable || LongClickable;
		}

		#endregion

		#region Focus

		public bool HasFocus
		{
			get
			{
				View focused = AttachedWindow?.FocusedView;
				for (View view = focused; view != null; view = view.Parent as View)
				{
					if (view == this)
					{
						return true;
					}
				}
				return false;
			}
		}

		public bool RequestFocus()
		{
			Window window = AttachedWindow;
			if (window == null || Visibility != ViewStates.Visible)
			{
				return false;
			}
			window.SetFocus(this);
			return true;
		}

		#endregion

		#region Tree

		public View FindViewById(int id)
		{
			return FindViewTraversal(id);
		}

		public T FindViewById<T>(int id) where T : View
		{
			View view = FindViewTraversal(id);
			if (view == null)
			{
				return null;
			}
			if (!(view is T))
			{
				throw new InvalidCastException("Unable to convert instance of type '" + view.GetType().FullName + "' to type '" + typeof(T).FullName + "'.");
			}
			return (T)view;
		}

		internal virtual View FindViewTraversal(int id)
		{
			return id == Id ? this : null;
		}

		#endregion

		#region Drawing and layout

		/// <summary>Marks the window for a layout pass (lists rebind, global layout listeners run).</summary>
		public virtual void RequestLayout()
		{
			AttachedWindow?.ScheduleTraversal();
		}

		/// <summary>
		/// Empty in this stub, while Android schedules a redraw.
		/// </summary>
		public void Invalidate()
		{
		}

		public void RefreshDrawableState()
		{
		}

		protected virtual void OnDraw(Canvas canvas)
		{
		}

		protected virtual void OnAttachedToWindow()
		{
		}

		protected virtual void OnDetachedFromWindow()
		{
		}

		internal virtual void DispatchAttached(bool attached)
		{
			if (attached)
			{
				OnAttachedToWindow();
			}
			else
			{
				OnDetachedFromWindow();
			}
		}

		/// <summary>Work a layout pass does for this view (lists bind rows, pagers add pages).</summary>
		internal virtual void Layout()
		{
		}

		#endregion
	}

	public class ViewGroup : View, IViewParent
	{
		readonly List<View> children = new List<View>();

		public ViewGroup(Context context) : base(context)
		{
		}

		public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		protected ViewGroup(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		public int ChildCount
		{
			get { return children.Count; }
		}

		public View GetChildAt(int index)
		{
			return index >= 0 && index < children.Count ? children[index] : null;
		}

		public int IndexOfChild(View child)
		{
			return children.IndexOf(child);
		}

		internal IList<View> Children
		{
			get { return children; }
		}

		public virtual void AddView(View child)
		{
			AddView(child, -1);
		}

		public virtual void AddView(View child, int index)
		{
			if (child.Parent != null)
			{
				// This stub throws InvalidOperationException, where Android throws
				// IllegalStateException with this message.
				throw new InvalidOperationException("The specified child already has a parent. You must call removeView() on the child's parent first.");
			}
			// An index past the end appends here. Android throws IndexOutOfBoundsException for it
			// and appends only for a negative index.
			if (index < 0 || index > children.Count)
			{
				index = children.Count;
			}
			children.Insert(index, child);
			child.Parent = this;
			if (IsAttachedToWindow)
			{
				child.DispatchAttached(true);
			}
			RequestLayout();
		}

		public virtual void RemoveView(View view)
		{
			int index = children.IndexOf(view);
			if (index >= 0)
			{
				RemoveViewAt(index);
			}
		}

		public virtual void RemoveViewAt(int index)
		{
			View child = children[index];
			bool attached = IsAttachedToWindow;
			Window window = AttachedWindow;
			if (window != null && child.HasFocus)
			{
				window.SetFocus(null);
			}
			RequestLayout();
			children.RemoveAt(index);
			child.Parent = null;
			if (attached)
			{
				child.DispatchAttached(false);
			}
		}

		public virtual void RemoveAllViews()
		{
			while (children.Count > 0)
			{
				RemoveViewAt(children.Count - 1);
			}
		}

		public virtual bool OnInterceptTouchEvent(MotionEvent ev)
		{
			return false;
		}

		internal override View FindViewTraversal(int id)
		{
			if (id == Id)
			{
				return this;
			}
			foreach (View child in children.ToList())
			{
				View found = child.FindViewTraversal(id);
				if (found != null)
				{
					return found;
				}
			}
			return null;
		}

		internal override void DispatchAttached(bool attached)
		{
			base.DispatchAttached(attached);
			foreach (View child in children.ToList())
			{
				child.DispatchAttached(attached);
			}
		}

		/// <summary>The children the screen shows (a pager shows only its current page).</summary>
		internal virtual IEnumerable<View> ShownChildren
		{
			get { return children.Where(c => c.Visibility == ViewStates.Visible); }
		}
	}

	public class ViewTreeObserver : Java.Lang.Object
	{
		public interface IOnGlobalLayoutListener : IJavaObject
		{
			void OnGlobalLayout();
		}

		readonly List<IOnGlobalLayoutListener> listeners = new List<IOnGlobalLayoutListener>();

		internal ViewTreeObserver()
		{
		}

		public void AddOnGlobalLayoutListener(IOnGlobalLayoutListener listener)
		{
			listeners.Add(listener);
		}

		public void RemoveGlobalOnLayoutListener(IOnGlobalLayoutListener victim)
		{
			listeners.Remove(victim);
		}

		internal void DispatchOnGlobalLayout()
		{
			foreach (IOnGlobalLayoutListener listener in listeners.ToList())
			{
				listener.OnGlobalLayout();
			}
		}
	}

	/// <summary>
	/// Creates views from the app's layout resources (Resources/layout/*.xml next to the app
	/// assembly), mapping element names to view classes and @+id names to Resource.Id values.
	/// </summary>
	public class LayoutInflater : Java.Lang.Object
	{
		internal LayoutInflater(Context context)
		{
			Context = context;
		}

		public Context Context { get; }

		public static LayoutInflater From(Context context)
		{
			// Each call gives a new inflater here, while Android returns the context's layout
			// inflater service.
			return new LayoutInflater(context);
		}

		public View Inflate(int resource, ViewGroup root)
		{
			return Inflate(resource, root, root != null);
		}

		public View Inflate(int resource, ViewGroup root, bool attachToRoot)
		{
			return LayoutXml.Inflate(Context, resource, root, attachToRoot);
		}
	}

	public enum MotionEventActions
	{
		Down = 0,
		Outside = 4,
	}

	public class MotionEvent : Java.Lang.Object
	{
		internal MotionEvent(MotionEventActions action)
		{
			Action = action;
		}

		public MotionEventActions Action { get; }

		/// <summary>
		/// Only the action is kept. The times, coordinates and meta state are ignored, while
		/// Android records them in the event.
		/// </summary>
		public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, int metaState)
		{
			return new MotionEvent(action);
		}
	}

	public enum Keycode
	{
		Back = 4,
	}

	public class KeyEvent : Java.Lang.Object
	{
	}

	[Flags]
	public enum WindowManagerFlags
	{
		NotTouchModal = 0x20,
		WatchOutsideTouch = 0x40000,
	}

	[Flags]
	public enum SoftInput
	{
		StateVisible = 4,
	}

	/// <summary>
	/// One window: an activity's or a dialog's. It holds the decor view (the root of the view tree)
	/// and the focused view, and schedules layout passes on the main thread.
	/// </summary>
	public class Window : Java.Lang.Object
	{
		internal sealed class DecorFrame : Android.Widget.FrameLayout
		{
			public DecorFrame(Context context, Window window) : base(context)
			{
				Window = window;
			}

			public Window Window { get; }
		}

		internal sealed class WindowToken : Java.Lang.Object, IBinder
		{
		}

		bool traversalScheduled;

		internal Window(Context context)
		{
			Decor = new DecorFrame(context, this);
			Content = new Android.Widget.FrameLayout(context) { Id = Android.Resource.Id.Content };
			Decor.AddView(Content);
		}

		internal DecorFrame Decor { get; }
		internal Android.Widget.FrameLayout Content { get; }
		internal IBinder Token { get; } = new WindowToken();
		internal View FocusedView { get; private set; }

		/// <summary>Set while the window is on screen; layout passes run only then.</summary>
		internal bool Showing { get; set; }

		/// <summary>Window flags change nothing the phone shows.</summary>
		public void SetFlags(WindowManagerFlags flags, WindowManagerFlags mask)
		{
		}

		/// <summary>The phone has no on-screen keyboard to adjust for.</summary>
		public void SetSoftInputMode(SoftInput mode)
		{
		}

		public View FindViewById(int id)
		{
			return Decor.FindViewById(id);
		}

		public T FindViewById<T>(int id) where T : View
		{
			return Decor.FindViewById<T>(id);
		}

		internal void SetContentView(View view)
		{
			Content.RemoveAllViews();
			Content.AddView(view);
		}

		internal void SetFocus(View view)
		{
			FocusedView = view;
		}

		internal void ScheduleTraversal()
		{
			if (traversalScheduled)
			{
				return;
			}
			traversalScheduled = true;
			Phone.Post(() =>
			{
				traversalScheduled = false;
				if (Showing)
				{
					PerformTraversal();
				}
			});
		}

		/// <summary>The layout pass: each view does its layout work, then global layout listeners run.</summary>
		internal void PerformTraversal()
		{
			LayoutTree(Decor);
			DispatchGlobalLayout(Decor);
		}

		static void LayoutTree(View view)
		{
			view.Layout();
			if (view is ViewGroup group)
			{
				foreach (View child in group.Children.ToList())
				{
					LayoutTree(child);
				}
			}
		}

		static void DispatchGlobalLayout(View view)
		{
			view.ObserverIfAny?.DispatchOnGlobalLayout();
			if (view is ViewGroup group)
			{
				foreach (View child in group.Children.ToList())
				{
					DispatchGlobalLayout(child);
				}
			}
		}
	}

	#region Menus

	public interface IContextMenuContextMenuInfo : IJavaObject
	{
	}

	public interface IMenuItem : IJavaObject
	{
		int ItemId { get; }
		IContextMenuContextMenuInfo MenuInfo { get; }
		View ActionView { get; }
		IMenuItem SetVisible(bool visible);
		IMenuItem SetEnabled(bool enabled);
		IMenuItem SetChecked(bool @checked);
		IMenuItem SetCheckable(bool checkable);
		IMenuItem SetActionView(View view);
		IMenuItem SetActionView(int resId);
	}

	public interface IMenu : IJavaObject
	{
		IMenuItem Add(int groupId, int itemId, int order, string title);
		ISubMenu AddSubMenu(int groupId, int itemId, int order, string title);
		IMenuItem FindItem(int id);
	}

	public interface ISubMenu : IMenu
	{
		IMenuItem Item { get; }
	}

	public interface IContextMenu : IMenu
	{
	}

	/// <summary>Options, context and sub menus: ordered items with state.</summary>
	internal class Menu : Java.Lang.Object, IContextMenu, ISubMenu
	{
		internal readonly List<MenuItem> Items = new List<MenuItem>();
		internal IContextMenuContextMenuInfo Info;
		internal MenuItem Owner;

		public IMenuItem Item
		{
			get { return Owner; }
		}

		public IMenuItem Add(int groupId, int itemId, int order, string title)
		{
			var item = new MenuItem(this, itemId, order, title);
			int index = Items.FindIndex(i => i.Order > order);
			Items.Insert(index < 0 ? Items.Count : index, item);
			return item;
		}

		public ISubMenu AddSubMenu(int groupId, int itemId, int order, string title)
		{
			var item = (MenuItem)Add(groupId, itemId, order, title);
			item.Sub = new Menu { Owner = item, Info = Info };
			return item.Sub;
		}

		public IMenuItem FindItem(int id)
		{
			foreach (MenuItem item in Items)
			{
				if (item.ItemId == id)
				{
					return item;
				}
				IMenuItem inSub = item.Sub?.FindItem(id);
				if (inSub != null)
				{
					return inSub;
				}
			}
			return null;
		}

		public bool HasVisibleItems
		{
			get { return Items.Any(i => i.IsVisible); }
		}
	}

	internal sealed class MenuItem : Java.Lang.Object, IMenuItem
	{
		readonly Menu menu;
		string title;

		public MenuItem(Menu menu, int itemId, int order, string title)
		{
			this.menu = menu;
			ItemId = itemId;
			Order = order;
			this.title = title;
		}

		internal Menu Sub;

		public int ItemId { get; }
		public int Order { get; }
		public bool IsVisible { get; private set; } = true;
		public bool IsEnabled { get; private set; } = true;
		public bool IsChecked { get; private set; }
		public bool IsCheckable { get; private set; }
		public View ActionView { get; private set; }

		public string Title
		{
			get { return title; }
		}

		public bool HasSubMenu
		{
			get { return Sub != null; }
		}

		public IContextMenuContextMenuInfo MenuInfo
		{
			get { return menu.Info; }
		}

		public IMenuItem SetVisible(bool visible)
		{
			IsVisible = visible;
			return this;
		}

		public IMenuItem SetEnabled(bool enabled)
		{
			IsEnabled = enabled;
			return this;
		}

		public IMenuItem SetChecked(bool @checked)
		{
			IsChecked = @checked;
			return this;
		}

		public IMenuItem SetCheckable(bool checkable)
		{
			IsCheckable = checkable;
			return this;
		}

		public IMenuItem SetActionView(View view)
		{
			ActionView = view;
			return this;
		}

		public IMenuItem SetActionView(int resId)
		{
			ActionView = LayoutInflater.From(Phone.MenuContext).Inflate(resId, null);
			return this;
		}
	}

	/// <summary>Fills a menu from the app's Resources/menu/*.xml.</summary>
	public class MenuInflater : Java.Lang.Object
	{
		readonly Context context;

		public MenuInflater(Context context)
		{
			this.context = context;
		}

		public void Inflate(int menuRes, IMenu menu)
		{
			LayoutXml.InflateMenu(context, menuRes, menu);
		}
	}

	#endregion
}

namespace Android.Views.InputMethods
{
	public enum ImeAction
	{
		ImeNull = 0,
		Unspecified = 0,
		None = 1,
		Go = 2,
		Search = 3,
		Send = 4,
		Next = 5,
		Done = 6,
		Previous = 7,
		ImeMaskAction = 255,
		ImeFlagNoExtractUi = 0x10000000,
		ImeFlagNoFullscreen = 0x2000000,
	}

	[Flags]
	public enum HideSoftInputFlags
	{
		None = 0,
	}

	/// <summary>The phone has no on-screen keyboard; these calls only report success.</summary>
	public sealed class InputMethodManager : Java.Lang.Object
	{
		internal InputMethodManager()
		{
		}

		public bool HideSoftInputFromWindow(Android.OS.IBinder windowToken, HideSoftInputFlags flags)
		{
			return windowToken != null;
		}
	}
}

namespace Android.Views.Animations
{
	internal static class NamespaceMarker
	{
	}
}
