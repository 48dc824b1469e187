// Stand-in for the Android platform: what the phone's screen shows, as text, and the user's input (touches, typing, keys, menus, dialogs, the permission prompt, notifications).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.Support.V4.View;
using Android.Support.V4.Widget;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;

namespace Android.Runtime
{
	public static partial class Phone
	{
		static readonly HashSet<Notification> shownNotifications = new HashSet<Notification>();

		static string Quote(string text)
		{
			if (text == null)
			{
				return "\"\"";
			}
			var quoted = new StringBuilder("\"");
			foreach (char c in text)
			{
				switch (c)
				{
					case '"':
						quoted.Append("\\\"");
						break;
					case '\\':
						quoted.Append("\\\\");
						break;
					case '\n':
						quoted.Append("\\n");
						break;
					case '\r':
						break;
					case '\t':
						quoted.Append("\\t");
						break;
					default:
						quoted.Append(c);
						break;
				}
			}
			return quoted.Append('"').ToString();
		}

		/// <summary>The name the screen gives a view id: its Resource.Id name, or null.</summary>
		public static string IdName(int id)
		{
			return id == -1 || id == 0 ? null : AppResources.IdName(id);
		}

		#region Screen text

		/// <summary>
		/// The screen as text: the activity in front with its visible views in layout order, the
		/// dialog over it, an open menu, the permission prompt or another app's activity; then the
		/// toasts, notifications and crashes that are new since the last call.
		/// </summary>
		public static string DescribeScreen()
		{
			return Run(() =>
			{
				var lines = new List<string>();
				DescribeForeground(lines);
				DescribeNews(lines);
				return string.Join("\n", lines);
			});
		}

		static void DescribeForeground(List<string> lines)
		{
			ActivityRecord top = TopRecord;
			if (top == null)
			{
				lines.Add("app closed");
				return;
			}
			if (top.External)
			{
				lines.Add(DescribeExternal(top.Intent));
			}
			else if (top.Activity != null)
			{
				string header = "activity " + top.Type.Name + (top.Floating ? " (dialog)" : string.Empty);
				if (top.Bar != null && top.Bar.Showing)
				{
					header += " " + Quote(top.Bar.Title);
					if (top.Bar.HomeAsUp)
					{
						header += " up";
					}
				}
				lines.Add(header);
				if (top.Bar != null && top.Bar.Showing && top.Bar.Tabs != null)
				{
					lines.Add("  tabs " + string.Join(" ", top.Bar.Tabs.Select((t, i) => i == top.Bar.SelectedTab ? "[" + t + "]" : t)));
				}
				foreach (View child in top.Activity.Window.Content.ShownChildren.ToList())
				{
					DescribeTree(child, 1, lines);
				}
				foreach (Dialog dialog in ScreenDialogs)
				{
					DescribeDialog(dialog, lines);
				}
			}
			Android.Views.Menu menu = OpenContextMenu;
			if (menu != null)
			{
				lines.Add("menu");
				DescribeMenuItems(menu, lines);
			}
			string permission = PermissionPrompt;
			if (permission != null)
			{
				lines.Add("permission " + permission + " (allow | deny)");
			}
		}

		static string DescribeExternal(Intent intent)
		{
			string data = intent.DataString;
			if (intent.Action == Intent.ActionView && data != null)
			{
				if (data.StartsWith("market:", StringComparison.Ordinal) || data.Contains("play.google.com/store"))
				{
					return "store " + data;
				}
				if (data.StartsWith("http:", StringComparison.Ordinal) || data.StartsWith("https:", StringComparison.Ordinal))
				{
					return "browser " + data;
				}
			}
			return "external " + intent.Action + (data != null ? " " + data : string.Empty);
		}

		static void DescribeDialog(Dialog dialog, List<string> lines)
		{
			AlertController alert = dialog.Alert;
			if (alert != null && alert.Progress)
			{
				lines.Add("progress " + Quote(alert.Message) + (dialog.IsCancelable ? string.Empty : " (not cancelable)"));
				return;
			}
			var header = new StringBuilder("dialog");
			if (!string.IsNullOrEmpty(alert?.Title ?? dialog.TitleText))
			{
				header.Append(" " + Quote(alert?.Title ?? dialog.TitleText));
			}
			if (!dialog.IsCancelable)
			{
				header.Append(" (not cancelable)");
			}
			lines.Add(header.ToString());
			if (alert?.Message != null)
			{
				lines.Add("  message " + Quote(alert.Message));
			}
			View content = dialog.ContentView;
			if (content != null)
			{
				DescribeTree(content, 1, lines);
			}
			if (alert != null)
			{
				foreach (DialogButtonType which in new[] { DialogButtonType.Positive, DialogButtonType.Negative, DialogButtonType.Neutral })
				{
					Tuple<string, EventHandler<DialogClickEventArgs>> button;
					if (alert.Buttons.TryGetValue(which, out button))
					{
						lines.Add("  " + which.ToString().ToLowerInvariant() + " " + Quote(button.Item1));
					}
				}
			}
		}

		static void DescribeMenuItems(Android.Views.Menu menu, List<string> lines)
		{
			foreach (Android.Views.MenuItem item in menu.Items.Where(i => i.IsVisible))
			{
				string line = "  " + (IdName(item.ItemId) ?? "-") + " " + Quote(item.Title);
				if (!item.IsEnabled)
				{
					line += " disabled";
				}
				if (item.IsCheckable)
				{
					line += item.IsChecked ? " checked" : " unchecked";
				}
				if (item.HasSubMenu)
				{
					line += " submenu";
				}
				lines.Add(line);
			}
		}

		static void DescribeTree(View view, int depth, List<string> lines)
		{
			if (view.Visibility != ViewStates.Visible)
			{
				return;
			}
			string line = DescribeView(view);
			int childDepth = depth;
			if (line != null)
			{
				lines.Add(new string(' ', depth * 2) + line);
				childDepth = depth + 1;
			}
			if (view is AdapterView list)
			{
				for (int i = 0; i < list.ChildCount; i++)
				{
					View row = list.GetChildAt(i);
					if (row.Visibility != ViewStates.Visible)
					{
						continue;
					}
					lines.Add(new string(' ', childDepth * 2) + "row " + (list.FirstVisiblePosition + i));
					DescribeTree(row, childDepth + 1, lines);
				}
				return;
			}
			if (view is ViewGroup group)
			{
				foreach (View child in group.ShownChildren.ToList())
				{
					DescribeTree(child, childDepth, lines);
				}
			}
		}

		static string DescribeView(View view)
		{
			string name = IdName(view.Id);
			var parts = new List<string>();
			string text = null;
			if (view is TextView textView)
			{
				text = textView.Text;
				if (textView.IsPassword)
				{
					text = new string('•', text.Length);
				}
				if (!string.IsNullOrEmpty(text) || (textView.Editable && name != null))
				{
					parts.Add(Quote(text));
				}
				if (!string.IsNullOrEmpty(textView.Hint) && textView.Editable)
				{
					parts.Add("hint=" + Quote(textView.Hint));
				}
				if (!string.IsNullOrEmpty(textView.Error))
				{
					parts.Add("error=" + Quote(textView.Error));
				}
				if (textView.Editable && (textView.ImeOptions & ImeAction.ImeMaskAction) > ImeAction.None)
				{
					parts.Add("ime=" + (textView.ImeOptions & ImeAction.ImeMaskAction).ToString().ToLowerInvariant());
				}
			}
			if (view is CompoundButton compound)
			{
				parts.Add(compound.Checked ? "checked" : "unchecked");
			}
			if (view is ProgressBar progress && !progress.Indeterminate && (view is SeekBar || progress.Progress > 0))
			{
				parts.Add("progress=" + progress.Progress + "/" + progress.Max);
			}
			if (view is ImageView image && image.Drawable != null)
			{
				parts.Add(DescribeDrawable(image.Drawable));
			}
			if (view is AdapterView list)
			{
				parts.Add("rows=" + list.Count);
			}
			if (view is ViewPager pager && pager.Adapter != null)
			{
				parts.Add("page=" + pager.CurrentItem + "/" + pager.Adapter.Count);
			}
			if (view is SwipeRefreshLayout refresh && refresh.Refreshing)
			{
				parts.Add("refreshing");
			}
			if (!view.Enabled)
			{
				parts.Add("disabled");
			}
			if (name == null && string.IsNullOrEmpty(text))
			{
				return null;
			}
			return (name ?? "-") + " " + view.GetType().Name + (parts.Count > 0 ? " " + string.Join(" ", parts) : string.Empty);
		}

		static string DescribeDrawable(Drawable drawable)
		{
			if (drawable is ResourceDrawable resource)
			{
				return "src=@drawable/" + resource.Name;
			}
			if (drawable is BitmapDrawable bitmap && bitmap.Bitmap != null)
			{
				return "bitmap=" + bitmap.IntrinsicWidth + "x" + bitmap.IntrinsicHeight;
			}
			return "drawable";
		}

		static string DescribeNotification(int id, Notification notification)
		{
			string title = notification.Extras.GetString(Notification.ExtraTitle);
			string text = notification.Extras.GetString(Notification.ExtraBigText) ?? notification.Extras.GetString(Notification.ExtraText);
			return "notification " + id + " " + Quote(title) + " " + Quote(text);
		}

		static void DescribeNews(List<string> lines)
		{
			foreach (string toast in TakeToasts())
			{
				lines.Add("toast " + Quote(toast));
			}
			foreach (var entry in Notifications.OrderBy(e => e.Key))
			{
				if (shownNotifications.Add(entry.Value))
				{
					lines.Add(DescribeNotification(entry.Key, entry.Value));
				}
			}
			foreach (string crash in TakeCrashes())
			{
				lines.Add("crash " + Quote(crash));
			}
		}

		/// <summary>All notifications in the shade, one line each.</summary>
		public static string DescribeNotifications()
		{
			return Run(() =>
			{
				var lines = new List<string>();
				foreach (var entry in Notifications.OrderBy(e => e.Key))
				{
					shownNotifications.Add(entry.Value);
					lines.Add(DescribeNotification(entry.Key, entry.Value));
				}
				if (lines.Count == 0)
				{
					lines.Add("no notifications");
				}
				return string.Join("\n", lines);
			});
		}

		/// <summary>The options menu of the activity in front (the Up button first, as "home").</summary>
		public static string DescribeOptionsMenu()
		{
			return Run(() =>
			{
				ActivityRecord top = TopRecord;
				if (top == null || top.External || top.Activity == null)
				{
					return "error: no activity";
				}
				var lines = new List<string> { "menu" };
				if (top.Bar != null && top.Bar.Showing && top.Bar.HomeAsUp)
				{
					lines.Add("  home \"Navigate up\"");
				}
				Android.Views.Menu menu = OptionsMenu();
				if (menu != null)
				{
					DescribeMenuItems(menu, lines);
				}
				if (lines.Count == 1)
				{
					lines.Add("  (empty)");
				}
				return string.Join("\n", lines);
			});
		}

		#endregion

		#region Finding views

		/// <summary>The views a touch can reach: the topmost dialog's, or else the activity's.</summary>
		static View TouchRoot()
		{
			Dialog dialog = ScreenDialogs.LastOrDefault();
			if (dialog != null)
			{
				return dialog.ContentView;
			}
			return CurrentActivity?.Window.Decor;
		}

		static IEnumerable<View> ShownViews(View view)
		{
			if (view == null || view.Visibility != ViewStates.Visible)
			{
				yield break;
			}
			yield return view;
			IEnumerable<View> children = view is AdapterView list ? list.Children.ToList() : view is ViewGroup group ? group.ShownChildren.ToList() : Enumerable.Empty<View>();
			foreach (View child in children)
			{
				foreach (View shown in ShownViews(child))
				{
					yield return shown;
				}
			}
		}

		static View FindShown(string name, int? row, out string error)
		{
			error = null;
			View root = TouchRoot();
			if (root == null)
			{
				error = ScreenDialogs.Count > 0 ? "a dialog covers the screen" : "no activity on screen";
				return null;
			}
			List<View> named = ShownViews(root).Where(v => IdName(v.Id) == name).ToList();
			if (row == null)
			{
				if (named.Count == 0)
				{
					error = "no view " + name + " on screen";
				}
				return named.FirstOrDefault();
			}
			AdapterView namedList = named.OfType<AdapterView>().FirstOrDefault();
			if (namedList != null)
			{
				View rowView = namedList.GetChildAt(row.Value - namedList.FirstVisiblePosition);
				if (rowView == null)
				{
					error = name + " has no row " + row.Value;
				}
				return rowView;
			}
			foreach (AdapterView list in ShownViews(root).OfType<AdapterView>())
			{
				View rowView = list.GetChildAt(row.Value - list.FirstVisiblePosition);
				View inRow = rowView == null ? null : ShownViews(rowView).FirstOrDefault(v => IdName(v.Id) == name);
				if (inRow != null)
				{
					return inRow;
				}
			}
			// Views that share an id outside lists (a layout included several times) go by their order.
			if (row.Value >= 0 && row.Value < named.Count)
			{
				return named[row.Value];
			}
			error = "no view " + name + " in row " + row.Value;
			return null;
		}

		#endregion

		#region Input

		sealed class InputCheck
		{
			public string Error;
			public Action Action;
		}

		/// <summary>
		/// One input: the check runs on the main thread and gives an error or the action, which
		/// is then posted to the main thread as the input's effect; returns the error.
		/// </summary>
		static string Input(Action<InputCheck> check)
		{
			var input = new InputCheck();
			Run(() => check(input));
			if (input.Action != null)
			{
				Post(input.Action);
			}
			return input.Error;
		}

		/// <summary>A touch on the view: the first clickable view from it up its parents takes it; a list row's touch is an item click.</summary>
		public static string Tap(string name, int? row = null)
		{
			return Input(input =>
			{
				View view = FindShown(name, row, out input.Error);
				if (view == null)
				{
					return;
				}
				if (!view.Enabled)
				{
					input.Error = name + " is disabled";
					return;
				}
				input.Action = () => TouchClick(view);
			});
		}

		static void TouchClick(View view)
		{
			CurrentActivity?.OnUserInteraction();
			for (View v = view; v != null; v = v.Parent as View)
			{
				if (!v.Enabled)
				{
					return;
				}
				if (v.DispatchTouchEvent(new MotionEvent(MotionEventActions.Down)) && !(v.Clickable || v.LongClickable))
				{
					return;
				}
				if (v.Focusable && v is TextView)
				{
					v.RequestFocus();
				}
				if (v.Clickable)
				{
					v.PerformClick();
					return;
				}
				if (v.Parent is AbsListView list)
				{
					int position = list.GetPositionForView(v);
					list.PerformItemClick(v, position, list.GetItemIdAtPosition(position));
					return;
				}
			}
		}

		/// <summary>A long press: the first long-clickable view from it up takes it (its listener, else its context menu); a list row's is an item long click.</summary>
		public static string LongTap(string name, int? row = null)
		{
			return Input(input =>
			{
				View view = FindShown(name, row, out input.Error);
				if (view == null)
				{
					return;
				}
				input.Action = () =>
				{
					for (View v = view; v != null; v = v.Parent as View)
					{
						if (v.LongClickable && (v.HasLongClickListener || v.ContextMenuListener != null) && !(v is AbsListView))
						{
							v.PerformLongClick();
							return;
						}
						if (v.Parent is AbsListView list)
						{
							int position = list.GetPositionForView(v);
							list.PerformItemLongClick(v, position, list.GetItemIdAtPosition(position));
							return;
						}
					}
				};
			});
		}

		/// <summary>Typing into a text field (replacing its text), also one an action-bar item shows, or a seek bar's new value.</summary>
		public static string Type(string name, string text)
		{
			return Input(input =>
			{
				View view = FindShown(name, null, out input.Error);
				if (view == null)
				{
					View actionView = SearchActionView(name);
					if (actionView != null)
					{
						input.Error = null;
						view = actionView;
					}
					else
					{
						return;
					}
				}
				if (!view.Enabled)
				{
					input.Error = name + " is disabled";
					return;
				}
				if (view is SeekBar seekBar)
				{
					int value;
					if (!int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
					{
						input.Error = "a seek bar takes a number";
						return;
					}
					input.Action = () => seekBar.Drag(value);
				}
				else if (view is TextView field && field.Editable)
				{
					input.Action = () =>
					{
						field.RequestFocus();
						field.Text = text;
					};
				}
				else
				{
					input.Error = name + " is not editable";
				}
			});
		}

		static View SearchActionView(string name)
		{
			Android.Views.Menu menu = TopRecord?.OptionsMenu;
			IMenuItem item = menu?.Items.FirstOrDefault(i => IdName(i.ItemId) == name);
			return item?.ActionView;
		}

		/// <summary>The keyboard's action key on a text field: the given action, or the field's own (imeOptions).</summary>
		public static string Key(string name, string actionName)
		{
			return Input(input =>
			{
				View view = FindShown(name, null, out input.Error) ?? SearchActionView(name);
				if (view == null)
				{
					return;
				}
				input.Error = null;
				var field = view as TextView;
				if (field == null || !field.Editable)
				{
					input.Error = name + " is not a text field";
					return;
				}
				ImeAction ime = field.ImeOptions & ImeAction.ImeMaskAction;
				if (!string.IsNullOrEmpty(actionName))
				{
					if (!Enum.TryParse(actionName, true, out ime))
					{
						input.Error = "unknown action " + actionName + " (go, done, next, send, search, previous)";
						return;
					}
				}
				else if (ime == ImeAction.Unspecified || ime == ImeAction.None)
				{
					ime = ImeAction.Done;
				}
				input.Action = () => field.OnEditorAction(ime);
			});
		}

		/// <summary>A swipe on a pager to the given page.</summary>
		public static string SwipePager(string name, int page)
		{
			string error = null;
			Run(() =>
			{
				var pager = FindShown(name, null, out error) as ViewPager;
				if (error == null && pager == null)
				{
					error = name + " is not a pager";
				}
			});
			if (error != null)
			{
				return error;
			}
			Post(() =>
			{
				var pager = FindShown(name, null, out string ignored) as ViewPager;
				pager?.SwipeTo(page);
			});
			return null;
		}

		/// <summary>A touch on a tab of the action bar (counted from 0).</summary>
		public static string SelectTab(int tab)
		{
			return Input(input =>
			{
				ActivityRecord top = TopRecord;
				if (top?.Bar?.Tabs == null || !top.Bar.Showing || tab < 0 || tab >= top.Bar.Tabs.Count)
				{
					input.Error = "no tab " + tab;
					return;
				}
				input.Action = () => top.Bar.SelectTab(tab);
			});
		}

		/// <summary>The pull-down gesture on a swipe-to-refresh layout.</summary>
		public static string Pull(string name)
		{
			return Input(input =>
			{
				View view = FindShown(name, null, out input.Error);
				SwipeRefreshLayout layout = null;
				for (View v = view; v != null && layout == null; v = v.Parent as View)
				{
					layout = v as SwipeRefreshLayout;
				}
				if (view != null && layout == null)
				{
					input.Error = name + " is not in a swipe-to-refresh layout";
				}
				if (layout != null)
				{
					input.Action = () => layout.Pull();
				}
			});
		}

		/// <summary>Chooses an item of the open context menu, else of the options menu ("home" or "up" is the Up button).</summary>
		public static string ChooseMenuItem(string name)
		{
			return Input(input =>
			{
				Android.Views.Menu open = OpenContextMenu;
				if (open != null)
				{
					Android.Views.MenuItem item = open.Items.FirstOrDefault(i => i.IsVisible && IdName(i.ItemId) == name);
					if (item == null)
					{
						input.Error = "no item " + name + " in the menu";
						return;
					}
					if (!item.IsEnabled)
					{
						input.Error = name + " is disabled";
						return;
					}
					input.Action = () => SelectContextItem(item);
					return;
				}
				ActivityRecord top = TopRecord;
				if (top == null || top.External || top.Activity == null)
				{
					input.Error = "no activity";
					return;
				}
				if (name == "home" || name == "up")
				{
					if (top.Bar == null || !top.Bar.Showing || !top.Bar.HomeAsUp)
					{
						input.Error = "no Up button";
						return;
					}
					var home = new Android.Views.MenuItem(new Android.Views.Menu(), Android.Resource.Id.Home, 0, "Navigate up");
					input.Action = () => SelectOptionsItem(home);
					return;
				}
				Android.Views.Menu menu = OptionsMenu();
				Android.Views.MenuItem chosen = menu?.Items.FirstOrDefault(i => i.IsVisible && IdName(i.ItemId) == name);
				if (chosen == null)
				{
					input.Error = "no item " + name + " in the options menu";
					return;
				}
				if (!chosen.IsEnabled)
				{
					input.Error = name + " is disabled";
					return;
				}
				input.Action = () => SelectOptionsItem(chosen);
			});
		}

		/// <summary>Presses a button of the dialog in front (positive, negative, neutral); no dialog here has list items to pick by number.</summary>
		public static string PressDialog(string which)
		{
			return Input(input =>
			{
				Dialog dialog = ScreenDialogs.LastOrDefault();
				AlertController alert = dialog?.Alert;
				if (dialog == null)
				{
					input.Error = "no dialog on screen";
					return;
				}
				if (int.TryParse(which, NumberStyles.Integer, CultureInfo.InvariantCulture, out _))
				{
					input.Error = "the dialog has no item " + which;
					return;
				}
				DialogButtonType button;
				if (!Enum.TryParse(which, true, out button) || alert == null || !alert.Buttons.ContainsKey(button))
				{
					input.Error = "the dialog has no " + which + " button";
					return;
				}
				input.Action = () => alert.Press(dialog, button);
			});
		}

		/// <summary>The back key: closes a menu, answers the permission prompt with deny, cancels a cancelable dialog, leaves another app, else goes to the activity.</summary>
		public static string Back()
		{
			return Input(input =>
			{
				if (OpenContextMenu != null)
				{
					input.Action = () => CloseMenus(null);
					return;
				}
				if (PermissionPrompt != null)
				{
					input.Action = () => AnswerPermission(false);
					return;
				}
				Dialog dialog = ScreenDialogs.LastOrDefault();
				if (dialog != null)
				{
					input.Action = dialog.OnBackPressed;
					return;
				}
				ActivityRecord top = TopRecord;
				if (top == null)
				{
					input.Error = "no activity";
					return;
				}
				if (top.External)
				{
					input.Action = () =>
					{
						MarkFinishing(top);
						ScheduleReconcile();
					};
					return;
				}
				Activity activity = top.Activity;
				input.Action = () => activity.OnKeyDown(Keycode.Back, new KeyEvent());
			});
		}

		/// <summary>Answers the permission prompt.</summary>
		public static string AnswerPermissionPrompt(bool allow)
		{
			string error = null;
			Run(() =>
			{
				if (PermissionPrompt == null)
				{
					error = "no permission prompt on screen";
				}
			});
			if (error == null)
			{
				Post(() => AnswerPermission(allow));
			}
			return error;
		}

		/// <summary>A tap on a notification: its content intent is sent, and an auto-cancel notification goes away.</summary>
		public static string OpenNotification(int id)
		{
			Notification notification;
			lock (Sync)
			{
				if (!NotificationMap.TryGetValue(id, out notification))
				{
					return "no notification " + id;
				}
				if ((notification.Flags & NotificationFlags.AutoCancel) != 0)
				{
					NotificationMap.Remove(id);
				}
			}
			if (notification.ContentIntent == null)
			{
				return null;
			}
			Post(() =>
			{
				try
				{
					notification.ContentIntent.Send();
				}
				catch (ActivityNotFoundException e)
				{
					Console.Error.WriteLine("W/ActivityManager: " + e.Message);
				}
			});
			return null;
		}

		#endregion
	}
}
