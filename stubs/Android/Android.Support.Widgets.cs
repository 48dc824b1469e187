// Stand-in for the Android platform: the Support libraries' views (ViewPager, SwipeRefreshLayout, AppCompat, design widgets) and AppCompat activities and dialogs.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Database;
using Android.Runtime;
using Android.Util;
using Android.Views;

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
	/// Pages from an adapter: the current one and one page on each side are instantiated on each
	/// layout pass; the screen shows the current page.
	/// </summary>
	public class ViewPager : ViewGroup
	{
		public interface IPageTransformer : IJavaObject
		{
			void TransformPage(View page, float position);
		}

		public interface IOnPageChangeListener : IJavaObject
		{
			void OnPageSelected(int position);
		}

		public class SimpleOnPageChangeListener : Java.Lang.Object, IOnPageChangeListener
		{
			public virtual void OnPageSelected(int position)
			{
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
		int OffscreenLimit = 1;
		readonly List<IOnPageChangeListener> pageListeners = new List<IOnPageChangeListener>();
		bool populateNeeded;
		readonly List<Item> items = new List<Item>();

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

		/// <summary>How many pages on each side of the current one stay instantiated.</summary>
		public int OffscreenPageLimit
		{
			get { return OffscreenLimit; }
			set
			{
				OffscreenLimit = Math.Max(1, value);
				populateNeeded = true;
				RequestLayout();
			}
		}

		public void AddOnPageChangeListener(IOnPageChangeListener listener)
		{
			pageListeners.Add(listener);
		}

		IPageTransformer transformer;

		/// <summary>Each page's view is handed to the transformer with its offset from the current page.</summary>
		public void SetPageTransformer(bool reverseDrawingOrder, IPageTransformer transformer)
		{
			this.transformer = transformer;
		}

		public int CurrentItem
		{
			get { return current; }
			set { SetCurrentItem(value, true); }
		}

		/// <summary>
		/// smoothScroll is ignored in this stub, which switches pages at once, unlike ViewPager,
		/// which animates the scroll when it is true.
		/// </summary>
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
			foreach (IOnPageChangeListener listener in pageListeners.ToList())
			{
				listener.OnPageSelected(item);
			}
		}

		/// <summary>A user's swipe to a page, if the pager takes the touch.</summary>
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
			SetCurrentItem(item, true);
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
			int first = Math.Max(0, current - OffscreenLimit);
			int last = Math.Min(count - 1, current + OffscreenLimit);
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
					foreach (View page in Children.Where(c => adapter.IsViewFromObject(c, item.Object)).ToList())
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
	}
}

namespace Android.Support.V4.Widget
{
	/// <summary>A pull-to-refresh container: the device's swipe starts the refresh and shows the spinner.</summary>
	public class SwipeRefreshLayout : ViewGroup
	{
		public SwipeRefreshLayout(Context context) : base(context)
		{
		}

		public SwipeRefreshLayout(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public bool Refreshing { get; set; }

		/// <summary>
		/// The colors are ignored in this stub, unlike SwipeRefreshLayout, which applies them to
		/// the refresh spinner.
		/// </summary>
		public void SetColorSchemeResources(params int[] colorResIds)
		{
		}

		public event EventHandler Refresh;

		/// <summary>The user's pull-down gesture: the spinner shows and the listener is told.</summary>
		internal bool Pull()
		{
			if (!Enabled || Refreshing)
			{
				return false;
			}
			Refreshing = true;
			Refresh?.Invoke(this, EventArgs.Empty);
			return true;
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

		public ActionBar SupportActionBar
		{
			get
			{
				if (actionBar == null && Record?.Bar != null)
				{
					actionBar = new ActionBar(Record.Bar);
				}
				return actionBar;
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
		readonly ActionBarState state;

		internal ActionBar(ActionBarState state)
		{
			this.state = state;
		}

		public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp)
		{
			state.HomeAsUp = showHomeAsUp;
		}

		public void SetHomeButtonEnabled(bool enabled)
		{
		}

		public string Title
		{
			get { return state.Title; }
			set { state.Title = value; }
		}

		public const int NavigationModeStandard = 0;
		public const int NavigationModeTabs = 2;

		readonly List<Tab> tabs = new List<Tab>();
		Tab selected;
		int navigationMode;

		/// <summary>Standard (no tabs) or tabs; the tabs show only in tab mode.</summary>
		public int NavigationMode
		{
			get { return navigationMode; }
			set
			{
				navigationMode = value;
				state.Tabs = value == NavigationModeTabs ? new List<string>() : null;
				state.SelectTab = value == NavigationModeTabs ? (Action<int>)(position => SelectTab(tabs[position])) : null;
				if (value == NavigationModeTabs)
				{
					state.Tabs.AddRange(tabs.Select(t => t.Text));
				}
			}
		}

		public Tab NewTab()
		{
			return new Tab(this);
		}

		/// <summary>Adds a tab at the end; the first tab added is selected.</summary>
		public void AddTab(Tab tab)
		{
			tab.Position = tabs.Count;
			tabs.Add(tab);
			state.Tabs?.Add(tab.Text);
			if (selected == null)
			{
				SelectTab(tab);
			}
		}

		public void SelectTab(Tab tab)
		{
			if (selected == tab)
			{
				return;
			}
			selected = tab;
			state.SelectedTab = tab.Position;
			tab.Selected();
		}

		public void SetSelectedNavigationItem(int position)
		{
			if (navigationMode != NavigationModeTabs)
			{
				throw new InvalidOperationException("setSelectedNavigationIndex not valid for current navigation mode");
			}
			SelectTab(tabs[position]);
		}

		public int SelectedNavigationIndex
		{
			get { return selected == null ? -1 : selected.Position; }
		}

		public class TabEventArgs : EventArgs
		{
		}

		public class Tab : Java.Lang.Object
		{
			readonly ActionBar bar;

			internal Tab(ActionBar bar)
			{
				this.bar = bar;
			}

			public int Position { get; internal set; } = -1;

			public string Text { get; private set; }

			public Tab SetText(string text)
			{
				Text = text;
				return this;
			}

			public event EventHandler<TabEventArgs> TabSelected;

			internal void Selected()
			{
				TabSelected?.Invoke(this, new TabEventArgs());
			}
		}
	}

	/// <summary>The AppCompat alert dialog: the platform one, with a custom view.</summary>
	public class AlertDialog : Android.App.AlertDialog
	{
		protected internal AlertDialog(Context context) : base(context)
		{
		}

		public void SetView(View view)
		{
			Controller.View = view;
		}

		public class Builder : Java.Lang.Object
		{
			readonly Context context;
			readonly AlertController p = new AlertController();
			string title;

			/// <summary>
			/// themeResId is ignored in this stub, unlike the support builder, which applies that
			/// theme to the dialog.
			/// </summary>
			public Builder(Context context, int themeResId)
			{
				this.context = context;
			}

			public Builder SetTitle(string title)
			{
				this.title = title;
				return this;
			}

			public Builder SetMessage(string message)
			{
				p.Message = message;
				return this;
			}

			/// <summary>
			/// The icon is ignored in this stub, unlike the support builder, which shows it in the
			/// dialog's title.
			/// </summary>
			public Builder SetIcon(int iconId)
			{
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

			public AlertDialog Create()
			{
				var dialog = new AlertDialog(context);
				dialog.SetTitle(title);
				dialog.SetMessage(p.Message);
				foreach (var button in p.Buttons)
				{
					dialog.Controller.Buttons[button.Key] = button.Value;
				}
				return dialog;
			}
		}
	}
}

namespace Android.Support.V7.Widget
{
	public class RecyclerView : ViewGroup
	{
		public RecyclerView(Context context) : base(context)
		{
		}
	}
}

namespace Android.Support.Design.Widget
{
	public class FloatingActionButton : Android.Widget.ImageButton
	{
		public FloatingActionButton(Context context) : base(context)
		{
		}

		public FloatingActionButton(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}
	}
}
