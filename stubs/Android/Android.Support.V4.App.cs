// Stand-in for the Android platform: the Support v4 library's app part (fragments, fragment manager, pager adapters, notifications, task stacks).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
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
			SupportFragmentManager.MoveToState(Fragment.FragmentState.Started);
		}

		protected override void OnPostResume()
		{
			base.OnPostResume();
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

		internal override bool DispatchContextItemSelected(IMenuItem item)
		{
			if (OnContextItemSelected(item))
			{
				return true;
			}
			foreach (Fragment fragment in SupportFragmentManager.Added.ToList())
			{
				if (fragment.UserVisibleHint && fragment.OnContextItemSelected(item))
				{
					return true;
				}
			}
			return false;
		}
	}

	/// <summary>
	/// A part of an activity's screen with its own lifecycle, which follows the host activity's
	/// state once the fragment is added.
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
		internal int FragmentId;
		internal int ContainerId;
		internal string TagName;
		internal bool FromLayout;

		public Fragment()
		{
		}

		public FragmentActivity Activity { get; internal set; }

		public View View { get; internal set; }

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

		public void StartActivity(Intent intent)
		{
			HostOrThrow().StartActivity(intent);
		}

		public void StartActivityForResult(Intent intent, int requestCode)
		{
			HostOrThrow().StartActivityFromFragment(this, intent, requestCode);
		}

		FragmentActivity HostOrThrow()
		{
			return Activity ?? throw new InvalidOperationException("Fragment " + this + " not attached to Activity");
		}

		public void RegisterForContextMenu(View view)
		{
			view.SetOnCreateContextMenuListener(this);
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

		public virtual void OnActivityResult(int requestCode, int resultCode, Intent data)
		{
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

		public virtual void OnListItemClick(ListView l, View v, int position, long id)
		{
		}
	}

	public class FragmentManager : Java.Lang.Object
	{
		internal readonly FragmentActivity Host;
		internal readonly List<Fragment> Added = new List<Fragment>();
		readonly List<Fragment> active = new List<Fragment>();
		Fragment.FragmentState current;

		internal FragmentManager(FragmentActivity host)
		{
			Host = host;
		}

		public FragmentTransaction BeginTransaction()
		{
			return new FragmentTransaction(this);
		}

		public Fragment FindFragmentById(int id)
		{
			return Added.LastOrDefault(f => f.FragmentId == id) ?? active.LastOrDefault(f => f.FragmentId == id);
		}

		internal void Execute(FragmentTransaction transaction)
		{
			foreach (FragmentTransaction.Op op in transaction.Ops)
			{
				if (op.Remove)
				{
					Added.Remove(op.Fragment);
					Move(op.Fragment);
				}
				else
				{
					AddFragment(op.Fragment, op.ContainerId);
				}
			}
		}

		void AddFragment(Fragment f, int containerId)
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
			Added.Add(f);
			if (!active.Contains(f))
			{
				active.Add(f);
			}
			Move(f);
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
			foreach (Fragment f in active.ToList())
			{
				Added.Remove(f);
				Move(f);
			}
		}

		Fragment.FragmentState Target(Fragment f)
		{
			return Added.Contains(f) ? current : Fragment.FragmentState.Initializing;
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
						f.State = Fragment.FragmentState.Created;
						f.OnAttach((Context)Host);
						// The saved state passed here is always null, unlike the support library,
						// which hands a recreated fragment its saved bundle in OnCreate and the
						// later lifecycle calls.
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
		internal sealed class Op
		{
			public bool Remove;
			public Fragment Fragment;
			public int ContainerId;
		}

		readonly FragmentManager manager;
		internal readonly List<Op> Ops = new List<Op>();
		bool committed;

		internal FragmentTransaction(FragmentManager manager)
		{
			this.manager = manager;
		}

		public FragmentTransaction Add(int containerViewId, Fragment fragment)
		{
			Ops.Add(new Op { Fragment = fragment, ContainerId = containerViewId });
			return this;
		}

		public FragmentTransaction Remove(Fragment fragment)
		{
			Ops.Add(new Op { Remove = true, Fragment = fragment });
			return this;
		}

		public void CommitNowAllowingStateLoss()
		{
			if (committed)
			{
				throw new InvalidOperationException("commit already called");
			}
			committed = true;
			manager.Execute(this);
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
				primary.UserVisibleHint = false;
			}
			if (fragment != null)
			{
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
		public abstract class Style : Java.Lang.Object
		{
			internal abstract void Apply(Notification notification);
		}

		public class BigTextStyle : Style
		{
			string bigText;
			string title;

			public BigTextStyle()
			{
			}

			public BigTextStyle BigText(string text)
			{
				bigText = text;
				return this;
			}

			public BigTextStyle SetBigContentTitle(string title)
			{
				this.title = title;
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
			}
		}

		public class Builder : Java.Lang.Object
		{
			string title;
			string text;
			Style style;
			PendingIntent contentIntent;
			NotificationFlags flags;

			public Builder(Context context)
			{
			}

			/// <summary>
			/// The channel id is ignored in this stub, unlike the support library, which sets it on
			/// the built notification.
			/// </summary>
			public Builder(Context context, string channelId)
			{
			}

			Builder Flag(NotificationFlags flag, bool on)
			{
				flags = on ? flags | flag : flags & ~flag;
				return this;
			}

			/// <summary>
			/// The icon is ignored in this stub, unlike the support library, which sets it as the
			/// notification's small icon.
			/// </summary>
			public Builder SetSmallIcon(int icon)
			{
				return this;
			}

			public Builder SetContentTitle(string title)
			{
				this.title = title;
				return this;
			}

			public Builder SetContentText(string text)
			{
				this.text = text;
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

			/// <summary>
			/// The sound is ignored in this stub, unlike the support library, which stores it on
			/// the built notification.
			/// </summary>
			public Builder SetSound(Android.Net.Uri sound)
			{
				return this;
			}

			/// <summary>
			/// The defaults are ignored in this stub, unlike the support library, which stores them
			/// on the built notification.
			/// </summary>
			public Builder SetDefaults(int defaults)
			{
				return this;
			}

			public Builder SetContentIntent(PendingIntent intent)
			{
				contentIntent = intent;
				return this;
			}

			public Notification Build()
			{
				var notification = new Notification
				{
					ContentIntent = contentIntent,
					Flags = flags,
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

		public TaskStackBuilder AddNextIntent(Intent nextIntent)
		{
			intents.Add(nextIntent);
			return this;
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
	}
}
