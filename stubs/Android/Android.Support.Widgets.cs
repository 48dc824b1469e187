// Stand-in for the Android platform: the Support libraries' views (ViewPager, SwipeRefreshLayout, AppCompat, design widgets) and AppCompat activities and dialogs.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Database;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Android.Support.V4.View
{
	using View = Android.Views.View;

	public abstract class PagerAdapter : Java.Lang.Object
	{
		public const int PositionUnchanged = -1;
		public const int PositionNone = -2;

		readonly List<DataSetObserver> observers = new List<DataSetObserver>();

		protected PagerAdapter()
		{
		}

		protected PagerAdapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		public abstract int Count { get; }

		public abstract bool IsViewFromObject(View view, Java.Lang.Object objectValue);

		public virtual void StartUpdate(ViewGroup container)
		{
		}

		public virtual Java.Lang.Object InstantiateItem(ViewGroup container, int position)
		{
			throw new NotSupportedException("Required method instantiateItem was not overridden");
		}

		public virtual void DestroyItem(ViewGroup container, int position, Java.Lang.Object objectValue)
		{
			throw new NotSupportedException("Required method destroyItem was not overridden");
		}

		public virtual void SetPrimaryItem(ViewGroup container, int position, Java.Lang.Object objectValue)
		{
		}

		public virtual void FinishUpdate(ViewGroup container)
		{
		}

		public virtual int GetItemPosition(Java.Lang.Object objectValue)
		{
			return PositionUnchanged;
		}

		public virtual Java.Lang.ICharSequence GetPageTitleFormatted(int position)
		{
			return null;
		}

		public virtual float GetPageWidth(int position)
		{
			return 1f;
		}

		public virtual void NotifyDataSetChanged()
		{
			foreach (DataSetObserver observer in observers.ToList())
			{
				observer.OnChanged();
			}
		}

		public void RegisterDataSetObserver(DataSetObserver observer)
		{
			observers.Add(observer);
		}

		public void UnregisterDataSetObserver(DataSetObserver observer)
		{
			observers.Remove(observer);
		}
	}

	/// <summary>
	/// Pages from an adapter: the current one and OffscreenPageLimit pages on each side are
	/// instantiated on each layout pass; the screen shows the current page.
	/// </summary>
	public class ViewPager : ViewGroup
	{
		public const int ScrollStateIdle = 0;
		public const int ScrollStateDragging = 1;
		public const int ScrollStateSettling = 2;

		public interface IOnPageChangeListener : IJavaObject
		{
			void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels);
			void OnPageSelected(int position);
			void OnPageScrollStateChanged(int state);
		}

		public interface IPageTransformer : IJavaObject
		{
			void TransformPage(View page, float position);
		}

		public class SimpleOnPageChangeListener : Java.Lang.Object, IOnPageChangeListener
		{
			public virtual void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels)
			{
			}

			public virtual void OnPageSelected(int position)
			{
			}

			public virtual void OnPageScrollStateChanged(int state)
			{
			}
		}

		public class PageSelectedEventArgs : EventArgs
		{
			public PageSelectedEventArgs(int position)
			{
				Position = position;
			}

			public int Position { get; }
		}

		public class PageScrolledEventArgs : EventArgs
		{
			public PageScrolledEventArgs(int position, float positionOffset, int positionOffsetPixels)
			{
				Position = position;
				PositionOffset = positionOffset;
				PositionOffsetPixels = positionOffsetPixels;
			}

			public int Position { get; }
			public float PositionOffset { get; }
			public int PositionOffsetPixels { get; }
		}

		public class PageScrollStateChangedEventArgs : EventArgs
		{
			public PageScrollStateChangedEventArgs(int state)
			{
				State = state;
			}

			public int State { get; }
		}

		sealed class EventListener : SimpleOnPageChangeListener
		{
			public EventHandler<PageSelectedEventArgs> Selected;
			public EventHandler<PageScrolledEventArgs> Scrolled;
			public EventHandler<PageScrollStateChangedEventArgs> StateChanged;
			public ViewPager Pager;

			public override void OnPageSelected(int position)
			{
				Selected?.Invoke(Pager, new PageSelectedEventArgs(position));
			}

			public override void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels)
			{
				Scrolled?.Invoke(Pager, new PageScrolledEventArgs(position, positionOffset, positionOffsetPixels));
			}

			public override void OnPageScrollStateChanged(int state)
			{
				StateChanged?.Invoke(Pager, new PageScrollStateChangedEventArgs(state));
			}
		}

		sealed class Observer : DataSetObserver
		{
			readonly ViewPager pager;

			public Observer(ViewPager pager)
			{
				this.pager = pager;
			}

			public override void OnChanged()
			{
				pager.DataSetChanged();
			}
		}

		sealed class Item
		{
			public int Position;
			public Java.Lang.Object Object;
		}

		PagerAdapter adapter;
		Observer observer;
		int current;
		int offscreenLimit = 1;
		bool populateNeeded;
		readonly List<Item> items = new List<Item>();
		readonly List<IOnPageChangeListener> listeners = new List<IOnPageChangeListener>();
		IOnPageChangeListener singleListener;
		EventListener events;
		IPageTransformer transformer;

		public ViewPager(Context context) : base(context)
		{
		}

		public ViewPager(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		protected ViewPager(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		public PagerAdapter Adapter
		{
			get { return adapter; }
			set
			{
				if (adapter != null)
				{
					adapter.UnregisterDataSetObserver(observer);
					adapter.StartUpdate(this);
					foreach (Item item in items)
					{
						adapter.DestroyItem(this, item.Position, item.Object);
					}
					adapter.FinishUpdate(this);
					items.Clear();
					RemoveAllViews();
				}
				adapter = value;
				current = 0;
				if (adapter != null)
				{
					observer = new Observer(this);
					adapter.RegisterDataSetObserver(observer);
					populateNeeded = true;
					RequestLayout();
				}
			}
		}

		public int OffscreenPageLimit
		{
			get { return offscreenLimit; }
			set
			{
				offscreenLimit = Math.Max(1, value);
				populateNeeded = true;
				RequestLayout();
			}
		}

		public int CurrentItem
		{
			get { return current; }
			set { SetCurrentItem(value, true); }
		}

		public void SetCurrentItem(int item, bool smoothScroll)
		{
			if (adapter == null || adapter.Count <= 0)
			{
				return;
			}
			item = Math.Max(0, Math.Min(adapter.Count - 1, item));
			if (item == current && items.Count > 0)
			{
				return;
			}
			current = item;
			Populate();
			DispatchSelected(item);
		}

		void DispatchSelected(int position)
		{
			singleListener?.OnPageSelected(position);
			foreach (IOnPageChangeListener listener in listeners.ToList())
			{
				listener.OnPageSelected(position);
			}
		}

		void DispatchScrollState(int state)
		{
			singleListener?.OnPageScrollStateChanged(state);
			foreach (IOnPageChangeListener listener in listeners.ToList())
			{
				listener.OnPageScrollStateChanged(state);
			}
		}

		/// <summary>A user's swipe to a page: dragging, the page selected, idle — if the pager takes the touch.</summary>
		internal bool SwipeTo(int item)
		{
			if (adapter == null || item < 0 || item >= adapter.Count || item == current)
			{
				return false;
			}
			MotionEvent down = MotionEvent.Obtain(0, 0, MotionEventActions.Down, 0, 0, 0);
			if (!OnInterceptTouchEvent(down) && !OnTouchEvent(down))
			{
				return false;
			}
			DispatchScrollState(ScrollStateDragging);
			SetCurrentItem(item, true);
			DispatchScrollState(ScrollStateIdle);
			return true;
		}

		public override bool OnInterceptTouchEvent(MotionEvent ev)
		{
			return false;
		}

		public override bool OnTouchEvent(MotionEvent e)
		{
			return adapter != null && adapter.Count > 0;
		}

		public void AddOnPageChangeListener(IOnPageChangeListener listener)
		{
			listeners.Add(listener);
		}

		public void RemoveOnPageChangeListener(IOnPageChangeListener listener)
		{
			listeners.Remove(listener);
		}

		public void ClearOnPageChangeListeners()
		{
			listeners.Clear();
		}

		public void SetOnPageChangeListener(IOnPageChangeListener listener)
		{
			singleListener = listener;
		}

		EventListener Events
		{
			get
			{
				if (events == null)
				{
					events = new EventListener { Pager = this };
					listeners.Add(events);
				}
				return events;
			}
		}

		public event EventHandler<PageSelectedEventArgs> PageSelected
		{
			add { Events.Selected += value; }
			remove { Events.Selected -= value; }
		}

		public event EventHandler<PageScrolledEventArgs> PageScrolled
		{
			add { Events.Scrolled += value; }
			remove { Events.Scrolled -= value; }
		}

		public event EventHandler<PageScrollStateChangedEventArgs> PageScrollStateChanged
		{
			add { Events.StateChanged += value; }
			remove { Events.StateChanged -= value; }
		}

		public void SetPageTransformer(bool reverseDrawingOrder, IPageTransformer transformer)
		{
			this.transformer = transformer;
		}

		public int PageMargin { get; set; }

		internal override void Layout()
		{
			if (populateNeeded)
			{
				Populate();
			}
		}

		void DataSetChanged()
		{
			if (adapter == null)
			{
				return;
			}
			bool started = false;
			foreach (Item item in items.ToList())
			{
				int position = adapter.GetItemPosition(item.Object);
				if (position == PagerAdapter.PositionUnchanged)
				{
					continue;
				}
				if (!started)
				{
					adapter.StartUpdate(this);
					started = true;
				}
				if (position == PagerAdapter.PositionNone)
				{
					items.Remove(item);
					adapter.DestroyItem(this, item.Position, item.Object);
				}
				else
				{
					item.Position = position;
				}
			}
			if (started)
			{
				adapter.FinishUpdate(this);
			}
			current = Math.Max(0, Math.Min(current, adapter.Count - 1));
			populateNeeded = true;
			RequestLayout();
		}

		void Populate()
		{
			populateNeeded = false;
			if (adapter == null)
			{
				return;
			}
			int count = adapter.Count;
			adapter.StartUpdate(this);
			int first = Math.Max(0, current - offscreenLimit);
			int last = Math.Min(count - 1, current + offscreenLimit);
			foreach (Item item in items.Where(i => i.Position < first || i.Position > last).ToList())
			{
				items.Remove(item);
				adapter.DestroyItem(this, item.Position, item.Object);
			}
			for (int position = first; position <= last; position++)
			{
				if (!items.Any(i => i.Position == position))
				{
					items.Add(new Item { Position = position, Object = adapter.InstantiateItem(this, position) });
				}
			}
			items.Sort((a, b) => a.Position.CompareTo(b.Position));
			Item primary = items.FirstOrDefault(i => i.Position == current);
			if (primary != null)
			{
				adapter.SetPrimaryItem(this, current, primary.Object);
			}
			adapter.FinishUpdate(this);
			if (transformer != null)
			{
				foreach (Item item in items)
				{
					View page = Children.FirstOrDefault(c => adapter.IsViewFromObject(c, item.Object));
					if (page != null)
					{
						transformer.TransformPage(page, item.Position - current);
					}
				}
			}
		}

		internal override IEnumerable<View> ShownChildren
		{
			get
			{
				Item primary = items.FirstOrDefault(i => i.Position == current);
				if (primary == null || adapter == null)
				{
					return Enumerable.Empty<View>();
				}
				return Children.Where(c => c.Visibility == ViewStates.Visible && adapter.IsViewFromObject(c, primary.Object)).ToList();
			}
		}

		/// <summary>The page titles, for the screen.</summary>
		internal IList<string> PageTitles
		{
			get
			{
				return adapter == null ? new List<string>() : Enumerable.Range(0, adapter.Count).Select(i => adapter.GetPageTitleFormatted(i)?.ToString()).ToList();
			}
		}
	}

	public static class MenuItemCompat
	{
		public static View GetActionView(IMenuItem item)
		{
			return item.ActionView;
		}

		public static IMenuItem SetActionView(IMenuItem item, View view)
		{
			return item.SetActionView(view);
		}

		public static void SetShowAsAction(IMenuItem item, int actionEnum)
		{
			item.SetShowAsAction((ShowAsAction)actionEnum);
		}
	}

	public static class ViewCompat
	{
		public static void SetElevation(View view, float elevation)
		{
		}
	}
}

namespace Android.Support.V4.Widget
{
	using View = Android.Views.View;

	/// <summary>A pull-to-refresh container: the device's swipe starts the refresh and shows the spinner.</summary>
	public class SwipeRefreshLayout : ViewGroup
	{
		public interface IOnRefreshListener : IJavaObject
		{
			void OnRefresh();
		}

		sealed class Dispatcher : Java.Lang.Object, IOnRefreshListener
		{
			public EventHandler Handlers;
			public SwipeRefreshLayout Owner;

			public void OnRefresh()
			{
				Handlers?.Invoke(Owner, EventArgs.Empty);
			}
		}

		IOnRefreshListener listener;

		public SwipeRefreshLayout(Context context) : base(context)
		{
		}

		public SwipeRefreshLayout(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public bool Refreshing { get; set; }

		public void SetColorSchemeResources(params int[] colorResIds)
		{
		}

		public void SetColorSchemeColors(params int[] colors)
		{
		}

		public void SetProgressBackgroundColorSchemeResource(int colorRes)
		{
		}

		public void SetOnRefreshListener(IOnRefreshListener l)
		{
			listener = l;
		}

		public event EventHandler Refresh
		{
			add
			{
				var dispatcher = listener as Dispatcher;
				if (dispatcher == null)
				{
					dispatcher = new Dispatcher { Owner = this };
					listener = dispatcher;
				}
				dispatcher.Handlers += value;
			}
			remove
			{
				if (listener is Dispatcher dispatcher)
				{
					dispatcher.Handlers -= value;
				}
			}
		}

		/// <summary>The user's pull-down gesture: the spinner shows and the listener is told.</summary>
		internal bool Pull()
		{
			if (!Enabled || Refreshing)
			{
				return false;
			}
			Refreshing = true;
			listener?.OnRefresh();
			return true;
		}
	}

	public class NestedScrollView : Android.Widget.FrameLayout
	{
		public NestedScrollView(Context context) : base(context)
		{
		}

		public NestedScrollView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}
	}

	public class DrawerLayout : ViewGroup
	{
		public DrawerLayout(Context context) : base(context)
		{
		}

		public DrawerLayout(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public void CloseDrawers()
		{
		}
	}
}

namespace Android.Support.V7.App
{
	using View = Android.Views.View;

	/// <summary>An activity with the AppCompat action bar (SupportActionBar, null when the theme has none).</summary>
	public class AppCompatActivity : Android.Support.V4.App.FragmentActivity
	{
		ActionBar actionBar;

		public AppCompatActivity()
		{
		}

		protected AppCompatActivity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		public ActionBar SupportActionBar
		{
			get
			{
				if (actionBar == null && Record?.Bar != null)
				{
					actionBar = new ActionBar(Record.Bar, this);
				}
				return actionBar;
			}
		}

		public void SetSupportActionBar(Android.Support.V7.Widget.Toolbar toolbar)
		{
			if (Record != null && Record.Bar == null)
			{
				Record.Bar = new ActionBarState { Title = Title };
			}
		}

		public virtual bool OnSupportNavigateUp()
		{
			Intent upIntent = SupportParentActivityIntent;
			if (upIntent == null)
			{
				return false;
			}
			NavigateUpTo(upIntent);
			return true;
		}

		public virtual Intent SupportParentActivityIntent
		{
			get { return ParentActivityIntent; }
		}

		public void SupportNavigateUpTo(Intent upIntent)
		{
			NavigateUpTo(upIntent);
		}

		public override void SupportInvalidateOptionsMenu()
		{
			InvalidateOptionsMenu();
		}

		internal override bool NavigateUpFromHome(IMenuItem item)
		{
			if (item.ItemId == Android.Resource.Id.Home && Record?.Bar != null && Record.Bar.HomeAsUp)
			{
				return OnSupportNavigateUp();
			}
			return false;
		}
	}

	public class ActionBar : Java.Lang.Object
	{
		public const int NavigationModeStandard = 0;
		public const int NavigationModeList = 1;
		public const int NavigationModeTabs = 2;
		public const int DisplayHomeAsUp = 4;
		public const int DisplayShowTitle = 8;

		public interface ITabListener : IJavaObject
		{
			void OnTabSelected(Tab tab, Android.Support.V4.App.FragmentTransaction ft);
			void OnTabUnselected(Tab tab, Android.Support.V4.App.FragmentTransaction ft);
			void OnTabReselected(Tab tab, Android.Support.V4.App.FragmentTransaction ft);
		}

		public class TabEventArgs : EventArgs
		{
			public TabEventArgs(Tab tab, Android.Support.V4.App.FragmentTransaction ft)
			{
				Tab = tab;
				FragmentTransaction = ft;
			}

			public Tab Tab { get; }
			public Android.Support.V4.App.FragmentTransaction FragmentTransaction { get; }
		}

		public abstract class Tab : Java.Lang.Object
		{
			public abstract int Position { get; }
			public abstract Java.Lang.ICharSequence TextFormatted { get; }
			public abstract Java.Lang.Object Tag { get; }
			public abstract Tab SetText(string text);
			public abstract Tab SetText(int resId);
			public abstract Tab SetTag(Java.Lang.Object obj);
			public abstract Tab SetIcon(int resId);
			public abstract Tab SetIcon(Drawable icon);
			public abstract Tab SetContentDescription(string contentDesc);
			public abstract Tab SetCustomView(View view);
			public abstract Tab SetTabListener(ITabListener listener);
			public abstract void Select();
			public abstract event EventHandler<TabEventArgs> TabSelected;
			public abstract event EventHandler<TabEventArgs> TabUnselected;
			public abstract event EventHandler<TabEventArgs> TabReselected;

			public string Text
			{
				get { return TextFormatted?.ToString(); }
			}
		}

		sealed class TabImpl : Tab
		{
			readonly ActionBar bar;
			string text;
			Java.Lang.Object tag;
			ITabListener listener;
			EventHandler<TabEventArgs> selected;
			EventHandler<TabEventArgs> unselected;
			EventHandler<TabEventArgs> reselected;
			internal int Index = -1;

			public TabImpl(ActionBar bar)
			{
				this.bar = bar;
			}

			public override int Position
			{
				get { return Index; }
			}

			public override Java.Lang.ICharSequence TextFormatted
			{
				get { return text == null ? null : new Java.Lang.String(text); }
			}

			public override Java.Lang.Object Tag
			{
				get { return tag; }
			}

			public override Tab SetText(string text)
			{
				this.text = text;
				return this;
			}

			public override Tab SetText(int resId)
			{
				return SetText(Android.Content.Res.Resources.App.GetString(resId));
			}

			public override Tab SetTag(Java.Lang.Object obj)
			{
				tag = obj;
				return this;
			}

			public override Tab SetIcon(int resId)
			{
				return this;
			}

			public override Tab SetIcon(Drawable icon)
			{
				return this;
			}

			public override Tab SetContentDescription(string contentDesc)
			{
				return this;
			}

			public override Tab SetCustomView(View view)
			{
				return this;
			}

			public override Tab SetTabListener(ITabListener listener)
			{
				this.listener = listener;
				return this;
			}

			public override void Select()
			{
				bar.SelectTab(this);
			}

			public override event EventHandler<TabEventArgs> TabSelected
			{
				add { selected += value; }
				remove { selected -= value; }
			}

			public override event EventHandler<TabEventArgs> TabUnselected
			{
				add { unselected += value; }
				remove { unselected -= value; }
			}

			public override event EventHandler<TabEventArgs> TabReselected
			{
				add { reselected += value; }
				remove { reselected -= value; }
			}

			internal void Fire(int kind, Android.Support.V4.App.FragmentTransaction ft)
			{
				var args = new TabEventArgs(this, ft);
				switch (kind)
				{
					case 0:
						listener?.OnTabSelected(this, ft);
						selected?.Invoke(this, args);
						break;
					case 1:
						listener?.OnTabUnselected(this, ft);
						unselected?.Invoke(this, args);
						break;
					default:
						listener?.OnTabReselected(this, ft);
						reselected?.Invoke(this, args);
						break;
				}
			}
		}

		readonly ActionBarState state;
		readonly Android.Support.V4.App.FragmentActivity activity;

		internal ActionBar(ActionBarState state, Android.Support.V4.App.FragmentActivity activity)
		{
			this.state = state;
			this.activity = activity;
		}

		public string Title
		{
			get { return state.Title; }
			set { state.Title = value; }
		}

		public string Subtitle
		{
			get { return state.Subtitle; }
			set { state.Subtitle = value; }
		}

		public void SetTitle(int resId)
		{
			Title = Android.Content.Res.Resources.App.GetString(resId);
		}

		public bool IsShowing
		{
			get { return state.Showing; }
		}

		public void Show()
		{
			state.Showing = true;
		}

		public void Hide()
		{
			state.Showing = false;
		}

		public int NavigationMode
		{
			get { return state.NavigationMode; }
			set { state.NavigationMode = value; }
		}

		public int DisplayOptions
		{
			get { return (state.HomeAsUp ? DisplayHomeAsUp : 0) | DisplayShowTitle; }
			set { state.HomeAsUp = (value & DisplayHomeAsUp) != 0; }
		}

		public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp)
		{
			state.HomeAsUp = showHomeAsUp;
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

		public void SetDisplayShowCustomEnabled(bool showCustom)
		{
		}

		public void SetDisplayUseLogoEnabled(bool useLogo)
		{
		}

		public void SetIcon(int resId)
		{
		}

		public void SetIcon(Drawable icon)
		{
		}

		public void SetLogo(int resId)
		{
		}

		public void SetHomeAsUpIndicator(int resId)
		{
		}

		public void SetBackgroundDrawable(Drawable d)
		{
		}

		public void SetCustomView(View view)
		{
		}

		public void SetCustomView(int resId)
		{
		}

		public float Elevation { get; set; }

		public Tab NewTab()
		{
			return new TabImpl(this);
		}

		public int TabCount
		{
			get { return state.Tabs.Count; }
		}

		public int NavigationItemCount
		{
			get { return state.Tabs.Count; }
		}

		public Tab GetTabAt(int index)
		{
			return (Tab)state.Tabs[index];
		}

		public Tab SelectedTab
		{
			get { return state.SelectedTab >= 0 && state.SelectedTab < state.Tabs.Count ? (Tab)state.Tabs[state.SelectedTab] : null; }
		}

		public int SelectedNavigationIndex
		{
			get { return state.SelectedTab; }
		}

		public void AddTab(Tab tab)
		{
			AddTab(tab, state.Tabs.Count == 0);
		}

		public void AddTab(Tab tab, bool setSelected)
		{
			var impl = (TabImpl)tab;
			impl.Index = state.Tabs.Count;
			state.Tabs.Add(impl);
			if (setSelected)
			{
				SelectTab(impl);
			}
		}

		public void RemoveAllTabs()
		{
			state.Tabs.Clear();
			state.SelectedTab = -1;
		}

		public void SetSelectedNavigationItem(int position)
		{
			if (position < 0 || position >= state.Tabs.Count)
			{
				throw new InvalidOperationException("setSelectedNavigationIndex not valid for current navigation mode");
			}
			SelectTab((TabImpl)state.Tabs[position]);
		}

		/// <summary>Tab selection as the action bar does it, inside a fragment transaction committed afterwards.</summary>
		internal void SelectTab(Tab tab)
		{
			var impl = (TabImpl)tab;
			Android.Support.V4.App.FragmentTransaction ft = activity.SupportFragmentManager.BeginTransaction();
			TabImpl old = SelectedTab as TabImpl;
			if (old == impl)
			{
				impl.Fire(2, ft);
			}
			else
			{
				old?.Fire(1, ft);
				state.SelectedTab = impl.Index;
				impl.Fire(0, ft);
			}
			if (!ft.IsEmpty)
			{
				ft.Commit();
			}
		}
	}

	public class AppCompatDialog : Dialog
	{
		public AppCompatDialog(Context context) : base(context)
		{
		}

		public AppCompatDialog(Context context, int theme) : base(context, theme)
		{
		}
	}

	public class AlertDialog : AppCompatDialog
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

		public void SetView(View view)
		{
			Controller.View = view;
		}

		public void SetIcon(int resId)
		{
		}

		public void SetButton(int whichButton, string text, EventHandler<DialogClickEventArgs> handler)
		{
			Controller.Buttons[(DialogButtonType)whichButton] = Tuple.Create(text, handler);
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
}

namespace Android.Support.V7.Widget
{
	using View = Android.Views.View;

	public class RecyclerView : ViewGroup
	{
		public RecyclerView(Context context) : base(context)
		{
		}

		public RecyclerView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}
	}

	public class Toolbar : ViewGroup
	{
		public Toolbar(Context context) : base(context)
		{
		}

		public Toolbar(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public string Title { get; set; }
	}

	public class CardView : Android.Widget.FrameLayout
	{
		public CardView(Context context) : base(context)
		{
		}

		public CardView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public float CardElevation { get; set; }
		public float Radius { get; set; }

		public void SetCardBackgroundColor(Android.Graphics.Color color)
		{
		}
	}

	/// <summary>A search field in the action bar: typed text reaches the listeners as the user types and submits.</summary>
	public class SearchView : Android.Widget.LinearLayout
	{
		public interface IOnQueryTextListener : IJavaObject
		{
			bool OnQueryTextChange(string newText);
			bool OnQueryTextSubmit(string query);
		}

		public class QueryTextChangeEventArgs : EventArgs
		{
			public QueryTextChangeEventArgs(bool handled, string newText)
			{
				Handled = handled;
				NewText = newText;
			}

			public bool Handled { get; set; }
			public string NewText { get; }
		}

		public class QueryTextSubmitEventArgs : EventArgs
		{
			public QueryTextSubmitEventArgs(bool handled, string query)
			{
				Handled = handled;
				Query = query;
			}

			public bool Handled { get; set; }
			public string Query { get; }
		}

		sealed class Dispatcher : Java.Lang.Object, IOnQueryTextListener
		{
			public EventHandler<QueryTextChangeEventArgs> Change;
			public EventHandler<QueryTextSubmitEventArgs> Submit;
			public SearchView Owner;

			public bool OnQueryTextChange(string newText)
			{
				var args = new QueryTextChangeEventArgs(true, newText);
				Change?.Invoke(Owner, args);
				return args.Handled;
			}

			public bool OnQueryTextSubmit(string query)
			{
				var args = new QueryTextSubmitEventArgs(true, query);
				Submit?.Invoke(Owner, args);
				return args.Handled;
			}
		}

		IOnQueryTextListener listener;
		string query = string.Empty;

		public SearchView(Context context) : base(context)
		{
		}

		public SearchView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public string Query
		{
			get { return query; }
		}

		public string QueryHint { get; set; }
		public bool Iconified { get; set; } = true;

		public void SetQuery(string query, bool submit)
		{
			this.query = query ?? string.Empty;
			listener?.OnQueryTextChange(this.query);
			if (submit)
			{
				listener?.OnQueryTextSubmit(this.query);
			}
		}

		public void SetIconifiedByDefault(bool iconified)
		{
			Iconified = iconified;
		}

		public void SetOnQueryTextListener(IOnQueryTextListener l)
		{
			listener = l;
		}

		Dispatcher Events
		{
			get
			{
				var dispatcher = listener as Dispatcher;
				if (dispatcher == null)
				{
					dispatcher = new Dispatcher { Owner = this };
					listener = dispatcher;
				}
				return dispatcher;
			}
		}

		public event EventHandler<QueryTextChangeEventArgs> QueryTextChange
		{
			add { Events.Change += value; }
			remove { Events.Change -= value; }
		}

		public event EventHandler<QueryTextSubmitEventArgs> QueryTextSubmit
		{
			add { Events.Submit += value; }
			remove { Events.Submit -= value; }
		}
	}
}

namespace Android.Support.Design.Widget
{
	using View = Android.Views.View;

	public class FloatingActionButton : Android.Widget.ImageButton
	{
		public FloatingActionButton(Context context) : base(context)
		{
		}

		public FloatingActionButton(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public void Show()
		{
			Visibility = ViewStates.Visible;
		}

		public void Hide()
		{
			Visibility = ViewStates.Gone;
		}
	}

	public class CoordinatorLayout : ViewGroup
	{
		public CoordinatorLayout(Context context) : base(context)
		{
		}

		public CoordinatorLayout(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}
	}

	public class AppBarLayout : Android.Widget.LinearLayout
	{
		public AppBarLayout(Context context) : base(context)
		{
		}

		public AppBarLayout(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}
	}

	public class TextInputLayout : Android.Widget.LinearLayout
	{
		public TextInputLayout(Context context) : base(context)
		{
		}

		public TextInputLayout(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public string Error { get; set; }
		public bool ErrorEnabled { get; set; }
		public string Hint { get; set; }
	}

	/// <summary>Tabs over a ViewPager, or alone: selecting a tab tells the listeners and moves the pager.</summary>
	public class TabLayout : Android.Widget.HorizontalScrollView
	{
		public interface IOnTabSelectedListener : IJavaObject
		{
			void OnTabSelected(Tab tab);
			void OnTabUnselected(Tab tab);
			void OnTabReselected(Tab tab);
		}

		public class TabSelectedEventArgs : EventArgs
		{
			public TabSelectedEventArgs(Tab tab)
			{
				Tab = tab;
			}

			public Tab Tab { get; }
		}

		public sealed class Tab : Java.Lang.Object
		{
			internal TabLayout Parent;
			string text;

			public int Position
			{
				get { return Parent == null ? -1 : Parent.tabs.IndexOf(this); }
			}

			public string Text
			{
				get { return text; }
			}

			public Java.Lang.Object Tag { get; private set; }

			public Tab SetText(string text)
			{
				this.text = text;
				return this;
			}

			public Tab SetText(int resId)
			{
				return SetText(Android.Content.Res.Resources.App.GetString(resId));
			}

			public Tab SetTag(Java.Lang.Object tag)
			{
				Tag = tag;
				return this;
			}

			public Tab SetIcon(int resId)
			{
				return this;
			}

			public Tab SetCustomView(View view)
			{
				return this;
			}

			public bool IsSelected
			{
				get { return Parent != null && Parent.SelectedTabPosition == Position; }
			}

			public void Select()
			{
				Parent?.SelectTab(this);
			}
		}

		sealed class Dispatcher : Java.Lang.Object, IOnTabSelectedListener
		{
			public EventHandler<TabSelectedEventArgs> Selected;
			public EventHandler<TabSelectedEventArgs> Unselected;
			public EventHandler<TabSelectedEventArgs> Reselected;
			public TabLayout Owner;

			public void OnTabSelected(Tab tab)
			{
				Selected?.Invoke(Owner, new TabSelectedEventArgs(tab));
			}

			public void OnTabUnselected(Tab tab)
			{
				Unselected?.Invoke(Owner, new TabSelectedEventArgs(tab));
			}

			public void OnTabReselected(Tab tab)
			{
				Reselected?.Invoke(Owner, new TabSelectedEventArgs(tab));
			}
		}

		readonly List<Tab> tabs = new List<Tab>();
		readonly List<IOnTabSelectedListener> listeners = new List<IOnTabSelectedListener>();
		Dispatcher events;
		Android.Support.V4.View.ViewPager pager;

		public TabLayout(Context context) : base(context)
		{
		}

		public TabLayout(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public int SelectedTabPosition { get; private set; } = -1;

		public int TabCount
		{
			get { return tabs.Count; }
		}

		internal IList<Tab> Tabs
		{
			get { return tabs; }
		}

		public Tab NewTab()
		{
			return new Tab { Parent = this };
		}

		public Tab GetTabAt(int index)
		{
			return index >= 0 && index < tabs.Count ? tabs[index] : null;
		}

		public void AddTab(Tab tab)
		{
			AddTab(tab, tabs.Count == 0);
		}

		public void AddTab(Tab tab, bool setSelected)
		{
			tab.Parent = this;
			tabs.Add(tab);
			if (setSelected)
			{
				SelectTab(tab);
			}
		}

		public void RemoveAllTabs()
		{
			tabs.Clear();
			SelectedTabPosition = -1;
		}

		public void AddOnTabSelectedListener(IOnTabSelectedListener listener)
		{
			listeners.Add(listener);
		}

		public void SetOnTabSelectedListener(IOnTabSelectedListener listener)
		{
			listeners.Clear();
			if (listener != null)
			{
				listeners.Add(listener);
			}
		}

		Dispatcher Events
		{
			get
			{
				if (events == null)
				{
					events = new Dispatcher { Owner = this };
					listeners.Add(events);
				}
				return events;
			}
		}

		public event EventHandler<TabSelectedEventArgs> TabSelected
		{
			add { Events.Selected += value; }
			remove { Events.Selected -= value; }
		}

		public event EventHandler<TabSelectedEventArgs> TabUnselected
		{
			add { Events.Unselected += value; }
			remove { Events.Unselected -= value; }
		}

		public event EventHandler<TabSelectedEventArgs> TabReselected
		{
			add { Events.Reselected += value; }
			remove { Events.Reselected -= value; }
		}

		internal void SelectTab(Tab tab)
		{
			Tab old = GetTabAt(SelectedTabPosition);
			if (old == tab)
			{
				foreach (IOnTabSelectedListener listener in listeners.ToList())
				{
					listener.OnTabReselected(tab);
				}
				return;
			}
			SelectedTabPosition = tab.Position;
			if (old != null)
			{
				foreach (IOnTabSelectedListener listener in listeners.ToList())
				{
					listener.OnTabUnselected(old);
				}
			}
			foreach (IOnTabSelectedListener listener in listeners.ToList())
			{
				listener.OnTabSelected(tab);
			}
			if (pager != null && pager.CurrentItem != tab.Position)
			{
				pager.CurrentItem = tab.Position;
			}
		}

		sealed class PagerFollower : Android.Support.V4.View.ViewPager.SimpleOnPageChangeListener
		{
			readonly TabLayout tabs;

			public PagerFollower(TabLayout tabs)
			{
				this.tabs = tabs;
			}

			public override void OnPageSelected(int position)
			{
				Tab tab = tabs.GetTabAt(position);
				if (tab != null && tabs.SelectedTabPosition != position)
				{
					tabs.SelectTab(tab);
				}
			}
		}

		public void SetupWithViewPager(Android.Support.V4.View.ViewPager viewPager)
		{
			pager = viewPager;
			RemoveAllTabs();
			if (viewPager?.Adapter == null)
			{
				return;
			}
			foreach (string title in viewPager.PageTitles)
			{
				AddTab(NewTab().SetText(title), false);
			}
			if (tabs.Count > 0)
			{
				SelectTab(tabs[Math.Min(viewPager.CurrentItem, tabs.Count - 1)]);
			}
			viewPager.AddOnPageChangeListener(new PagerFollower(this));
		}
	}

	/// <summary>A short message at the bottom of the screen; the phone lists it like a toast.</summary>
	public sealed class Snackbar : Java.Lang.Object
	{
		public const int LengthShort = -1;
		public const int LengthLong = 0;
		public const int LengthIndefinite = -2;

		readonly string text;

		Snackbar(string text)
		{
			this.text = text;
		}

		public static Snackbar Make(View view, string text, int duration)
		{
			return new Snackbar(text);
		}

		public Snackbar SetAction(string text, Action<View> clickHandler)
		{
			return this;
		}

		public void Show()
		{
			Phone.ShowToast(text);
		}
	}
}
