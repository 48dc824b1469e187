// Stand-in for the Android platform: the phone's activity manager and window manager (back stack, lifecycles, dialogs, toasts, menus, permission prompt).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Views;

namespace Android.Runtime
{
	public static partial class Phone
	{
		internal static readonly List<ActivityRecord> Stack = new List<ActivityRecord>();
		internal static readonly List<Tuple<Dialog, Activity>> DialogList = new List<Tuple<Dialog, Activity>>();
		static readonly List<string> toasts = new List<string>();
		static readonly List<string> crashes = new List<string>();
		static bool reconcileScheduled;
		static int pendingAsyncOperations;

		#region Main thread synchronization context

		/// <summary>Continuations of awaits started on the main thread run on the main thread.</summary>
		sealed class MainSynchronizationContext : SynchronizationContext
		{
			public override void Post(SendOrPostCallback d, object state)
			{
				Phone.Post(() => d(state));
			}

			public override void Send(SendOrPostCallback d, object state)
			{
				Run(() => d(state));
			}

			public override void OperationStarted()
			{
				Interlocked.Increment(ref pendingAsyncOperations);
			}

			public override void OperationCompleted()
			{
				Interlocked.Decrement(ref pendingAsyncOperations);
			}

			public override SynchronizationContext CreateCopy()
			{
				return this;
			}
		}

		internal static void InstallMainContext()
		{
			SynchronizationContext.SetSynchronizationContext(new MainSynchronizationContext());
		}

		#endregion

		#region Manifest

		internal static ActivityAttribute ActivityAttributeOf(Type type)
		{
			return type.GetCustomAttribute<ActivityAttribute>(false);
		}

		/// <summary>The activity declared with MainLauncher = true in the app assemblies.</summary>
		public static Type MainLauncherActivity
		{
			get
			{
				return AppAssemblies.SelectMany(a => a.GetTypes())
					.FirstOrDefault(t => typeof(Activity).IsAssignableFrom(t) && ActivityAttributeOf(t)?.MainLauncher == true);
			}
		}

		static string ApplicationTheme
		{
			get { return Application?.GetType().GetCustomAttribute<ApplicationAttribute>()?.Theme; }
		}

		static string ApplicationLabel
		{
			get { return Application?.GetType().GetCustomAttribute<ApplicationAttribute>()?.Label ?? ManifestLabel; }
		}

		static string ResolveLabel(string label)
		{
			return label != null && label.StartsWith("@", StringComparison.Ordinal) ? AppResources.ResolveText(label) : label;
		}

		static ActivityRecord NewRecord(Intent intent)
		{
			Type type = intent.ComponentType;
			ActivityAttribute attribute = ActivityAttributeOf(type);
			string theme = attribute?.Theme ?? ApplicationTheme;
			bool floating = false;
			bool hasBar = true;
			if (theme != null)
			{
				string platform = AppResources.ThemeChain(theme).Last();
				floating = AppResources.ThemeItem(theme, "android:windowIsFloating", "windowIsFloating") == "true"
					|| AppResources.ThemeItem(theme, "android:windowIsTranslucent", "windowIsTranslucent") == "true"
					|| platform.Contains("Dialog");
				hasBar = !floating && !platform.Contains("NoActionBar") && !platform.Contains("NoTitleBar")
					&& AppResources.ThemeItem(theme, "windowActionBar", "android:windowActionBar") != "false"
					&& AppResources.ThemeItem(theme, "windowNoTitle", "android:windowNoTitle") != "true";
			}
			string label = ResolveLabel(attribute?.Label ?? ApplicationLabel) ?? type.Name;
			return new ActivityRecord
			{
				Intent = intent,
				Type = type,
				Attribute = attribute,
				Floating = floating,
				NoHistory = attribute?.NoHistory == true || (intent.Flags & ActivityFlags.NoHistory) != 0,
				Bar = hasBar ? new ActionBarState { Title = label } : null,
			};
		}

		#endregion

		#region Starting activities

		/// <summary>
		/// Resolves the intent now (an undeclared activity or an intent nothing handles throws, as
		/// startActivity does) and launches it on the main thread.
		/// </summary>
		internal static void StartActivity(Intent intent, Activity caller, int requestCode)
		{
			Intent copy = Resolve(intent);
			Post(() => Launch(copy, caller?.Record, requestCode));
		}

		static Intent Resolve(Intent intent)
		{
			var copy = new Intent(intent);
			Type type = copy.ComponentType;
			if (type != null)
			{
				if (!typeof(Activity).IsAssignableFrom(type) || ActivityAttributeOf(type) == null)
				{
					throw new ActivityNotFoundException("Unable to find explicit activity class {" + Phone.PackageName + "/" + type.FullName + "}; have you declared this activity in your AndroidManifest.xml?");
				}
				return copy;
			}
			Type filtered = AppAssemblies.SelectMany(a => a.GetTypes())
				.FirstOrDefault(t => typeof(Activity).IsAssignableFrom(t) && t.GetCustomAttributes<IntentFilterAttribute>().Any(f => f.Actions != null && f.Actions.Contains(copy.Action)));
			if (filtered != null)
			{
				copy.Component = new ComponentName(Application ?? (Context)new ContextImpl(), Java.Lang.Class.FromType(filtered));
				return copy;
			}
			if (copy.Action == Intent.ActionView)
			{
				return copy;
			}
			throw new ActivityNotFoundException("No Activity found to handle " + copy);
		}

		/// <summary>Starts the app the way the launcher does: its task if one exists, else the activity in a new task (the app's process, and so its Application, lives on).</summary>
		public static void Launch(Type activityType)
		{
			Run(() =>
			{
				if (Stack.Any(r => !r.Finishing))
				{
					return;
				}
				var intent = new Intent(Intent.ActionMain);
				intent.AddCategory(Intent.CategoryLauncher);
				intent.SetFlags(ActivityFlags.NewTask);
				intent.Component = new ComponentName(Application, Java.Lang.Class.FromType(activityType));
				Launch(Resolve(intent), null, -1);
			});
		}

		static bool IsSingleTop(ActivityRecord record, Intent intent)
		{
			return (intent.Flags & ActivityFlags.SingleTop) != 0 || (record.Attribute != null && record.Attribute.LaunchMode != LaunchMode.Multiple);
		}

		static void Launch(Intent intent, ActivityRecord caller, int requestCode)
		{
			ActivityFlags flags = intent.Flags;
			if ((flags & ActivityFlags.ClearTask) != 0 && (flags & ActivityFlags.NewTask) != 0)
			{
				foreach (ActivityRecord r in Stack)
				{
					MarkFinishing(r);
				}
			}
			Type type = intent.ComponentType;
			if (type != null)
			{
				ActivityRecord top = Stack.LastOrDefault(r => !r.Finishing);
				ActivityRecord existing = Stack.LastOrDefault(r => !r.Finishing && !r.External && r.Type == type);
				LaunchMode mode = ActivityAttributeOf(type)?.LaunchMode ?? LaunchMode.Multiple;
				if (existing != null && ((flags & ActivityFlags.ClearTop) != 0 || mode == LaunchMode.SingleTask || mode == LaunchMode.SingleInstance))
				{
					foreach (ActivityRecord above in Stack.Skip(Stack.IndexOf(existing) + 1))
					{
						MarkFinishing(above);
					}
					if (IsSingleTop(existing, intent))
					{
						existing.PendingNewIntents.Add(intent);
						ScheduleReconcile();
						return;
					}
					MarkFinishing(existing);
				}
				else if (top != null && !top.External && top.Type == type && IsSingleTop(top, intent))
				{
					top.PendingNewIntents.Add(intent);
					ScheduleReconcile();
					return;
				}
				else if (existing != null && (flags & ActivityFlags.ReorderToFront) != 0)
				{
					Stack.Remove(existing);
					Stack.Add(existing);
					existing.PendingNewIntents.Add(intent);
					ScheduleReconcile();
					return;
				}
			}
			ActivityRecord record = type != null ? NewRecord(intent) : new ActivityRecord { Intent = intent, External = true };
			if (requestCode >= 0 && caller != null)
			{
				record.ResultTo = caller;
				record.RequestCode = requestCode;
			}
			Stack.Add(record);
			ScheduleReconcile();
		}

		/// <summary>A task built from several intents (a notification's back stack): all are stacked, only the top is created.</summary>
		internal static void StartActivities(Intent[] intents)
		{
			Intent[] resolved = intents.Select(Resolve).ToArray();
			Post(() =>
			{
				if ((resolved[0].Flags & ActivityFlags.ClearTask) != 0 || (resolved[0].Flags & ActivityFlags.NewTask) != 0 && (resolved[0].Flags & ActivityFlags.ClearTop) != 0)
				{
					foreach (ActivityRecord r in Stack)
					{
						MarkFinishing(r);
					}
				}
				for (int i = 0; i < resolved.Length - 1; i++)
				{
					Stack.Add(NewRecord(resolved[i]));
				}
				Launch(resolved[resolved.Length - 1], null, -1);
			});
		}

		/// <summary>From a PendingIntent: a new task if the app has none.</summary>
		internal static void StartActivityFromOutside(Intent intent)
		{
			var copy = new Intent(intent);
			copy.AddFlags(ActivityFlags.NewTask);
			StartActivity(copy, null, -1);
		}

		static void MarkFinishing(ActivityRecord record)
		{
			if (record.Finishing)
			{
				return;
			}
			record.Finishing = true;
			if (record.ResultTo != null && !record.ResultTo.Finishing)
			{
				Result code = record.Activity?.ResultCode ?? Result.Canceled;
				Intent data = record.Activity?.ResultData;
				record.ResultTo.PendingResults.Add(Tuple.Create(record.RequestCode, code, data));
			}
		}

		internal static void FinishActivity(ActivityRecord record)
		{
			if (record == null)
			{
				return;
			}
			if (IsMainThread)
			{
				MarkFinishing(record);
				ScheduleReconcile();
			}
			else
			{
				Post(() =>
				{
					MarkFinishing(record);
					ScheduleReconcile();
				});
			}
		}

		#endregion

		#region Lifecycle

		static void ScheduleReconcile()
		{
			if (reconcileScheduled)
			{
				return;
			}
			reconcileScheduled = true;
			Post(() =>
			{
				reconcileScheduled = false;
				while (Step())
				{
				}
			});
		}

		static bool Covered(ActivityRecord top)
		{
			return permissionPrompt != null && permissionPrompt.Record == top;
		}

		static bool IsVisible(ActivityRecord record)
		{
			foreach (ActivityRecord above in Stack.Skip(Stack.IndexOf(record) + 1))
			{
				if (!above.Finishing && !above.Floating)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>One lifecycle transition toward the wanted state of the stack; false when nothing is left to do.</summary>
		static bool Step()
		{
			ActivityRecord top = Stack.LastOrDefault(r => !r.Finishing);
			foreach (ActivityRecord r in Stack.ToList())
			{
				if (r.State == ActivityState.Resumed && (r != top || Covered(r) || r.PendingNewIntents.Count > 0))
				{
					Transition(r, () =>
					{
						r.State = ActivityState.Paused;
						r.Activity.PerformPause(r != top);
					});
					return true;
				}
			}
			if (top != null && !top.External)
			{
				switch (top.State)
				{
					case ActivityState.Initialized:
						Transition(top, () => Create(top));
						return true;
					case ActivityState.Created:
					case ActivityState.Stopped:
						bool restart = top.State == ActivityState.Stopped;
						Transition(top, () =>
						{
							top.State = ActivityState.Started;
							top.Activity.PerformStart(restart);
							top.Activity.ShowWindow(true);
						});
						return true;
					case ActivityState.Started:
					case ActivityState.Paused:
						if (Covered(top))
						{
							break;
						}
						Transition(top, () => Resume(top));
						return true;
				}
			}
			foreach (ActivityRecord r in Stack.ToList())
			{
				if (r.Finishing || r == top || r.External)
				{
					continue;
				}
				bool visible = IsVisible(r);
				if (!visible && (r.State == ActivityState.Started || r.State == ActivityState.Paused))
				{
					Transition(r, () => Stop(r));
					return true;
				}
				if (visible && r.State == ActivityState.Stopped)
				{
					Transition(r, () =>
					{
						r.State = ActivityState.Paused;
						r.Activity.PerformStart(true);
						r.Activity.ShowWindow(true);
					});
					return true;
				}
			}
			foreach (ActivityRecord r in Stack.ToList())
			{
				if (!r.Finishing)
				{
					continue;
				}
				switch (r.State)
				{
					case ActivityState.Started:
					case ActivityState.Paused:
						Transition(r, () => Stop(r));
						return true;
					case ActivityState.Created:
					case ActivityState.Stopped:
						Transition(r, () => Destroy(r));
						return true;
					default:
						Stack.Remove(r);
						return true;
				}
			}
			return false;
		}

		/// <summary>Runs one lifecycle call; if the app throws, the crash is reported and the activity is dropped.</summary>
		static void Transition(ActivityRecord record, Action action)
		{
			try
			{
				action();
			}
			catch (Exception e)
			{
				// An exception thrown from a lifecycle callback only drops this one activity, and
				// the rest of the stack and the app keep running. On Android an uncaught exception
				// ends the app's whole process instead.
				Crash(e);
				record.Finishing = true;
				record.State = ActivityState.Destroyed;
				DismissDialogsOf(record.Activity);
				Stack.Remove(record);
			}
		}

		static void Create(ActivityRecord record)
		{
			Activity activity = (Activity)Activator.CreateInstance(record.Type);
			record.Activity = activity;
			activity.Attach(record);
			record.State = ActivityState.Created;
			activity.PerformCreate();
		}

		static void Resume(ActivityRecord record)
		{
			Activity activity = record.Activity;
			while (record.PendingNewIntents.Count > 0)
			{
				Intent intent = record.PendingNewIntents[0];
				record.PendingNewIntents.RemoveAt(0);
				activity.PerformNewIntent(intent);
			}
			while (record.PendingResults.Count > 0)
			{
				var result = record.PendingResults[0];
				record.PendingResults.RemoveAt(0);
				activity.PerformActivityResult(result.Item1, result.Item2, result.Item3);
			}
			if (record.Finishing)
			{
				return;
			}
			record.State = ActivityState.Resumed;
			activity.PerformResume();
			if (record.Bar != null && record.MenuInvalid)
			{
				Post(() =>
				{
					if (record.State == ActivityState.Resumed)
					{
						BuildOptionsMenu(record);
					}
				});
			}
		}

		static void Stop(ActivityRecord record)
		{
			record.State = ActivityState.Stopped;
			record.Activity.PerformStop();
			if (record.NoHistory && !record.Finishing)
			{
				MarkFinishing(record);
			}
		}

		static void Destroy(ActivityRecord record)
		{
			record.State = ActivityState.Destroyed;
			Stack.Remove(record);
			try
			{
				record.Activity.PerformDestroy();
			}
			finally
			{
				DismissDialogsOf(record.Activity);
				if (permissionPrompt != null && permissionPrompt.Record == record)
				{
					permissionPrompt = null;
				}
				if (openMenu != null && openMenu.Item2 == record)
				{
					openMenu = null;
				}
			}
		}

		/// <summary>The activity behind a context (an activity, or a wrapper around one).</summary>
		public static Activity ActivityOf(Context context)
		{
			while (context != null)
			{
				if (context is Activity activity)
				{
					return activity;
				}
				context = (context as ContextWrapper)?.BaseContext;
			}
			return null;
		}

		internal static ActivityRecord TopRecord
		{
			get { return Stack.LastOrDefault(r => !r.Finishing); }
		}

		/// <summary>The activity in front, or null (none, or another app's activity is in front).</summary>
		public static Activity CurrentActivity
		{
			get
			{
				ActivityRecord top = TopRecord;
				return top == null || top.External ? null : top.Activity;
			}
		}

		#endregion

		#region Dialogs, toasts, crashes

		internal static void AddDialog(Dialog dialog, Activity owner)
		{
			lock (Sync)
			{
				DialogList.Add(Tuple.Create(dialog, owner));
			}
		}

		internal static void RemoveDialog(Dialog dialog)
		{
			lock (Sync)
			{
				DialogList.RemoveAll(d => d.Item1 == dialog);
			}
		}

		static void DismissDialogsOf(Activity activity)
		{
			List<Dialog> leaked;
			lock (Sync)
			{
				leaked = DialogList.Where(d => d.Item2 == activity).Select(d => d.Item1).ToList();
			}
			foreach (Dialog dialog in leaked)
			{
				Console.Error.WriteLine("E/WindowManager: Activity " + activity.GetType().FullName + " has leaked a window that was originally added here");
				dialog.Dismiss();
			}
		}

		/// <summary>The dialogs shown over the activity in front, oldest first.</summary>
		internal static IList<Dialog> ScreenDialogs
		{
			get
			{
				Activity current = CurrentActivity;
				lock (Sync)
				{
					return DialogList.Where(d => d.Item2 == current).Select(d => d.Item1).ToList();
				}
			}
		}

		internal static void ShowToast(string text)
		{
			lock (Sync)
			{
				toasts.Add(text ?? string.Empty);
			}
		}

		/// <summary>Toasts shown since the last call.</summary>
		public static IList<string> TakeToasts()
		{
			lock (Sync)
			{
				var shown = toasts.ToList();
				toasts.Clear();
				return shown;
			}
		}

		/// <summary>Uncaught exceptions of the app since the last call (the phone keeps running).</summary>
		public static IList<string> TakeCrashes()
		{
			lock (Sync)
			{
				var list = crashes.ToList();
				crashes.Clear();
				return list;
			}
		}

		static void RecordCrash(Exception e)
		{
			lock (Sync)
			{
				crashes.Add(e.GetType().FullName + ": " + e.Message);
			}
		}

		/// <summary>All texts of a view tree, for a toast with a custom view.</summary>
		internal static IEnumerable<string> TextsOf(View view)
		{
			if (view is Android.Widget.TextView text && !string.IsNullOrEmpty(text.Text))
			{
				yield return text.Text;
			}
			if (view is ViewGroup group)
			{
				foreach (View child in group.Children.ToList())
				{
					foreach (string s in TextsOf(child))
					{
						yield return s;
					}
				}
			}
		}

		#endregion

		#region Menus

		static Tuple<Android.Views.Menu, ActivityRecord, bool> openMenu;

		internal static Context MenuContext
		{
			get { return (Context)CurrentActivity ?? Application; }
		}

		/// <summary>A long press asked for a context menu: the view and its parents fill it; shown if it has items.</summary>
		internal static bool ShowContextMenu(View view, IContextMenuContextMenuInfo info)
		{
			var menu = new Android.Views.Menu { Info = info };
			view.CreateContextMenu(menu, info);
			if (!menu.HasVisibleItems)
			{
				return false;
			}
			Activity activity = ActivityOf(view.Context) ?? CurrentActivity;
			openMenu = Tuple.Create(menu, activity?.Record, true);
			return true;
		}

		internal static void CloseMenus(Android.Views.Menu menu)
		{
			if (openMenu != null && (menu == null || openMenu.Item1 == menu))
			{
				var closed = openMenu;
				openMenu = null;
				if (closed.Item3 && closed.Item2?.Activity != null)
				{
					closed.Item2.Activity.OnContextMenuClosed(closed.Item1);
				}
			}
		}

		static void BuildOptionsMenu(ActivityRecord record)
		{
			var menu = new Android.Views.Menu();
			record.MenuInvalid = false;
			record.OptionsMenu = record.Activity.OnCreateOptionsMenu(menu) ? menu : null;
		}

		/// <summary>The options menu of the activity in front, built (or rebuilt after an invalidate) and prepared as on opening it.</summary>
		internal static Android.Views.Menu OptionsMenu()
		{
			ActivityRecord record = TopRecord;
			if (record == null || record.External || record.Activity == null)
			{
				return null;
			}
			if (record.OptionsMenu == null || record.MenuInvalid)
			{
				BuildOptionsMenu(record);
			}
			if (record.OptionsMenu != null && !record.Activity.OnPrepareOptionsMenu(record.OptionsMenu))
			{
				return null;
			}
			return record.OptionsMenu;
		}

		internal static Android.Views.Menu OpenContextMenu
		{
			get { return openMenu?.Item1; }
		}

		internal static void SelectContextItem(Android.Views.MenuItem item)
		{
			var menu = openMenu;
			openMenu = null;
			if (item.HasSubMenu)
			{
				openMenu = Tuple.Create(item.Sub, menu?.Item2, true);
				return;
			}
			Activity activity = menu?.Item2?.Activity;
			if (activity != null)
			{
				activity.DispatchContextItemSelected(item);
				activity.OnContextMenuClosed(menu.Item1);
			}
		}

		internal static void SelectOptionsItem(Android.Views.MenuItem item)
		{
			if (item.HasSubMenu)
			{
				openMenu = Tuple.Create(item.Sub, TopRecord, false);
				return;
			}
			CurrentActivity?.DispatchOptionsItemSelected(item);
		}

		#endregion

		#region Permissions

		internal sealed class PermissionRequest
		{
			public ActivityRecord Record;
			public string[] Permissions;
			public Permission[] Results;
			public int RequestCode;
			public int Asking = -1;
		}

		static PermissionRequest permissionPrompt;

		/// <summary>The runtime ("dangerous") permissions the code asks about.</summary>
		static readonly string[] dangerousPermissions =
		{
			Android.Manifest.Permission.WriteExternalStorage,
		};

		static string PermissionsFile
		{
			get { return Path.Combine(Folder("system"), "granted-permissions"); }
		}

		static HashSet<string> GrantedPermissions()
		{
			string file = PermissionsFile;
			return File.Exists(file) ? new HashSet<string>(File.ReadAllLines(file).Where(l => l.Length > 0)) : new HashSet<string>();
		}

		/// <summary>Install-time permissions are always granted; runtime ones once the user allowed them (kept in the data folder).</summary>
		public static Permission CheckPermission(string permission)
		{
			if (DeclaredPermissions != null && !DeclaredPermissions.Contains(permission))
			{
				return Permission.Denied;
			}
			// Only the one permission in dangerousPermissions is treated as a runtime permission
			// here. So on API 23 and later, any other declared permission (camera or location, for
			// example) comes back granted without a prompt. Android instead prompts for every
			// permission of the dangerous protection level.
			if (SdkInt < BuildVersionCodes.M || !dangerousPermissions.Contains(permission))
			{
				return Permission.Granted;
			}
			lock (Sync)
			{
				return GrantedPermissions().Contains(permission) ? Permission.Granted : Permission.Denied;
			}
		}

		internal static void RequestPermissions(ActivityRecord record, string[] permissions, int requestCode)
		{
			string[] copy = permissions.ToArray();
			Post(() =>
			{
				var request = new PermissionRequest { Record = record, Permissions = copy, RequestCode = requestCode, Results = new Permission[copy.Length] };
				if (permissionPrompt != null)
				{
					request.Permissions = new string[0];
					request.Results = new Permission[0];
					DeliverPermissions(request);
					return;
				}
				for (int i = 0; i < copy.Length; i++)
				{
					request.Results[i] = CheckPermission(copy[i]);
				}
				permissionPrompt = request;
				AskNextPermission();
			});
		}

		/// <summary>Only runtime permissions the manifest asks for are put to the user; others stay denied.</summary>
		static void AskNextPermission()
		{
			PermissionRequest request = permissionPrompt;
			int next = Array.FindIndex(request.Results, request.Asking + 1, r => r == Permission.Denied);
			while (next >= 0 && DeclaredPermissions != null && !DeclaredPermissions.Contains(request.Permissions[next]))
			{
				next = next + 1 < request.Results.Length ? Array.FindIndex(request.Results, next + 1, r => r == Permission.Denied) : -1;
			}
			if (next >= 0)
			{
				request.Asking = next;
				ScheduleReconcile();
				return;
			}
			permissionPrompt = null;
			DeliverPermissions(request);
			ScheduleReconcile();
		}

		static void DeliverPermissions(PermissionRequest request)
		{
			if (request.Record?.Activity == null || request.Record.State == ActivityState.Destroyed)
			{
				return;
			}
			request.Record.Activity.OnRequestPermissionsResult(request.RequestCode, request.Permissions, request.Results);
		}

		/// <summary>The permission the prompt asks for, or null when no prompt is shown.</summary>
		public static string PermissionPrompt
		{
			get
			{
				PermissionRequest request = permissionPrompt;
				return request == null || request.Asking < 0 ? null : request.Permissions[request.Asking];
			}
		}

		internal static void AnswerPermission(bool allow)
		{
			PermissionRequest request = permissionPrompt;
			if (request == null || request.Asking < 0)
			{
				return;
			}
			string permission = request.Permissions[request.Asking];
			if (allow)
			{
				lock (Sync)
				{
					HashSet<string> granted = GrantedPermissions();
					granted.Add(permission);
					File.WriteAllLines(PermissionsFile, granted.OrderBy(p => p, StringComparer.Ordinal));
				}
				for (int i = 0; i < request.Permissions.Length; i++)
				{
					if (request.Permissions[i] == permission)
					{
						request.Results[i] = Permission.Granted;
					}
				}
			}
			AskNextPermission();
		}

		#endregion

		#region Idle

		static long activeRequests;
		static System.Diagnostics.Metrics.MeterListener requestListener;

		/// <summary>Counts the HTTP requests in flight, from the runtime's own http.client.active_requests meter.</summary>
		static void WatchNetwork()
		{
			lock (Sync)
			{
				if (requestListener != null)
				{
					return;
				}
				requestListener = new System.Diagnostics.Metrics.MeterListener();
				requestListener.InstrumentPublished = (instrument, listener) =>
				{
					if (instrument.Meter.Name == "System.Net.Http" && instrument.Name == "http.client.active_requests")
					{
						listener.EnableMeasurementEvents(instrument);
					}
				};
				requestListener.SetMeasurementEventCallback<long>((instrument, value, tags, state) => Interlocked.Add(ref activeRequests, value));
				requestListener.Start();
			}
		}

		static bool MainDueBefore(long time)
		{
			return MainLooper.NextDue <= time + Interlocked.Read(ref clockOffset);
		}

		static bool WorkersIdle()
		{
			lock (Sync)
			{
				return Services.Values.All(s => !(s is IntentService intentService) || intentService.IsIdle);
			}
		}

		static bool ThreadPoolIdle()
		{
			int maxWorkers, maxIo, freeWorkers, freeIo;
			ThreadPool.GetMaxThreads(out maxWorkers, out maxIo);
			ThreadPool.GetAvailableThreads(out freeWorkers, out freeIo);
			return ThreadPool.PendingWorkItemCount == 0 && maxWorkers - freeWorkers == 0;
		}

		/// <summary>
		/// Waits until the main thread has nothing due; then, while background work is pending
		/// (an IntentService handling an intent, a service running, an async method started on the
		/// main thread, thread-pool work, an HTTP request, a main-thread message due soon), up to
		/// settleMillis more, and again until the main thread is idle.
		/// </summary>
		public static void WaitForIdle(int settleMillis)
		{
			WatchNetwork();
			long settleUntil = System.Environment.TickCount64 + settleMillis;
			long hardLimit = System.Environment.TickCount64 + Math.Max(30000, settleMillis);
			long quietSince = -1;
			while (System.Environment.TickCount64 < hardLimit)
			{
				bool mainIdle = MainLooper.IsIdle;
				bool background = !WorkersIdle() || Volatile.Read(ref pendingAsyncOperations) > 0 || !ThreadPoolIdle() || RunningServices.Count > 0
					|| Interlocked.Read(ref activeRequests) > 0 || MainDueBefore(settleUntil);
				long now = System.Environment.TickCount64;
				if (mainIdle && (!background || now >= settleUntil))
				{
					if (quietSince < 0)
					{
						quietSince = now;
					}
					if (now - quietSince >= 30)
					{
						return;
					}
				}
				else
				{
					quietSince = -1;
				}
				Thread.Sleep(5);
			}
		}

		#endregion
	}
}
