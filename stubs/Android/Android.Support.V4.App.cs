// Stand-in for the Android platform: the Support v4 library's app part (fragments, fragment manager, pager adapters, notifications, task stacks).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Android.Support.V4.App
{
	using View = Android.Views.View;

	/// <summary>An activity that hosts support fragments; its lifecycle methods move its fragments along.</summary>
	public class FragmentActivity : Activity
	{
		FragmentManager fragments;
		bool viewsCreated;
		int nextRequestIndex;
		readonly Dictionary<int, Fragment> requests = new Dictionary<int, Fragment>();

		public FragmentActivity()
		{
		}

		protected FragmentActivity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		public FragmentManager SupportFragmentManager
		{
			get
			{
				if (fragments == null)
				{
					fragments = new FragmentManager(this);
				}
				return fragments;
			}
		}

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			SupportFragmentManager.MoveToState(Fragment.FragmentState.Created);
		}

		protected override void OnStart()
		{
			base.OnStart();
			if (!viewsCreated)
			{
				viewsCreated = true;
				SupportFragmentManager.MoveToState(Fragment.FragmentState.ActivityCreated);
			}
			SupportFragmentManager.ExecutePendingTransactions();
			SupportFragmentManager.MoveToState(Fragment.FragmentState.Started);
		}

		protected override void OnPostResume()
		{
			base.OnPostResume();
			SupportFragmentManager.ExecutePendingTransactions();
			SupportFragmentManager.MoveToState(Fragment.FragmentState.Resumed);
		}

		protected override void OnPause()
		{
			base.OnPause();
			SupportFragmentManager.MoveToState(Fragment.FragmentState.Started);
		}

		protected override void OnStop()
		{
			base.OnStop();
			SupportFragmentManager.MoveToState(Fragment.FragmentState.ActivityCreated);
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			SupportFragmentManager.DestroyAll();
		}

		public override void OnBackPressed()
		{
			if (!SupportFragmentManager.PopBackStackImmediate())
			{
				base.OnBackPressed();
			}
		}

		public virtual void SupportInvalidateOptionsMenu()
		{
			InvalidateOptionsMenu();
		}

		/// <summary>The request code carries the fragment's slot in its upper 16 bits, as the support library does.</summary>
		internal void StartActivityFromFragment(Fragment fragment, Intent intent, int requestCode)
		{
			if (requestCode == -1)
			{
				StartActivity(intent);
				return;
			}
			if ((requestCode & unchecked((int)0xffff0000)) != 0)
			{
				throw new ArgumentException("Can only use lower 16 bits for requestCode");
			}
			int index = ++nextRequestIndex & 0x7fff;
			requests[index] = fragment;
			StartActivityForResult(intent, (index << 16) + (requestCode & 0xffff));
		}

		protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
		{
			int index = requestCode >> 16;
			Fragment fragment;
			if (index != 0 && requests.TryGetValue(index, out fragment))
			{
				requests.Remove(index);
				fragment.OnActivityResult(requestCode & 0xffff, (int)resultCode, data);
				return;
			}
			base.OnActivityResult(requestCode, resultCode, data);
		}

		IEnumerable<Fragment> MenuFragments
		{
			get { return SupportFragmentManager.Added.Where(f => f.HasMenu && f.MenuVisible && !f.IsHidden).ToList(); }
		}

		internal override bool DispatchCreateOptionsMenu(IMenu menu)
		{
			bool show = OnCreateOptionsMenu(menu);
			foreach (Fragment fragment in MenuFragments)
			{
				fragment.OnCreateOptionsMenu(menu, MenuInflater);
				show = true;
			}
			return show;
		}

		internal override bool DispatchPrepareOptionsMenu(IMenu menu)
		{
			bool show = OnPrepareOptionsMenu(menu);
			foreach (Fragment fragment in MenuFragments)
			{
				fragment.OnPrepareOptionsMenu(menu);
			}
			return show;
		}

		internal override bool DispatchOptionsItemSelected(IMenuItem item)
		{
			if (OnOptionsItemSelected(item))
			{
				return true;
			}
			foreach (Fragment fragment in MenuFragments)
			{
				if (fragment.OnOptionsItemSelected(item))
				{
					return true;
				}
			}
			return NavigateUpFromHome(item);
		}

		internal virtual bool NavigateUpFromHome(IMenuItem item)
		{
			if (item.ItemId == Android.Resource.Id.Home && Record?.Bar != null && Record.Bar.HomeAsUp)
			{
				return OnNavigateUp();
			}
			return false;
		}

		internal override bool DispatchContextItemSelected(IMenuItem item)
		{
			if (OnContextItemSelected(item))
			{
				return true;
			}
			foreach (Fragment fragment in SupportFragmentManager.Added.ToList())
			{
				if (!fragment.IsHidden && fragment.UserVisibleHint && fragment.OnContextItemSelected(item))
				{
					return true;
				}
			}
			return false;
		}
	}

	/// <summary>
	/// A part of an activity's screen with its own lifecycle, which follows the host activity's
	/// state once the fragment is added (and stops at Created while detached).
	/// </summary>
	public class Fragment : Java.Lang.Object, View.IOnCreateContextMenuListener
	{
		internal enum FragmentState
		{
			Initializing = 0,
			Created = 1,
			ActivityCreated = 2,
			Started = 3,
			Resumed = 4,
		}

		internal FragmentState State;
		internal FragmentManager Manager;
		internal int FragmentId;
		internal int ContainerId;
		internal string TagName;
		internal bool FromLayout;
		internal bool Detached;
		internal bool HasMenu;
		internal bool MenuVisible = true;
		bool hidden;

		public Fragment()
		{
		}

		protected Fragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		public FragmentActivity Activity { get; internal set; }

		public Context Context
		{
			get { return Activity; }
		}

		public View View { get; internal set; }

		public Bundle Arguments { get; set; }

		public int Id
		{
			get { return FragmentId; }
		}

		public string Tag
		{
			get { return TagName; }
		}

		public FragmentManager FragmentManager
		{
			get { return Manager; }
		}

		public FragmentManager ChildFragmentManager
		{
			get { return Manager; }
		}

		public bool IsAdded
		{
			get { return Activity != null && Manager != null && Manager.Added.Contains(this); }
		}

		public bool IsDetached
		{
			get { return Detached; }
		}

		public bool IsHidden
		{
			get { return hidden; }
		}

		public bool IsInLayout
		{
			get { return FromLayout; }
		}

		public bool IsRemoving
		{
			get { return Manager != null && !Manager.Added.Contains(this) && !Detached; }
		}

		public bool IsResumed
		{
			get { return State == FragmentState.Resumed; }
		}

		public bool IsVisible
		{
			get { return IsAdded && !hidden && View != null && View.IsAttachedToWindow && View.Visibility == ViewStates.Visible; }
		}

		public bool RetainInstance { get; set; }

		public bool UserVisibleHint { get; set; } = true;

		public Resources Resources
		{
			get
			{
				if (Activity == null)
				{
					throw new InvalidOperationException("Fragment " + this + " not attached to Activity");
				}
				return Activity.Resources;
			}
		}

		public LayoutInflater LayoutInflater
		{
			get { return LayoutInflater.From(Activity); }
		}

		public string GetString(int resId)
		{
			return Resources.GetString(resId);
		}

		public string GetString(int resId, params Java.Lang.Object[] formatArgs)
		{
			return Resources.GetString(resId, formatArgs);
		}

		public void SetHasOptionsMenu(bool hasMenu)
		{
			HasMenu = hasMenu;
			if (IsAdded && !hidden)
			{
				Activity.InvalidateOptionsMenu();
			}
		}

		public void SetMenuVisibility(bool menuVisible)
		{
			MenuVisible = menuVisible;
		}

		internal void SetHidden(bool value)
		{
			if (hidden == value)
			{
				return;
			}
			hidden = value;
			if (View != null)
			{
				View.Visibility = value ? ViewStates.Gone : ViewStates.Visible;
			}
			OnHiddenChanged(value);
		}

		public void StartActivity(Intent intent)
		{
			HostOrThrow().StartActivity(intent);
		}

		public void StartActivityForResult(Intent intent, int requestCode)
		{
			HostOrThrow().StartActivityFromFragment(this, intent, requestCode);
		}

		public void RequestPermissions(string[] permissions, int requestCode)
		{
			Phone.RequestPermissions(HostOrThrow().Record, this, permissions, requestCode);
		}

		FragmentActivity HostOrThrow()
		{
			return Activity ?? throw new InvalidOperationException("Fragment " + this + " not attached to Activity");
		}

		public void RegisterForContextMenu(View view)
		{
			view.SetOnCreateContextMenuListener(this);
		}

		public void UnregisterForContextMenu(View view)
		{
			view.SetOnCreateContextMenuListener(null);
		}

		public virtual void OnAttach(Context context)
		{
			if (context is Android.App.Activity activity)
			{
				OnAttach(activity);
			}
		}

		public virtual void OnAttach(Android.App.Activity activity)
		{
		}

		public virtual void OnCreate(Bundle savedInstanceState)
		{
		}

		public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			return null;
		}

		public virtual void OnViewCreated(View view, Bundle savedInstanceState)
		{
		}

		public virtual void OnActivityCreated(Bundle savedInstanceState)
		{
		}

		public virtual void OnStart()
		{
		}

		public virtual void OnResume()
		{
		}

		public virtual void OnPause()
		{
		}

		public virtual void OnStop()
		{
		}

		public virtual void OnDestroyView()
		{
		}

		public virtual void OnDestroy()
		{
		}

		public virtual void OnDetach()
		{
		}

		public virtual void OnSaveInstanceState(Bundle outState)
		{
		}

		public virtual void OnHiddenChanged(bool hidden)
		{
		}

		public virtual void OnConfigurationChanged(Configuration newConfig)
		{
		}

		public virtual void OnActivityResult(int requestCode, int resultCode, Intent data)
		{
		}

		public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
		{
		}

		public virtual void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
		{
		}

		public virtual void OnPrepareOptionsMenu(IMenu menu)
		{
		}

		public virtual bool OnOptionsItemSelected(IMenuItem item)
		{
			return false;
		}

		public virtual void OnCreateContextMenu(IContextMenu menu, View v, IContextMenuContextMenuInfo menuInfo)
		{
			Activity?.OnCreateContextMenu(menu, v, menuInfo);
		}

		public virtual bool OnContextItemSelected(IMenuItem item)
		{
			return false;
		}

		public override string ToString()
		{
			return GetType().Name + "{" + (FragmentId != 0 ? "id=0x" + FragmentId.ToString("x") : string.Empty) + (TagName != null ? " " + TagName : string.Empty) + "}";
		}
	}

	public class ListFragment : Fragment
	{
		sealed class ItemClicks : Java.Lang.Object, AdapterView.IOnItemClickListener
		{
			readonly ListFragment fragment;

			public ItemClicks(ListFragment fragment)
			{
				this.fragment = fragment;
			}

			public void OnItemClick(AdapterView parent, View view, int position, long id)
			{
				fragment.OnListItemClick((ListView)parent, view, position, id);
			}
		}

		ListView list;
		IListAdapter adapter;

		public ListFragment()
		{
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var root = new FrameLayout(Activity);
			root.AddView(new ListView(Activity) { Id = Android.Resource.Id.List });
			root.AddView(new TextView(Activity) { Id = Android.Resource.Id.Empty, Visibility = ViewStates.Gone });
			return root;
		}

		public override void OnViewCreated(View view, Bundle savedInstanceState)
		{
			base.OnViewCreated(view, savedInstanceState);
			EnsureList();
		}

		public override void OnDestroyView()
		{
			list = null;
			base.OnDestroyView();
		}

		void EnsureList()
		{
			if (list != null || View == null)
			{
				return;
			}
			list = View as ListView ?? View.FindViewById<ListView>(Android.Resource.Id.List);
			if (list == null)
			{
				throw new InvalidOperationException("Content has view with id attribute 'android.R.id.list' that is not a ListView class");
			}
			list.OnItemClickListener = new ItemClicks(this);
			list.EmptyView = View.FindViewById(Android.Resource.Id.Empty);
			if (adapter != null)
			{
				list.Adapter = adapter;
			}
		}

		public IListAdapter ListAdapter
		{
			get { return adapter; }
			set
			{
				adapter = value;
				if (list != null)
				{
					list.Adapter = value;
				}
			}
		}

		public ListView ListView
		{
			get
			{
				EnsureList();
				return list;
			}
		}

		public int SelectedItemPosition
		{
			get { return ListView.SelectedItemPosition; }
		}

		public void SetSelection(int position)
		{
			ListView.SetSelection(position);
		}

		public void SetEmptyText(string text)
		{
			TextView empty = View?.FindViewById<TextView>(Android.Resource.Id.Empty);
			if (empty != null)
			{
				empty.Text = text;
			}
		}

		public virtual void OnListItemClick(ListView l, View v, int position, long id)
		{
		}
	}

	/// <summary>A fragment shown as a dialog: its view goes into a dialog that shows while the fragment is started.</summary>
	public class DialogFragment : Fragment, IDialogInterfaceOnCancelListener, IDialogInterfaceOnDismissListener
	{
		bool dismissed;

		public Dialog Dialog { get; private set; }
		public bool Cancelable { get; set; } = true;
		public bool ShowsDialog { get; set; } = true;

		public virtual Dialog OnCreateDialog(Bundle savedInstanceState)
		{
			return new Dialog(Activity);
		}

		public virtual void Show(FragmentManager manager, string tag)
		{
			dismissed = false;
			manager.BeginTransaction().Add(this, tag).Commit();
		}

		public virtual void Dismiss()
		{
			if (dismissed)
			{
				return;
			}
			dismissed = true;
			Dialog?.Dismiss();
			Manager?.BeginTransaction().Remove(this).CommitAllowingStateLoss();
		}

		public virtual void OnCancel(IDialogInterface dialog)
		{
		}

		public virtual void OnDismiss(IDialogInterface dialog)
		{
			Dismiss();
		}

		public override void OnActivityCreated(Bundle savedInstanceState)
		{
			base.OnActivityCreated(savedInstanceState);
			if (!ShowsDialog)
			{
				return;
			}
			Dialog = OnCreateDialog(savedInstanceState);
			if (View != null)
			{
				if (View.Parent is ViewGroup parent)
				{
					parent.RemoveView(View);
				}
				Dialog.SetContentView(View);
			}
			Dialog.SetCancelable(Cancelable);
			Dialog.SetOnCancelListener(this);
			Dialog.SetOnDismissListener(this);
		}

		public override void OnStart()
		{
			base.OnStart();
			if (Dialog != null && !dismissed)
			{
				Dialog.Show();
			}
		}

		public override void OnStop()
		{
			base.OnStop();
			Dialog?.Hide();
		}

		public override void OnDestroyView()
		{
			base.OnDestroyView();
			if (Dialog != null)
			{
				dismissed = true;
				Dialog.Dismiss();
				Dialog = null;
			}
		}
	}

	public class FragmentManager : Java.Lang.Object
	{
		internal readonly FragmentActivity Host;
		internal readonly List<Fragment> Added = new List<Fragment>();
		readonly List<Fragment> active = new List<Fragment>();
		readonly List<FragmentTransaction> pending = new List<FragmentTransaction>();
		readonly List<FragmentTransaction> backStack = new List<FragmentTransaction>();
		Fragment.FragmentState current;
		bool executing;
		bool execScheduled;
		bool destroyed;

		internal FragmentManager(FragmentActivity host)
		{
			Host = host;
		}

		public FragmentTransaction BeginTransaction()
		{
			return new FragmentTransaction(this);
		}

		public IList<Fragment> Fragments
		{
			get { return Added.ToList(); }
		}

		public bool IsDestroyed
		{
			get { return destroyed; }
		}

		public int BackStackEntryCount
		{
			get { return backStack.Count; }
		}

		public Fragment FindFragmentById(int id)
		{
			return Added.LastOrDefault(f => f.FragmentId == id) ?? active.LastOrDefault(f => f.FragmentId == id);
		}

		public Fragment FindFragmentByTag(string tag)
		{
			return tag == null ? null : Added.LastOrDefault(f => f.TagName == tag) ?? active.LastOrDefault(f => f.TagName == tag);
		}

		internal void Enqueue(FragmentTransaction transaction)
		{
			pending.Add(transaction);
			if (!execScheduled)
			{
				execScheduled = true;
				Phone.Post(() =>
				{
					execScheduled = false;
					ExecutePendingTransactions();
				});
			}
		}

		public bool ExecutePendingTransactions()
		{
			if (executing)
			{
				throw new InvalidOperationException("FragmentManager is already executing transactions");
			}
			bool any = false;
			while (pending.Count > 0 && !destroyed)
			{
				FragmentTransaction transaction = pending[0];
				pending.RemoveAt(0);
				Execute(transaction);
				any = true;
			}
			return any;
		}

		internal void ExecuteNow(FragmentTransaction transaction)
		{
			Execute(transaction);
		}

		void Execute(FragmentTransaction transaction)
		{
			executing = true;
			try
			{
				foreach (FragmentTransaction.Op op in transaction.Ops)
				{
					Apply(op, transaction.ToBackStack);
				}
			}
			finally
			{
				executing = false;
			}
			if (transaction.ToBackStack)
			{
				backStack.Add(transaction);
			}
		}

		void Apply(FragmentTransaction.Op op, bool toBackStack)
		{
			Fragment f = op.Fragment;
			switch (op.Kind)
			{
				case FragmentTransaction.OpKind.Add:
					AddFragment(f, op.ContainerId, op.Tag);
					break;
				case FragmentTransaction.OpKind.Replace:
					op.Replaced = Added.Where(a => a.ContainerId == op.ContainerId && a != f).ToList();
					foreach (Fragment old in op.Replaced)
					{
						RemoveFragment(old, toBackStack);
					}
					AddFragment(f, op.ContainerId, op.Tag);
					break;
				case FragmentTransaction.OpKind.Remove:
					RemoveFragment(f, toBackStack);
					break;
				case FragmentTransaction.OpKind.Hide:
					f.SetHidden(true);
					break;
				case FragmentTransaction.OpKind.Show:
					f.SetHidden(false);
					break;
				case FragmentTransaction.OpKind.Detach:
					if (!f.Detached)
					{
						f.Detached = true;
						Added.Remove(f);
						Move(f);
					}
					break;
				case FragmentTransaction.OpKind.Attach:
					if (f.Detached)
					{
						f.Detached = false;
						Added.Add(f);
						Move(f);
					}
					break;
			}
		}

		void AddFragment(Fragment f, int containerId, string tag)
		{
			if (Added.Contains(f))
			{
				throw new InvalidOperationException("Fragment already added: " + f);
			}
			if (containerId != 0)
			{
				f.ContainerId = containerId;
				f.FragmentId = containerId;
			}
			if (tag != null)
			{
				f.TagName = tag;
			}
			f.Manager = this;
			f.Detached = false;
			Added.Add(f);
			if (!active.Contains(f))
			{
				active.Add(f);
			}
			Move(f);
		}

		void RemoveFragment(Fragment f, bool keepInstance)
		{
			Added.Remove(f);
			if (keepInstance)
			{
				f.Detached = true;
			}
			Move(f);
		}

		public void PopBackStack()
		{
			Phone.Post(() => PopBackStackImmediate());
		}

		/// <summary>Undoes the last back-stack transaction.</summary>
		public bool PopBackStackImmediate()
		{
			ExecutePendingTransactions();
			if (backStack.Count == 0)
			{
				return false;
			}
			FragmentTransaction transaction = backStack[backStack.Count - 1];
			backStack.RemoveAt(backStack.Count - 1);
			foreach (FragmentTransaction.Op op in Enumerable.Reverse(transaction.Ops).ToList())
			{
				Fragment f = op.Fragment;
				switch (op.Kind)
				{
					case FragmentTransaction.OpKind.Add:
						RemoveFragment(f, false);
						break;
					case FragmentTransaction.OpKind.Replace:
						RemoveFragment(f, false);
						foreach (Fragment old in op.Replaced ?? new List<Fragment>())
						{
							old.Detached = false;
							Added.Add(old);
							Move(old);
						}
						break;
					case FragmentTransaction.OpKind.Remove:
						f.Detached = false;
						Added.Add(f);
						Move(f);
						break;
					case FragmentTransaction.OpKind.Hide:
						f.SetHidden(false);
						break;
					case FragmentTransaction.OpKind.Show:
						f.SetHidden(true);
						break;
					case FragmentTransaction.OpKind.Detach:
						f.Detached = false;
						Added.Add(f);
						Move(f);
						break;
					case FragmentTransaction.OpKind.Attach:
						f.Detached = true;
						Added.Remove(f);
						Move(f);
						break;
				}
			}
			return true;
		}

		internal void MoveToState(Fragment.FragmentState state)
		{
			current = state;
			foreach (Fragment f in active.ToList())
			{
				Move(f);
			}
		}

		internal void DestroyAll()
		{
			current = Fragment.FragmentState.Initializing;
			destroyed = true;
			foreach (Fragment f in active.ToList())
			{
				Added.Remove(f);
				f.Detached = false;
				Move(f);
			}
		}

		Fragment.FragmentState Target(Fragment f)
		{
			if (Added.Contains(f))
			{
				return current;
			}
			if (f.Detached && !destroyed)
			{
				return current < Fragment.FragmentState.Created ? current : Fragment.FragmentState.Created;
			}
			return Fragment.FragmentState.Initializing;
		}

		void Move(Fragment f)
		{
			Fragment.FragmentState target = Target(f);
			while (f.State < target)
			{
				switch (f.State)
				{
					case Fragment.FragmentState.Initializing:
						f.Activity = Host;
						f.Manager = this;
						f.State = Fragment.FragmentState.Created;
						f.OnAttach((Context)Host);
						f.OnCreate(null);
						break;
					case Fragment.FragmentState.Created:
						if (!f.FromLayout)
						{
							CreateView(f);
						}
						f.State = Fragment.FragmentState.ActivityCreated;
						f.OnActivityCreated(null);
						break;
					case Fragment.FragmentState.ActivityCreated:
						f.State = Fragment.FragmentState.Started;
						f.OnStart();
						break;
					case Fragment.FragmentState.Started:
						f.State = Fragment.FragmentState.Resumed;
						f.OnResume();
						break;
				}
				target = Target(f);
			}
			while (f.State > target)
			{
				switch (f.State)
				{
					case Fragment.FragmentState.Resumed:
						f.State = Fragment.FragmentState.Started;
						f.OnPause();
						break;
					case Fragment.FragmentState.Started:
						f.State = Fragment.FragmentState.ActivityCreated;
						f.OnStop();
						break;
					case Fragment.FragmentState.ActivityCreated:
						f.State = Fragment.FragmentState.Created;
						f.OnDestroyView();
						if (f.View?.Parent is ViewGroup parent)
						{
							parent.RemoveView(f.View);
						}
						f.View = null;
						break;
					case Fragment.FragmentState.Created:
						f.State = Fragment.FragmentState.Initializing;
						f.OnDestroy();
						f.OnDetach();
						f.Activity = null;
						active.Remove(f);
						break;
				}
				target = Target(f);
			}
		}

		void CreateView(Fragment f)
		{
			ViewGroup container = null;
			if (f.ContainerId != 0)
			{
				container = Host.FindViewById(f.ContainerId) as ViewGroup;
				if (container == null)
				{
					throw new ArgumentException("No view found for id 0x" + f.ContainerId.ToString("x") + " (" + Android.Content.Res.AppResources.IdName(f.ContainerId) + ") for fragment " + f);
				}
			}
			View view = f.OnCreateView(LayoutInflater.From(Host), container, null);
			f.View = view;
			if (view != null)
			{
				if (container != null)
				{
					container.AddView(view);
				}
				if (f.IsHidden)
				{
					view.Visibility = ViewStates.Gone;
				}
				f.OnViewCreated(view, null);
			}
		}

		/// <summary>A &lt;fragment&gt; element of a layout: the fragment is created, added, and its view returned for the tree.</summary>
		internal View InflateFragment(AttributeSet attrs, ViewGroup parent)
		{
			string className = attrs.GetAttributeValue(AttributeSet.AndroidNs, "name") ?? attrs.ClassAttribute;
			string idText = attrs.GetAttributeValue(AttributeSet.AndroidNs, "id");
			int id = idText == null ? 0 : Android.Content.Res.AppResources.IdOf(idText);
			string tag = attrs.GetAttributeValue(AttributeSet.AndroidNs, "tag");
			Type type = Phone.AppAssemblies.SelectMany(a => a.GetTypes())
				.FirstOrDefault(t => typeof(Fragment).IsAssignableFrom(t) && string.Equals(t.FullName, className, StringComparison.OrdinalIgnoreCase));
			if (type == null)
			{
				throw new InflateException("Binary XML file " + attrs.PositionDescription + ": Error inflating class fragment " + className, null);
			}
			var fragment = (Fragment)Activator.CreateInstance(type);
			fragment.FromLayout = true;
			fragment.FragmentId = id != 0 ? id : parent?.Id ?? 0;
			fragment.ContainerId = parent?.Id ?? 0;
			fragment.TagName = tag;
			fragment.Manager = this;
			Added.Add(fragment);
			active.Add(fragment);
			fragment.Activity = Host;
			fragment.State = Fragment.FragmentState.Created;
			fragment.OnAttach((Context)Host);
			fragment.OnCreate(null);
			View view = fragment.OnCreateView(LayoutInflater.From(Host), parent, null);
			if (view == null)
			{
				throw new InvalidOperationException("Fragment " + className + " did not create a view.");
			}
			if (id != 0)
			{
				view.Id = id;
			}
			fragment.View = view;
			fragment.OnViewCreated(view, null);
			Phone.Post(() => Move(fragment));
			return view;
		}
	}

	public class FragmentTransaction : Java.Lang.Object
	{
		internal enum OpKind
		{
			Add,
			Replace,
			Remove,
			Hide,
			Show,
			Detach,
			Attach,
		}

		internal sealed class Op
		{
			public OpKind Kind;
			public Fragment Fragment;
			public int ContainerId;
			public string Tag;
			public List<Fragment> Replaced;
		}

		public const int TransitFragmentOpen = 4097;
		public const int TransitFragmentClose = 8194;
		public const int TransitFragmentFade = 4099;

		readonly FragmentManager manager;
		internal readonly List<Op> Ops = new List<Op>();
		internal bool ToBackStack;
		bool committed;

		internal FragmentTransaction(FragmentManager manager)
		{
			this.manager = manager;
		}

		FragmentTransaction Do(OpKind kind, Fragment fragment, int containerId = 0, string tag = null)
		{
			Ops.Add(new Op { Kind = kind, Fragment = fragment, ContainerId = containerId, Tag = tag });
			return this;
		}

		public FragmentTransaction Add(int containerViewId, Fragment fragment)
		{
			return Do(OpKind.Add, fragment, containerViewId);
		}

		public FragmentTransaction Add(int containerViewId, Fragment fragment, string tag)
		{
			return Do(OpKind.Add, fragment, containerViewId, tag);
		}

		public FragmentTransaction Add(Fragment fragment, string tag)
		{
			return Do(OpKind.Add, fragment, 0, tag);
		}

		public FragmentTransaction Replace(int containerViewId, Fragment fragment)
		{
			return Do(OpKind.Replace, fragment, containerViewId);
		}

		public FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag)
		{
			return Do(OpKind.Replace, fragment, containerViewId, tag);
		}

		public FragmentTransaction Remove(Fragment fragment)
		{
			return Do(OpKind.Remove, fragment);
		}

		public FragmentTransaction Hide(Fragment fragment)
		{
			return Do(OpKind.Hide, fragment);
		}

		public FragmentTransaction Show(Fragment fragment)
		{
			return Do(OpKind.Show, fragment);
		}

		public FragmentTransaction Detach(Fragment fragment)
		{
			return Do(OpKind.Detach, fragment);
		}

		public FragmentTransaction Attach(Fragment fragment)
		{
			return Do(OpKind.Attach, fragment);
		}

		public FragmentTransaction AddToBackStack(string name)
		{
			ToBackStack = true;
			return this;
		}

		public FragmentTransaction SetTransition(int transit)
		{
			return this;
		}

		public FragmentTransaction SetCustomAnimations(int enter, int exit)
		{
			return this;
		}

		public FragmentTransaction SetCustomAnimations(int enter, int exit, int popEnter, int popExit)
		{
			return this;
		}

		public bool IsEmpty
		{
			get { return Ops.Count == 0; }
		}

		void Committing()
		{
			if (committed)
			{
				throw new InvalidOperationException("commit already called");
			}
			committed = true;
		}

		public int Commit()
		{
			Committing();
			manager.Enqueue(this);
			return 0;
		}

		public int CommitAllowingStateLoss()
		{
			return Commit();
		}

		public void CommitNow()
		{
			Committing();
			manager.ExecuteNow(this);
		}

		public void CommitNowAllowingStateLoss()
		{
			CommitNow();
		}
	}

	/// <summary>One fragment per page, removed when its page leaves the pager's window (state is not kept).</summary>
	public abstract class FragmentStatePagerAdapter : Android.Support.V4.View.PagerAdapter
	{
		readonly FragmentManager manager;
		readonly List<Fragment> fragments = new List<Fragment>();
		FragmentTransaction transaction;
		Fragment primary;

		protected FragmentStatePagerAdapter(FragmentManager fm)
		{
			manager = fm;
		}

		public abstract Fragment GetItem(int position);

		public override void StartUpdate(ViewGroup container)
		{
			if (container.Id == -1)
			{
				throw new InvalidOperationException("ViewPager with adapter " + this + " requires a view id");
			}
		}

		public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
		{
			if (fragments.Count > position && fragments[position] != null)
			{
				return fragments[position];
			}
			if (transaction == null)
			{
				transaction = manager.BeginTransaction();
			}
			Fragment fragment = GetItem(position);
			fragment.SetMenuVisibility(false);
			fragment.UserVisibleHint = false;
			while (fragments.Count <= position)
			{
				fragments.Add(null);
			}
			fragments[position] = fragment;
			transaction.Add(container.Id, fragment);
			return fragment;
		}

		public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object objectValue)
		{
			var fragment = (Fragment)objectValue;
			if (transaction == null)
			{
				transaction = manager.BeginTransaction();
			}
			if (position < fragments.Count && fragments[position] == fragment)
			{
				fragments[position] = null;
			}
			transaction.Remove(fragment);
			if (primary == fragment)
			{
				primary = null;
			}
		}

		public override void SetPrimaryItem(ViewGroup container, int position, Java.Lang.Object objectValue)
		{
			var fragment = objectValue as Fragment;
			if (fragment == primary)
			{
				return;
			}
			if (primary != null)
			{
				primary.SetMenuVisibility(false);
				primary.UserVisibleHint = false;
			}
			if (fragment != null)
			{
				fragment.SetMenuVisibility(true);
				fragment.UserVisibleHint = true;
			}
			primary = fragment;
		}

		public override void FinishUpdate(ViewGroup container)
		{
			if (transaction != null)
			{
				FragmentTransaction done = transaction;
				transaction = null;
				done.CommitNowAllowingStateLoss();
			}
		}

		public override bool IsViewFromObject(View view, Java.Lang.Object objectValue)
		{
			return ((Fragment)objectValue).View == view;
		}
	}

	/// <summary>One fragment per page, kept (detached) when its page leaves the pager's window.</summary>
	public abstract class FragmentPagerAdapter : Android.Support.V4.View.PagerAdapter
	{
		readonly FragmentManager manager;
		FragmentTransaction transaction;
		Fragment primary;

		protected FragmentPagerAdapter(FragmentManager fm)
		{
			manager = fm;
		}

		public abstract Fragment GetItem(int position);

		public virtual long GetItemId(int position)
		{
			return position;
		}

		public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
		{
			if (transaction == null)
			{
				transaction = manager.BeginTransaction();
			}
			string name = "android:switcher:" + container.Id + ":" + GetItemId(position);
			Fragment fragment = manager.FindFragmentByTag(name);
			if (fragment != null)
			{
				transaction.Attach(fragment);
			}
			else
			{
				fragment = GetItem(position);
				transaction.Add(container.Id, fragment, name);
			}
			if (fragment != primary)
			{
				fragment.SetMenuVisibility(false);
				fragment.UserVisibleHint = false;
			}
			return fragment;
		}

		public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object objectValue)
		{
			if (transaction == null)
			{
				transaction = manager.BeginTransaction();
			}
			transaction.Detach((Fragment)objectValue);
		}

		public override void SetPrimaryItem(ViewGroup container, int position, Java.Lang.Object objectValue)
		{
			var fragment = objectValue as Fragment;
			if (fragment == primary)
			{
				return;
			}
			if (primary != null)
			{
				primary.SetMenuVisibility(false);
				primary.UserVisibleHint = false;
			}
			if (fragment != null)
			{
				fragment.SetMenuVisibility(true);
				fragment.UserVisibleHint = true;
			}
			primary = fragment;
		}

		public override void FinishUpdate(ViewGroup container)
		{
			if (transaction != null)
			{
				FragmentTransaction done = transaction;
				transaction = null;
				done.CommitNowAllowingStateLoss();
			}
		}

		public override bool IsViewFromObject(View view, Java.Lang.Object objectValue)
		{
			return ((Fragment)objectValue).View == view;
		}
	}

	public class NotificationCompat
	{
		public const int PriorityMin = -2;
		public const int PriorityLow = -1;
		public const int PriorityDefault = 0;
		public const int PriorityHigh = 1;
		public const int PriorityMax = 2;
		public const int DefaultSound = 1;
		public const int DefaultVibrate = 2;
		public const int DefaultLights = 4;
		public const int DefaultAll = -1;
		public const int VisibilityPublic = 1;
		public const int VisibilityPrivate = 0;
		public const int VisibilitySecret = -1;

		public abstract class Style : Java.Lang.Object
		{
			internal abstract void Apply(Notification notification);
		}

		public class BigTextStyle : Style
		{
			string bigText;
			string title;
			string summary;

			public BigTextStyle()
			{
			}

			public BigTextStyle(Builder builder)
			{
				builder.SetStyle(this);
			}

			public BigTextStyle BigText(string text)
			{
				bigText = text;
				return this;
			}

			public BigTextStyle BigText(Java.Lang.ICharSequence text)
			{
				return BigText(text?.ToString());
			}

			public BigTextStyle SetBigContentTitle(string title)
			{
				this.title = title;
				return this;
			}

			public BigTextStyle SetBigContentTitle(Java.Lang.ICharSequence title)
			{
				return SetBigContentTitle(title?.ToString());
			}

			public BigTextStyle SetSummaryText(string text)
			{
				summary = text;
				return this;
			}

			internal override void Apply(Notification notification)
			{
				if (bigText != null)
				{
					notification.Extras.PutString(Notification.ExtraBigText, bigText);
				}
				if (title != null)
				{
					notification.Extras.PutString("android.title.big", title);
				}
				if (summary != null)
				{
					notification.Extras.PutString("android.summaryText", summary);
				}
			}
		}

		public class Builder : Java.Lang.Object
		{
			readonly Context context;
			string channelId;
			string title;
			string text;
			Style style;
			PendingIntent contentIntent;
			PendingIntent deleteIntent;
			NotificationFlags flags;
			NotificationDefaults defaults;
			Android.Net.Uri sound;
			int icon;
			long when = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

			public Builder(Context context)
			{
				this.context = context;
			}

			public Builder(Context context, string channelId)
			{
				this.context = context;
				this.channelId = channelId;
			}

			Builder Flag(NotificationFlags flag, bool on)
			{
				flags = on ? flags | flag : flags & ~flag;
				return this;
			}

			public Builder SetSmallIcon(int icon)
			{
				this.icon = icon;
				return this;
			}

			public Builder SetLargeIcon(Android.Graphics.Bitmap icon)
			{
				return this;
			}

			public Builder SetContentTitle(string title)
			{
				this.title = title;
				return this;
			}

			public Builder SetContentTitle(Java.Lang.ICharSequence title)
			{
				return SetContentTitle(title?.ToString());
			}

			public Builder SetContentText(string text)
			{
				this.text = text;
				return this;
			}

			public Builder SetContentText(Java.Lang.ICharSequence text)
			{
				return SetContentText(text?.ToString());
			}

			public Builder SetTicker(string tickerText)
			{
				return this;
			}

			public Builder SetSubText(string text)
			{
				return this;
			}

			public Builder SetStyle(Style style)
			{
				this.style = style;
				return this;
			}

			public Builder SetAutoCancel(bool autoCancel)
			{
				return Flag(NotificationFlags.AutoCancel, autoCancel);
			}

			public Builder SetOngoing(bool ongoing)
			{
				return Flag(NotificationFlags.OngoingEvent, ongoing);
			}

			public Builder SetOnlyAlertOnce(bool onlyAlertOnce)
			{
				return Flag(NotificationFlags.OnlyAlertOnce, onlyAlertOnce);
			}

			public Builder SetSound(Android.Net.Uri sound)
			{
				this.sound = sound;
				return this;
			}

			public Builder SetDefaults(int defaults)
			{
				this.defaults = (NotificationDefaults)defaults;
				return this;
			}

			public Builder SetVibrate(long[] pattern)
			{
				return this;
			}

			public Builder SetLights(int argb, int onMs, int offMs)
			{
				return this;
			}

			public Builder SetPriority(int priority)
			{
				return this;
			}

			public Builder SetCategory(string category)
			{
				return this;
			}

			public Builder SetVisibility(int visibility)
			{
				return this;
			}

			public Builder SetColor(int argb)
			{
				return this;
			}

			public Builder SetNumber(int number)
			{
				return this;
			}

			public Builder SetProgress(int max, int progress, bool indeterminate)
			{
				return this;
			}

			public Builder SetWhen(long when)
			{
				this.when = when;
				return this;
			}

			public Builder SetChannelId(string channelId)
			{
				this.channelId = channelId;
				return this;
			}

			public Builder SetContentIntent(PendingIntent intent)
			{
				contentIntent = intent;
				return this;
			}

			public Builder SetDeleteIntent(PendingIntent intent)
			{
				deleteIntent = intent;
				return this;
			}

			public Notification Build()
			{
				var notification = new Notification
				{
					ContentIntent = contentIntent,
					DeleteIntent = deleteIntent,
					Flags = flags,
					Defaults = defaults,
					ChannelId = channelId,
					Icon = icon,
					Sound = sound,
					When = when,
				};
				if (title != null)
				{
					notification.Extras.PutString(Notification.ExtraTitle, title);
				}
				if (text != null)
				{
					notification.Extras.PutString(Notification.ExtraText, text);
				}
				style?.Apply(notification);
				return notification;
			}

			public Notification Notification
			{
				get { return Build(); }
			}
		}

		public static Bundle GetExtras(Notification notification)
		{
			return notification.Extras;
		}
	}

	public sealed class NotificationManagerCompat : Java.Lang.Object
	{
		readonly NotificationManager manager;

		NotificationManagerCompat(Context context)
		{
			manager = (NotificationManager)context.GetSystemService(Context.NotificationService);
		}

		public static NotificationManagerCompat From(Context context)
		{
			return new NotificationManagerCompat(context);
		}

		public void Notify(int id, Notification notification)
		{
			manager.Notify(id, notification);
		}

		public void Cancel(int id)
		{
			manager.Cancel(id);
		}

		public void CancelAll()
		{
			manager.CancelAll();
		}
	}

	/// <summary>Intents for a whole task: the declared parents (ActivityAttribute.ParentActivity) of an activity, then the activity.</summary>
	public sealed class TaskStackBuilder : Java.Lang.Object
	{
		readonly Context context;
		readonly List<Intent> intents = new List<Intent>();

		TaskStackBuilder(Context context)
		{
			this.context = context;
		}

		public static TaskStackBuilder Create(Context context)
		{
			return new TaskStackBuilder(context);
		}

		public int IntentCount
		{
			get { return intents.Count; }
		}

		public TaskStackBuilder AddNextIntent(Intent nextIntent)
		{
			intents.Add(nextIntent);
			return this;
		}

		public TaskStackBuilder AddNextIntentWithParentStack(Intent nextIntent)
		{
			if (nextIntent.ComponentType != null)
			{
				AddParentStack(nextIntent.ComponentType);
			}
			return AddNextIntent(nextIntent);
		}

		public TaskStackBuilder AddParentStack(Android.App.Activity sourceActivity)
		{
			return AddParentStack(sourceActivity.GetType());
		}

		public TaskStackBuilder AddParentStack(Java.Lang.Class sourceActivityClass)
		{
			return AddParentStack(sourceActivityClass.Type);
		}

		TaskStackBuilder AddParentStack(Type type)
		{
			int insertAt = intents.Count;
			Type parent = Phone.ActivityAttributeOf(type)?.ParentActivity;
			while (parent != null)
			{
				intents.Insert(insertAt, new Intent(context, parent));
				parent = Phone.ActivityAttributeOf(parent)?.ParentActivity;
			}
			return this;
		}

		public Intent EditIntentAt(int index)
		{
			return intents[index];
		}

		Intent[] TaskIntents()
		{
			if (intents.Count == 0)
			{
				throw new InvalidOperationException("No intents added to TaskStackBuilder; cannot getPendingIntent");
			}
			Intent[] all = intents.Select(i => new Intent(i)).ToArray();
			all[0].AddFlags(ActivityFlags.NewTask | ActivityFlags.ClearTask);
			return all;
		}

		public PendingIntent GetPendingIntent(int requestCode, int flags)
		{
			return PendingIntent.GetActivities(context, requestCode, TaskIntents(), (PendingIntentFlags)flags);
		}

		public void StartActivities()
		{
			Phone.StartActivities(TaskIntents());
		}
	}

	public static class ActivityCompat
	{
		public static void RequestPermissions(Android.App.Activity activity, string[] permissions, int requestCode)
		{
			activity.RequestPermissions(permissions, requestCode);
		}

		public static bool ShouldShowRequestPermissionRationale(Android.App.Activity activity, string permission)
		{
			return activity.ShouldShowRequestPermissionRationale(permission);
		}

		public static Permission CheckSelfPermission(Context context, string permission)
		{
			return context.CheckSelfPermission(permission);
		}

		public static void FinishAffinity(Android.App.Activity activity)
		{
			activity.FinishAffinity();
		}

		public static bool InvalidateOptionsMenu(Android.App.Activity activity)
		{
			activity.InvalidateOptionsMenu();
			return true;
		}
	}

	public static class NavUtils
	{
		public static Intent GetParentActivityIntent(Android.App.Activity sourceActivity)
		{
			return sourceActivity.ParentActivityIntent;
		}

		public static void NavigateUpTo(Android.App.Activity sourceActivity, Intent upIntent)
		{
			sourceActivity.NavigateUpTo(upIntent);
		}

		public static void NavigateUpFromSameTask(Android.App.Activity sourceActivity)
		{
			Intent upIntent = sourceActivity.ParentActivityIntent ?? throw new ArgumentException("Activity " + sourceActivity.GetType().Name + " does not have a parent activity name specified.");
			sourceActivity.NavigateUpTo(upIntent);
		}

		public static bool ShouldUpRecreateTask(Android.App.Activity sourceActivity, Intent targetIntent)
		{
			return false;
		}
	}
}
