// Stand-in for the Android platform: Android.Views (views, view groups, inflation, menus, windows, input).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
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

		public interface IOnTouchListener : IJavaObject
		{
			bool OnTouch(View v, MotionEvent e);
		}

		public interface IOnCreateContextMenuListener : IJavaObject
		{
			void OnCreateContextMenu(IContextMenu menu, View v, IContextMenuContextMenuInfo menuInfo);
		}

		public interface IOnFocusChangeListener : IJavaObject
		{
			void OnFocusChange(View v, bool hasFocus);
		}

		public class LongClickEventArgs : EventArgs
		{
			public LongClickEventArgs(bool handled)
			{
				Handled = handled;
			}

			public bool Handled { get; set; }
		}

		public class TouchEventArgs : EventArgs
		{
			public TouchEventArgs(bool handled, MotionEvent e)
			{
				Handled = handled;
				Event = e;
			}

			public bool Handled { get; set; }
			public MotionEvent Event { get; }
		}

		public class FocusChangeEventArgs : EventArgs
		{
			public FocusChangeEventArgs(bool hasFocus)
			{
				HasFocus = hasFocus;
			}

			public bool HasFocus { get; }
		}

		sealed class ClickDispatcher : Java.Lang.Object, IOnClickListener
		{
			public EventHandler Handlers;
			public void OnClick(View v)
			{
				Handlers?.Invoke(v, EventArgs.Empty);
			}
		}

		sealed class LongClickDispatcher : Java.Lang.Object, IOnLongClickListener
		{
			public EventHandler<LongClickEventArgs> Handlers;
			public bool OnLongClick(View v)
			{
				var args = new LongClickEventArgs(true);
				Handlers?.Invoke(v, args);
				return args.Handled;
			}
		}

		sealed class TouchDispatcher : Java.Lang.Object, IOnTouchListener
		{
			public EventHandler<TouchEventArgs> Handlers;
			public bool OnTouch(View v, MotionEvent e)
			{
				var args = new TouchEventArgs(true, e);
				Handlers?.Invoke(v, args);
				return args.Handled;
			}
		}

		sealed class FocusDispatcher : Java.Lang.Object, IOnFocusChangeListener
		{
			public EventHandler<FocusChangeEventArgs> Handlers;
			public void OnFocusChange(View v, bool hasFocus)
			{
				Handlers?.Invoke(v, new FocusChangeEventArgs(hasFocus));
			}
		}

		ViewStates visibility;
		bool enabled = true;
		IOnClickListener clickListener;
		IOnLongClickListener longClickListener;
		IOnTouchListener touchListener;
		IOnFocusChangeListener focusListener;
		ViewTreeObserver observer;
		Dictionary<int, Java.Lang.Object> keyedTags;
		internal IOnCreateContextMenuListener ContextMenuListener;
		internal Drawable BackgroundDrawable;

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
			string description = attrs.GetAttributeValue(AttributeSet.AndroidNs, "contentDescription");
			if (description != null)
			{
				ContentDescription = AppResources.ResolveText(description);
			}
		}

		public View(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs)
		{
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

		public Java.Lang.Object GetTag(int key)
		{
			Java.Lang.Object value = null;
			keyedTags?.TryGetValue(key, out value);
			return value;
		}

		public void SetTag(int key, Java.Lang.Object tag)
		{
			if (keyedTags == null)
			{
				keyedTags = new Dictionary<int, Java.Lang.Object>();
			}
			keyedTags[key] = tag;
		}

		public string ContentDescription { get; set; }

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

		/// <summary>True when this view and all its ancestors are visible.</summary>
		public bool IsShown
		{
			get
			{
				View view = this;
				while (view != null)
				{
					if (view.visibility != ViewStates.Visible)
					{
						return false;
					}
					view = view.Parent as View;
				}
				return true;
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
		public bool FocusableInTouchMode { get; set; }
		public virtual bool Selected { get; set; }
		public bool Activated { get; set; }
		public bool Pressed { get; set; }
		public bool SoundEffectsEnabled { get; set; } = true;
		public bool HapticFeedbackEnabled { get; set; } = true;
		public bool KeepScreenOn { get; set; }

		public int Width { get; protected set; }
		public int Height { get; protected set; }
		public int Left { get; protected set; }
		public int Top { get; protected set; }
		public int Right { get; protected set; }
		public int Bottom { get; protected set; }
		public int MeasuredWidth { get; protected set; }
		public int MeasuredHeight { get; protected set; }
		public int PaddingLeft { get; private set; }
		public int PaddingTop { get; private set; }
		public int PaddingRight { get; private set; }
		public int PaddingBottom { get; private set; }
		public float Alpha { get; set; } = 1f;
		public float TranslationX { get; set; }
		public float TranslationY { get; set; }
		public float ScaleX { get; set; } = 1f;
		public float ScaleY { get; set; } = 1f;
		public float Rotation { get; set; }
		public float X { get; set; }
		public float Y { get; set; }
		public int ScrollX { get; set; }
		public int ScrollY { get; set; }
		public ViewGroup.LayoutParams LayoutParameters { get; set; }

		public void SetPadding(int left, int top, int right, int bottom)
		{
			PaddingLeft = left;
			PaddingTop = top;
			PaddingRight = right;
			PaddingBottom = bottom;
		}

		public Drawable Background
		{
			get { return BackgroundDrawable; }
			set { BackgroundDrawable = value; }
		}

		public void SetBackgroundResource(int resid)
		{
			BackgroundDrawable = resid == 0 ? null : Resources.GetDrawable(resid);
		}

		public virtual void SetBackgroundColor(Color color)
		{
			BackgroundDrawable = new ColorDrawable(color);
		}

		public void SetBackgroundDrawable(Drawable background)
		{
			BackgroundDrawable = background;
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

		public IBinder ApplicationWindowToken
		{
			get { return WindowToken; }
		}

		public bool IsAttachedToWindow
		{
			get { return AttachedWindow != null; }
		}

		public Handler Handler
		{
			get { return IsAttachedToWindow ? new Handler(Looper.MainLooper) : null; }
		}

		#region Listeners and events

		public void SetOnClickListener(IOnClickListener l)
		{
			Clickable = Clickable || l != null;
			clickListener = l;
		}

		public void SetOnLongClickListener(IOnLongClickListener l)
		{
			LongClickable = LongClickable || l != null;
			longClickListener = l;
		}

		public void SetOnTouchListener(IOnTouchListener l)
		{
			touchListener = l;
		}

		public void SetOnFocusChangeListener(IOnFocusChangeListener l)
		{
			focusListener = l;
		}

		public void SetOnCreateContextMenuListener(IOnCreateContextMenuListener l)
		{
			LongClickable = true;
			ContextMenuListener = l;
		}

		public IOnFocusChangeListener OnFocusChangeListener
		{
			get { return focusListener; }
			set { focusListener = value; }
		}

		public bool HasOnClickListeners
		{
			get { return clickListener != null; }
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

		public event EventHandler<LongClickEventArgs> LongClick
		{
			add
			{
				var dispatcher = longClickListener as LongClickDispatcher;
				if (dispatcher == null)
				{
					dispatcher = new LongClickDispatcher();
					SetOnLongClickListener(dispatcher);
				}
				dispatcher.Handlers += value;
			}
			remove
			{
				if (longClickListener is LongClickDispatcher dispatcher)
				{
					dispatcher.Handlers -= value;
				}
			}
		}

		public event EventHandler<TouchEventArgs> Touch
		{
			add
			{
				var dispatcher = touchListener as TouchDispatcher;
				if (dispatcher == null)
				{
					dispatcher = new TouchDispatcher();
					SetOnTouchListener(dispatcher);
				}
				dispatcher.Handlers += value;
			}
			remove
			{
				if (touchListener is TouchDispatcher dispatcher)
				{
					dispatcher.Handlers -= value;
				}
			}
		}

		public event EventHandler<FocusChangeEventArgs> FocusChange
		{
			add
			{
				var dispatcher = focusListener as FocusDispatcher;
				if (dispatcher == null)
				{
					dispatcher = new FocusDispatcher();
					focusListener = dispatcher;
				}
				dispatcher.Handlers += value;
			}
			remove
			{
				if (focusListener is FocusDispatcher dispatcher)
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

		internal bool HasClickListener
		{
			get { return clickListener != null; }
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
			if (touchListener != null && Enabled && touchListener.OnTouch(this, e))
			{
				return true;
			}
			return OnTouchEvent(e);
		}

		public virtual bool OnTouchEvent(MotionEvent e)
		{
			return Clickable || LongClickable;
		}

		#endregion

		#region Focus

		public bool IsFocused
		{
			get { return AttachedWindow?.FocusedView == this; }
		}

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

		public void ClearFocus()
		{
			Window window = AttachedWindow;
			if (window != null && window.FocusedView == this)
			{
				window.SetFocus(null);
			}
		}

		internal void DispatchFocusChange(bool hasFocus)
		{
			focusListener?.OnFocusChange(this, hasFocus);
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

		public View FindViewWithTag(Java.Lang.Object tag)
		{
			return FindViewWithTagTraversal(tag);
		}

		internal virtual View FindViewWithTagTraversal(Java.Lang.Object tag)
		{
			return tag != null && tag.Equals(Tag) ? this : null;
		}

		#endregion

		#region Drawing and layout

		/// <summary>Marks the window for a layout pass (lists rebind, global layout listeners run).</summary>
		public virtual void RequestLayout()
		{
			AttachedWindow?.ScheduleTraversal();
		}

		public void Invalidate()
		{
		}

		public void PostInvalidate()
		{
		}

		public void RefreshDrawableState()
		{
		}

		public void ForceLayout()
		{
		}

		protected virtual void OnDraw(Canvas canvas)
		{
		}

		public virtual void Draw(Canvas canvas)
		{
			OnDraw(canvas);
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

		public bool Post(Action action)
		{
			return new Handler(Looper.MainLooper).Post(action);
		}

		public bool PostDelayed(Action action, long delayMillis)
		{
			return new Handler(Looper.MainLooper).PostDelayed(action, delayMillis);
		}

		public void StartAnimation(Android.Views.Animations.Animation animation)
		{
		}

		public void ClearAnimation()
		{
		}

		public void GetLocationOnScreen(int[] location)
		{
			location[0] = Left;
			location[1] = Top;
		}

		public void GetLocationInWindow(int[] location)
		{
			location[0] = Left;
			location[1] = Top;
		}

		public void PerformHapticFeedback(FeedbackConstants feedbackConstant)
		{
		}

		#endregion

		public static class MeasureSpec
		{
			public static int GetSize(int measureSpec)
			{
				return measureSpec & 0x3fffffff;
			}

			public static int MakeMeasureSpec(int size, MeasureSpecMode mode)
			{
				return size | (int)mode;
			}
		}
	}

	public enum MeasureSpecMode
	{
		Unspecified = 0,
		Exactly = 0x40000000,
		AtMost = unchecked((int)0x80000000),
	}

	public enum FeedbackConstants
	{
		LongPress = 0,
		VirtualKey = 1,
		KeyboardTap = 3,
	}

	public class ViewGroup : View, IViewParent
	{
		readonly List<View> children = new List<View>();

		public class LayoutParams : Java.Lang.Object
		{
			public const int MatchParent = -1;
			public const int FillParent = -1;
			public const int WrapContent = -2;

			public LayoutParams(int width, int height)
			{
				Width = width;
				Height = height;
			}

			public LayoutParams(LayoutParams source) : this(source.Width, source.Height)
			{
			}

			public int Width { get; set; }
			public int Height { get; set; }
		}

		public class MarginLayoutParams : LayoutParams
		{
			public MarginLayoutParams(int width, int height) : base(width, height)
			{
			}

			public MarginLayoutParams(LayoutParams source) : base(source)
			{
			}

			public int LeftMargin { get; set; }
			public int TopMargin { get; set; }
			public int RightMargin { get; set; }
			public int BottomMargin { get; set; }

			public void SetMargins(int left, int top, int right, int bottom)
			{
				LeftMargin = left;
				TopMargin = top;
				RightMargin = right;
				BottomMargin = bottom;
			}
		}

		public ViewGroup(Context context) : base(context)
		{
		}

		public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs)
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
				throw new InvalidOperationException("The specified child already has a parent. You must call removeView() on the child's parent first.");
			}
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

		public virtual void AddView(View child, LayoutParams layoutParams)
		{
			child.LayoutParameters = layoutParams;
			AddView(child, -1);
		}

		public virtual void AddView(View child, int index, LayoutParams layoutParams)
		{
			child.LayoutParameters = layoutParams;
			AddView(child, index);
		}

		public virtual void AddView(View child, int width, int height)
		{
			AddView(child, new LayoutParams(width, height));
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

		public void RemoveAllViewsInLayout()
		{
			RemoveAllViews();
		}

		public virtual bool OnInterceptTouchEvent(MotionEvent ev)
		{
			return false;
		}

		public bool DescendantFocusability { get; set; }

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

		internal override View FindViewWithTagTraversal(Java.Lang.Object tag)
		{
			View self = base.FindViewWithTagTraversal(tag);
			if (self != null)
			{
				return self;
			}
			foreach (View child in children.ToList())
			{
				View found = child.FindViewWithTagTraversal(tag);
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

		sealed class GlobalLayoutDispatcher : Java.Lang.Object, IOnGlobalLayoutListener
		{
			public EventHandler Handlers;
			public void OnGlobalLayout()
			{
				Handlers?.Invoke(this, EventArgs.Empty);
			}
		}

		readonly List<IOnGlobalLayoutListener> listeners = new List<IOnGlobalLayoutListener>();
		GlobalLayoutDispatcher dispatcher;

		internal ViewTreeObserver()
		{
		}

		public bool IsAlive
		{
			get { return true; }
		}

		public void AddOnGlobalLayoutListener(IOnGlobalLayoutListener listener)
		{
			listeners.Add(listener);
		}

		public void RemoveOnGlobalLayoutListener(IOnGlobalLayoutListener victim)
		{
			listeners.Remove(victim);
		}

		public void RemoveGlobalOnLayoutListener(IOnGlobalLayoutListener victim)
		{
			listeners.Remove(victim);
		}

		public event EventHandler GlobalLayout
		{
			add
			{
				if (dispatcher == null)
				{
					dispatcher = new GlobalLayoutDispatcher();
					listeners.Add(dispatcher);
				}
				dispatcher.Handlers += value;
			}
			remove
			{
				if (dispatcher != null)
				{
					dispatcher.Handlers -= value;
				}
			}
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

		public LayoutInflater CloneInContext(Context newContext)
		{
			return new LayoutInflater(newContext);
		}
	}

	public enum MotionEventActions
	{
		Down = 0,
		Up = 1,
		Move = 2,
		Cancel = 3,
		Outside = 4,
		Mask = 255,
	}

	public class MotionEvent : Java.Lang.Object
	{
		internal MotionEvent(MotionEventActions action, float x, float y)
		{
			Action = action;
			RawX = x;
			RawY = y;
		}

		public MotionEventActions Action { get; }
		public MotionEventActions ActionMasked
		{
			get { return Action & MotionEventActions.Mask; }
		}
		public float RawX { get; }
		public float RawY { get; }
		public int PointerCount
		{
			get { return 1; }
		}

		public float GetX()
		{
			return RawX;
		}

		public float GetY()
		{
			return RawY;
		}

		public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, int metaState)
		{
			return new MotionEvent(action, x, y);
		}

		public void Recycle()
		{
		}
	}

	public enum Keycode
	{
		Unknown = 0,
		Back = 4,
		Enter = 66,
		Menu = 82,
		Search = 84,
	}

	public enum KeyEventActions
	{
		Down = 0,
		Up = 1,
	}

	public class KeyEvent : Java.Lang.Object
	{
		public KeyEvent(KeyEventActions action, Keycode code)
		{
			Action = action;
			KeyCode = code;
		}

		public KeyEventActions Action { get; }
		public Keycode KeyCode { get; }
	}

	[Flags]
	public enum WindowManagerFlags
	{
		DimBehind = 0x2,
		NotFocusable = 0x8,
		NotTouchModal = 0x20,
		KeepScreenOn = 0x80,
		Fullscreen = 0x400,
		Secure = 0x2000,
		ShowWhenLocked = 0x80000,
		WatchOutsideTouch = 0x40000,
		TurnScreenOn = 0x200000,
		TranslucentStatus = 0x4000000,
	}

	[Flags]
	public enum SoftInput
	{
		StateUnspecified = 0,
		StateUnchanged = 1,
		StateHidden = 2,
		StateAlwaysHidden = 3,
		StateVisible = 4,
		StateAlwaysVisible = 5,
		AdjustResize = 0x10,
		AdjustPan = 0x20,
		AdjustNothing = 0x30,
	}

	public enum WindowFeatures
	{
		OptionsPanel = 0,
		NoTitle = 1,
		ContextMenu = 6,
		ActionBar = 8,
		IndeterminateProgress = 5,
	}

	public class WindowManagerLayoutParams : ViewGroup.LayoutParams
	{
		public WindowManagerLayoutParams() : base(MatchParent, MatchParent)
		{
		}

		public WindowManagerFlags Flags { get; set; }
		public SoftInput SoftInputMode { get; set; }
		public float DimAmount { get; set; }
		public float ScreenBrightness { get; set; } = -1f;
	}

	/// <summary>
	/// One window: an activity's or a dialog's. It holds the decor view (the root of the view tree),
	/// the focused view, flags, and schedules layout passes on the main thread.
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
			Context = context;
			Decor = new DecorFrame(context, this);
			Content = new Android.Widget.FrameLayout(context) { Id = Android.Resource.Id.Content };
			Decor.AddView(Content);
		}

		public Context Context { get; }
		internal DecorFrame Decor { get; }
		internal Android.Widget.FrameLayout Content { get; }
		internal IBinder Token { get; } = new WindowToken();
		internal View FocusedView { get; private set; }
		public WindowManagerLayoutParams Attributes { get; set; } = new WindowManagerLayoutParams();
		public string Title { get; private set; }

		/// <summary>Set while the window is on screen; layout passes run only then.</summary>
		internal bool Showing { get; set; }

		public View DecorView
		{
			get { return Decor; }
		}

		public View CurrentFocus
		{
			get { return FocusedView; }
		}

		public void SetFlags(WindowManagerFlags flags, WindowManagerFlags mask)
		{
			Attributes.Flags = (Attributes.Flags & ~mask) | (flags & mask);
		}

		public void AddFlags(WindowManagerFlags flags)
		{
			SetFlags(flags, flags);
		}

		public void ClearFlags(WindowManagerFlags flags)
		{
			SetFlags(0, flags);
		}

		public void SetSoftInputMode(SoftInput mode)
		{
			Attributes.SoftInputMode = mode;
		}

		public bool RequestFeature(WindowFeatures featureId)
		{
			return true;
		}

		public void SetLayout(int width, int height)
		{
			Attributes.Width = width;
			Attributes.Height = height;
		}

		public void SetGravity(GravityFlags gravity)
		{
		}

		public void SetBackgroundDrawable(Drawable drawable)
		{
		}

		public void SetBackgroundDrawableResource(int resId)
		{
		}

		public void SetTitle(string title)
		{
			Title = title;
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
			View old = FocusedView;
			if (old == view)
			{
				return;
			}
			FocusedView = view;
			old?.DispatchFocusChange(false);
			view?.DispatchFocusChange(true);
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

	[Flags]
	public enum GravityFlags
	{
		NoGravity = 0,
		Center = 17,
		CenterHorizontal = 1,
		CenterVertical = 16,
		Left = 3,
		Right = 5,
		Top = 48,
		Bottom = 80,
		Start = 0x800003,
		End = 0x800005,
	}

	public interface IWindowManager : IJavaObject
	{
		Display DefaultDisplay { get; }
	}

	public class Display : Java.Lang.Object
	{
		internal Display()
		{
		}

		public int Width
		{
			get { return Phone.ScreenWidth; }
		}

		public int Height
		{
			get { return Phone.ScreenHeight; }
		}

		public SurfaceOrientation Rotation
		{
			get { return SurfaceOrientation.Rotation0; }
		}

		public void GetSize(Point outSize)
		{
			outSize.X = Phone.ScreenWidth;
			outSize.Y = Phone.ScreenHeight;
		}

		public void GetMetrics(DisplayMetrics outMetrics)
		{
			outMetrics.WidthPixels = Phone.ScreenWidth;
			outMetrics.HeightPixels = Phone.ScreenHeight;
		}
	}

	public enum SurfaceOrientation
	{
		Rotation0 = 0,
		Rotation90 = 1,
		Rotation180 = 2,
		Rotation270 = 3,
	}

	internal sealed class WindowManagerImpl : Java.Lang.Object, IWindowManager
	{
		public Display DefaultDisplay { get; } = new Display();
	}

	#region Menus

	public enum ShowAsAction
	{
		Never = 0,
		IfRoom = 1,
		Always = 2,
		WithText = 4,
		CollapseActionView = 8,
	}

	public interface IContextMenuContextMenuInfo : IJavaObject
	{
	}

	public interface IMenuItem : IJavaObject
	{
		int ItemId { get; }
		int GroupId { get; }
		int Order { get; }
		Java.Lang.ICharSequence TitleFormatted { get; }
		bool IsVisible { get; }
		bool IsEnabled { get; }
		bool IsChecked { get; }
		bool IsCheckable { get; }
		bool HasSubMenu { get; }
		ISubMenu SubMenu { get; }
		IContextMenuContextMenuInfo MenuInfo { get; }
		View ActionView { get; }
		Android.Content.Intent Intent { get; }
		IMenuItem SetTitle(string title);
		IMenuItem SetTitle(int title);
		IMenuItem SetVisible(bool visible);
		IMenuItem SetEnabled(bool enabled);
		IMenuItem SetChecked(bool @checked);
		IMenuItem SetCheckable(bool checkable);
		IMenuItem SetIcon(int iconRes);
		IMenuItem SetIcon(Drawable icon);
		IMenuItem SetActionView(View view);
		IMenuItem SetActionView(int resId);
		IMenuItem SetIntent(Android.Content.Intent intent);
		void SetShowAsAction(ShowAsAction actionEnum);
		IMenuItem SetShowAsActionFlags(ShowAsAction actionEnum);
	}

	public interface IMenu : IJavaObject
	{
		IMenuItem Add(string title);
		IMenuItem Add(int titleRes);
		IMenuItem Add(int groupId, int itemId, int order, string title);
		IMenuItem Add(int groupId, int itemId, int order, int titleRes);
		ISubMenu AddSubMenu(string title);
		ISubMenu AddSubMenu(int groupId, int itemId, int order, string title);
		IMenuItem FindItem(int id);
		IMenuItem GetItem(int index);
		int Size();
		bool HasVisibleItems { get; }
		void Clear();
		void RemoveItem(int id);
		void RemoveGroup(int groupId);
		void SetGroupVisible(int group, bool visible);
		void SetGroupEnabled(int group, bool enabled);
		void Close();
	}

	public interface ISubMenu : IMenu
	{
		IMenuItem Item { get; }
		ISubMenu SetHeaderTitle(string title);
	}

	public interface IContextMenu : IMenu
	{
		IContextMenu SetHeaderTitle(string title);
		IContextMenu SetHeaderTitle(int titleRes);
		IContextMenu SetHeaderIcon(int iconRes);
		void ClearHeader();
	}

	/// <summary>Options, context and sub menus: ordered items with state.</summary>
	internal class Menu : Java.Lang.Object, IContextMenu, ISubMenu
	{
		internal readonly List<MenuItem> Items = new List<MenuItem>();
		internal string HeaderTitle;
		internal IContextMenuContextMenuInfo Info;
		internal MenuItem Owner;

		public IMenuItem Item
		{
			get { return Owner; }
		}

		public IMenuItem Add(string title)
		{
			return Add(0, 0, 0, title);
		}

		public IMenuItem Add(int titleRes)
		{
			return Add(0, 0, 0, titleRes);
		}

		public IMenuItem Add(int groupId, int itemId, int order, int titleRes)
		{
			return Add(groupId, itemId, order, Resources.App.GetString(titleRes));
		}

		public IMenuItem Add(int groupId, int itemId, int order, string title)
		{
			var item = new MenuItem(this, groupId, itemId, order, title);
			int index = Items.FindIndex(i => i.Order > order);
			Items.Insert(index < 0 ? Items.Count : index, item);
			return item;
		}

		public ISubMenu AddSubMenu(string title)
		{
			return AddSubMenu(0, 0, 0, title);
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

		public IMenuItem GetItem(int index)
		{
			return Items[index];
		}

		public int Size()
		{
			return Items.Count;
		}

		public bool HasVisibleItems
		{
			get { return Items.Any(i => i.IsVisible); }
		}

		public void Clear()
		{
			Items.Clear();
		}

		public void RemoveItem(int id)
		{
			Items.RemoveAll(i => i.ItemId == id);
		}

		public void RemoveGroup(int groupId)
		{
			Items.RemoveAll(i => i.GroupId == groupId);
		}

		public void SetGroupVisible(int group, bool visible)
		{
			foreach (MenuItem item in Items.Where(i => i.GroupId == group))
			{
				item.SetVisible(visible);
			}
		}

		public void SetGroupEnabled(int group, bool enabled)
		{
			foreach (MenuItem item in Items.Where(i => i.GroupId == group))
			{
				item.SetEnabled(enabled);
			}
		}

		public void Close()
		{
			Phone.CloseMenus(this);
		}

		public IContextMenu SetHeaderTitle(string title)
		{
			HeaderTitle = title;
			return this;
		}

		public IContextMenu SetHeaderTitle(int titleRes)
		{
			return SetHeaderTitle(Resources.App.GetString(titleRes));
		}

		ISubMenu ISubMenu.SetHeaderTitle(string title)
		{
			HeaderTitle = title;
			return this;
		}

		public IContextMenu SetHeaderIcon(int iconRes)
		{
			return this;
		}

		public void ClearHeader()
		{
			HeaderTitle = null;
		}
	}

	internal sealed class MenuItem : Java.Lang.Object, IMenuItem
	{
		readonly Menu menu;
		string title;

		public MenuItem(Menu menu, int groupId, int itemId, int order, string title)
		{
			this.menu = menu;
			GroupId = groupId;
			ItemId = itemId;
			Order = order;
			this.title = title;
		}

		internal Menu Sub;
		internal ShowAsAction ShowAs;

		public int ItemId { get; }
		public int GroupId { get; }
		public int Order { get; }
		public bool IsVisible { get; private set; } = true;
		public bool IsEnabled { get; private set; } = true;
		public bool IsChecked { get; private set; }
		public bool IsCheckable { get; private set; }
		public View ActionView { get; private set; }
		public Android.Content.Intent Intent { get; private set; }

		public string Title
		{
			get { return title; }
		}

		public Java.Lang.ICharSequence TitleFormatted
		{
			get { return title == null ? null : new Java.Lang.String(title); }
		}

		public bool HasSubMenu
		{
			get { return Sub != null; }
		}

		public ISubMenu SubMenu
		{
			get { return Sub; }
		}

		public IContextMenuContextMenuInfo MenuInfo
		{
			get { return menu.Info; }
		}

		public IMenuItem SetTitle(string title)
		{
			this.title = title;
			return this;
		}

		public IMenuItem SetTitle(int title)
		{
			return SetTitle(Resources.App.GetString(title));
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

		public IMenuItem SetIcon(int iconRes)
		{
			return this;
		}

		public IMenuItem SetIcon(Drawable icon)
		{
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

		public IMenuItem SetIntent(Android.Content.Intent intent)
		{
			Intent = intent;
			return this;
		}

		public void SetShowAsAction(ShowAsAction actionEnum)
		{
			ShowAs = actionEnum;
		}

		public IMenuItem SetShowAsActionFlags(ShowAsAction actionEnum)
		{
			ShowAs = actionEnum;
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
		ImplicitOnly = 1,
		NotAlways = 2,
	}

	[Flags]
	public enum ShowFlags
	{
		None = 0,
		Implicit = 1,
		Forced = 2,
	}

	[Flags]
	public enum ShowSoftInputFlags
	{
		None = 0,
		Implicit = 1,
		Forced = 2,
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

		public bool ShowSoftInput(View view, ShowFlags flags)
		{
			return true;
		}

		public void ToggleSoftInput(ShowFlags showFlags, HideSoftInputFlags hideFlags)
		{
		}

		public bool IsActive
		{
			get { return false; }
		}
	}
}

namespace Android.Views.Animations
{
	public class Animation : Java.Lang.Object
	{
		public long Duration { get; set; }
		public bool FillAfter { get; set; }
	}

	public static class AnimationUtils
	{
		public static Animation LoadAnimation(Context context, int id)
		{
			return new Animation();
		}
	}
}
