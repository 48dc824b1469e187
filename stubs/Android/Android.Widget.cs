// Stand-in for the Android platform: Android.Widget (text, buttons, images, layouts, lists and adapters, toasts) and Android.Text.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Database;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Text;
using Android.Text.Method;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;

namespace Android.Widget
{
	public class TextView : View
	{
		public class EditorActionEventArgs : EventArgs
		{
			public EditorActionEventArgs(bool handled, ImeAction actionId, KeyEvent e)
			{
				// The key event is ignored in this stub, while Xamarin's args expose it as Event.
				Handled = handled;
				ActionId = actionId;
			}

			public bool Handled { get; set; }
			public ImeAction ActionId { get; }
		}

		string text = string.Empty;

		public TextView(Context context) : base(context)
		{
		}

		public TextView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			if (attrs == null)
			{
				return;
			}
			string value = attrs.GetAttributeValue(AttributeSet.AndroidNs, "text");
			if (value != null)
			{
				text = AppResources.ResolveText(value);
			}
			Hint = AppResources.ResolveText(attrs.GetAttributeValue(AttributeSet.AndroidNs, "hint"));
			string ime = attrs.GetAttributeValue(AttributeSet.AndroidNs, "imeOptions");
			if (ime != null)
			{
				ImeOptions = ParseImeOptions(ime);
			}
			string input = attrs.GetAttributeValue(AttributeSet.AndroidNs, "inputType");
			if (input != null)
			{
				InputType = ParseInputType(input);
			}
			if (attrs.GetAttributeBooleanValue(AttributeSet.AndroidNs, "password", false))
			{
				TransformationMethod = PasswordTransformationMethod.Instance;
			}
			string editable = attrs.GetAttributeValue(AttributeSet.AndroidNs, "editable");
			if (editable != null)
			{
				Editable = editable == "true";
			}
		}

		internal virtual bool Editable { get; set; }

		public string Text
		{
			get { return text; }
			set
			{
				text = value ?? string.Empty;
				TextChanged?.Invoke(this, new TextChangedEventArgs());
				RequestLayout();
			}
		}

		public string Hint { get; set; }

		public string Error { get; set; }

		public InputTypes InputType { get; set; } = InputTypes.Null;
		public ImeAction ImeOptions { get; set; }
		public ITransformationMethod TransformationMethod { get; set; }

		/// <summary>The screen prints every text on one line anyway.</summary>
		public void SetSingleLine(bool singleLine)
		{
		}

		public event EventHandler<TextChangedEventArgs> TextChanged;

		public event EventHandler<EditorActionEventArgs> EditorAction;

		/// <summary>What the keyboard's action key does: the editor-action handlers get the action.</summary>
		public virtual void OnEditorAction(ImeAction actionCode)
		{
			EditorAction?.Invoke(this, new EditorActionEventArgs(true, actionCode, null));
		}

		internal bool IsPassword
		{
			get
			{
				InputTypes variation = InputType & (InputTypes)0xfff;
				return TransformationMethod is PasswordTransformationMethod
					|| variation == (InputTypes.ClassText | InputTypes.TextVariationPassword)
					|| variation == (InputTypes.ClassText | InputTypes.TextVariationWebPassword)
					|| variation == (InputTypes.ClassNumber | InputTypes.NumberVariationPassword);
			}
		}

		static ImeAction ParseImeOptions(string value)
		{
			ImeAction result = 0;
			foreach (string part in value.Split('|'))
			{
				switch (part.Trim())
				{
					case "actionNone":
						result |= ImeAction.None;
						break;
					case "actionGo":
						result |= ImeAction.Go;
						break;
					case "actionSearch":
						result |= ImeAction.Search;
						break;
					case "actionSend":
						result |= ImeAction.Send;
						break;
					case "actionNext":
						result |= ImeAction.Next;
						break;
					case "actionDone":
						result |= ImeAction.Done;
						break;
					case "actionPrevious":
						result |= ImeAction.Previous;
						break;
					case "flagNoExtractUi":
						result |= ImeAction.ImeFlagNoExtractUi;
						break;
					case "flagNoFullscreen":
						result |= ImeAction.ImeFlagNoFullscreen;
						break;
				}
			}
			return result;
		}

		static readonly Dictionary<string, int> inputTypeNames = new Dictionary<string, int>
		{
			{ "none", 0x0 }, { "text", 0x1 }, { "textCapCharacters", 0x1001 }, { "textCapWords", 0x2001 },
			{ "textCapSentences", 0x4001 }, { "textAutoCorrect", 0x8001 }, { "textAutoComplete", 0x10001 },
			{ "textMultiLine", 0x20001 }, { "textImeMultiLine", 0x40001 }, { "textNoSuggestions", 0x80001 },
			{ "textUri", 0x11 }, { "textEmailAddress", 0x21 }, { "textEmailSubject", 0x31 }, { "textShortMessage", 0x41 },
			{ "textLongMessage", 0x51 }, { "textPersonName", 0x61 }, { "textPostalAddress", 0x71 }, { "textPassword", 0x81 },
			{ "textVisiblePassword", 0x91 }, { "textWebEditText", 0xa1 }, { "textFilter", 0xb1 }, { "textPhonetic", 0xc1 },
			{ "textWebEmailAddress", 0xd1 }, { "textWebPassword", 0xe1 }, { "number", 0x2 }, { "numberSigned", 0x1002 },
			{ "numberDecimal", 0x2002 }, { "numberPassword", 0x12 }, { "phone", 0x3 }, { "datetime", 0x4 }, { "date", 0x14 }, { "time", 0x24 },
		};

		static InputTypes ParseInputType(string value)
		{
			int result = 0;
			foreach (string part in value.Split('|'))
			{
				int flag;
				if (inputTypeNames.TryGetValue(part.Trim(), out flag))
				{
					result |= flag;
				}
			}
			return (InputTypes)result;
		}
	}

	public class EditText : TextView
	{
		public EditText(Context context) : base(context)
		{
			Editable = true;
			Focusable = true;
		}

		public EditText(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			Editable = true;
			Focusable = true;
			if (InputType == InputTypes.Null && attrs?.GetAttributeValue(AttributeSet.AndroidNs, "inputType") == null)
			{
				InputType = InputTypes.ClassText;
			}
		}
	}

	public class Button : TextView
	{
		public Button(Context context) : base(context)
		{
			Clickable = true;
			Focusable = true;
		}

		public Button(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			Clickable = true;
			Focusable = true;
		}
	}

	public abstract class CompoundButton : Button
	{
		bool isChecked;
		internal Action<CompoundButton, bool> GroupListener;

		protected CompoundButton(Context context) : base(context)
		{
		}

		protected CompoundButton(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			isChecked = attrs != null && attrs.GetAttributeBooleanValue(AttributeSet.AndroidNs, "checked", false);
		}

		public virtual bool Checked
		{
			get { return isChecked; }
			set
			{
				if (isChecked == value)
				{
					return;
				}
				isChecked = value;
				// Only the radio group hears of the change here, while Android also calls the
				// button's checked-change listener.
				GroupListener?.Invoke(this, value);
			}
		}

		public virtual void Toggle()
		{
			Checked = !Checked;
		}

		public override bool PerformClick()
		{
			Toggle();
			base.PerformClick();
			// Always true here, while Android returns true only when a click listener ran.
			return true;
		}
	}

	public class RadioButton : CompoundButton
	{
		public RadioButton(Context context) : base(context)
		{
		}

		public RadioButton(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		/// <summary>A click checks a radio button; it never unchecks it.</summary>
		public override void Toggle()
		{
			if (!Checked)
			{
				Checked = true;
			}
		}
	}

	public class ImageView : View
	{
		public ImageView(Context context) : base(context)
		{
		}

		public ImageView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			int src = attrs?.GetAttributeResourceValue(AttributeSet.AndroidNs, "src", 0) ?? 0;
			if (src != 0)
			{
				Drawable = AppResources.Drawable(src);
			}
		}

		public Drawable Drawable { get; private set; }

		public void SetImageResource(int resId)
		{
			Drawable = resId == 0 ? null : AppResources.Drawable(resId);
			if (resId != 0 && Drawable == null)
			{
				Log.Warn("ImageView", "Unable to find resource: " + resId);
			}
		}

		public virtual void SetImageBitmap(Bitmap bm)
		{
			Drawable = bm == null ? null : new BitmapDrawable(Resources, bm);
		}

		public virtual void SetImageDrawable(Drawable drawable)
		{
			Drawable = drawable;
		}
	}

	public class ImageButton : ImageView
	{
		public ImageButton(Context context) : base(context)
		{
			Clickable = true;
			Focusable = true;
		}

		public ImageButton(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			Clickable = true;
			Focusable = true;
		}
	}

	public class LinearLayout : ViewGroup
	{
		public LinearLayout(Context context) : base(context)
		{
		}

		public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}
	}

	public class FrameLayout : ViewGroup
	{
		public FrameLayout(Context context) : base(context)
		{
		}

		public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}
	}

	public class ScrollView : FrameLayout
	{
		public ScrollView(Context context) : base(context)
		{
		}

		public ScrollView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public ScrollView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs)
		{
		}
	}

	public class ProgressBar : View
	{
		int progress;

		public ProgressBar(Context context) : base(context)
		{
		}

		public ProgressBar(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			if (attrs == null)
			{
				return;
			}
			Max = attrs.GetAttributeIntValue(AttributeSet.AndroidNs, "max", 100);
			progress = attrs.GetAttributeIntValue(AttributeSet.AndroidNs, "progress", 0);
			Indeterminate = attrs.GetAttributeBooleanValue(AttributeSet.AndroidNs, "indeterminate", false);
		}

		public int Max { get; set; } = 100;
		public bool Indeterminate { get; set; }

		public int Progress
		{
			get { return progress; }
			set { SetProgressInternal(value, false); }
		}

		internal virtual void SetProgressInternal(int value, bool fromUser)
		{
			progress = Math.Max(0, Math.Min(Max, value));
		}
	}

	public abstract class AbsSeekBar : ProgressBar
	{
		protected AbsSeekBar(Context context) : base(context)
		{
		}

		protected AbsSeekBar(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}
	}

	public class SeekBar : AbsSeekBar
	{
		public interface IOnSeekBarChangeListener : IJavaObject
		{
			void OnProgressChanged(SeekBar seekBar, int progress, bool fromUser);
			void OnStartTrackingTouch(SeekBar seekBar);
			void OnStopTrackingTouch(SeekBar seekBar);
		}

		IOnSeekBarChangeListener listener;

		public SeekBar(Context context) : base(context)
		{
		}

		public SeekBar(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public void SetOnSeekBarChangeListener(IOnSeekBarChangeListener l)
		{
			listener = l;
		}

		internal override void SetProgressInternal(int value, bool fromUser)
		{
			int old = Progress;
			base.SetProgressInternal(value, fromUser);
			if (Progress != old)
			{
				listener?.OnProgressChanged(this, Progress, fromUser);
			}
		}

		/// <summary>A user's drag to the given value: start tracking, move, stop tracking.</summary>
		internal void Drag(int value)
		{
			listener?.OnStartTrackingTouch(this);
			SetProgressInternal(value, true);
			listener?.OnStopTrackingTouch(this);
		}
	}

	public class RadioGroup : LinearLayout
	{
		bool updating;

		public RadioGroup(Context context) : base(context)
		{
		}

		public RadioGroup(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			string checkedButton = attrs?.GetAttributeValue(AttributeSet.AndroidNs, "checkedButton");
			if (checkedButton != null)
			{
				CheckedRadioButtonId = AppResources.IdOf(checkedButton);
			}
		}

		public int CheckedRadioButtonId { get; private set; } = -1;

		public override void AddView(View child, int index)
		{
			if (child is RadioButton button)
			{
				if (button.Checked)
				{
					SetChecked(button.Id);
				}
				else if (button.Id == CheckedRadioButtonId && button.Id != -1)
				{
					updating = true;
					button.Checked = true;
					updating = false;
				}
				button.GroupListener = OnChildChecked;
			}
			base.AddView(child, index);
		}

		void OnChildChecked(CompoundButton button, bool isChecked)
		{
			if (updating || !isChecked)
			{
				return;
			}
			SetChecked(button.Id);
		}

		void SetChecked(int id)
		{
			updating = true;
			foreach (RadioButton other in Children.OfType<RadioButton>())
			{
				if (other.Id != id && other.Checked)
				{
					other.Checked = false;
				}
			}
			updating = false;
			CheckedRadioButtonId = id;
		}
	}

	#region Adapters and adapter views

	public interface IAdapter : IJavaObject
	{
		int Count { get; }
		long GetItemId(int position);
		int GetItemViewType(int position);
		View GetView(int position, View convertView, ViewGroup parent);
		void RegisterDataSetObserver(DataSetObserver observer);
		void UnregisterDataSetObserver(DataSetObserver observer);
	}

	public interface IListAdapter : IAdapter
	{
	}

	public abstract class BaseAdapter : Java.Lang.Object, IListAdapter
	{
		readonly List<DataSetObserver> observers = new List<DataSetObserver>();

		protected BaseAdapter()
		{
		}

		public abstract int Count { get; }
		public abstract long GetItemId(int position);
		public abstract View GetView(int position, View convertView, ViewGroup parent);

		public virtual int ViewTypeCount
		{
			get { return 1; }
		}

		public virtual int GetItemViewType(int position)
		{
			return 0;
		}

		public virtual void RegisterDataSetObserver(DataSetObserver observer)
		{
			observers.Add(observer);
		}

		public virtual void UnregisterDataSetObserver(DataSetObserver observer)
		{
			observers.Remove(observer);
		}

		public virtual void NotifyDataSetChanged()
		{
			foreach (DataSetObserver observer in observers.ToList())
			{
				observer.OnChanged();
			}
		}

		public virtual void NotifyDataSetInvalidated()
		{
			foreach (DataSetObserver observer in observers.ToList())
			{
				observer.OnInvalidated();
			}
		}
	}

	public abstract class BaseAdapter<T> : BaseAdapter
	{
		protected BaseAdapter()
		{
		}

		public abstract T this[int position] { get; }
	}

	public abstract class AdapterView : ViewGroup
	{
		public const int InvalidPosition = -1;

		public interface IOnItemClickListener : IJavaObject
		{
			void OnItemClick(AdapterView parent, View view, int position, long id);
		}

		public interface IOnItemLongClickListener : IJavaObject
		{
			bool OnItemLongClick(AdapterView parent, View view, int position, long id);
		}

		public class ItemClickEventArgs : EventArgs
		{
			public ItemClickEventArgs(AdapterView parent, View view, int position, long id)
			{
				// Parent and id are dropped in this stub, while Xamarin's args also carry Parent
				// and Id.
				View = view;
				Position = position;
			}

			public View View { get; }
			public int Position { get; }
		}

		public class AdapterContextMenuInfo : Java.Lang.Object, IContextMenuContextMenuInfo
		{
			public AdapterContextMenuInfo(View targetView, int position, long id)
			{
				// Position and id are dropped here, while Android's AdapterContextMenuInfo keeps
				// them as Position and Id.
				TargetView = targetView;
			}

			public View TargetView { get; set; }
		}

		sealed class ClickDispatcher : Java.Lang.Object, IOnItemClickListener
		{
			public EventHandler<ItemClickEventArgs> Handlers;
			public void OnItemClick(AdapterView parent, View view, int position, long id)
			{
				Handlers?.Invoke(parent, new ItemClickEventArgs(parent, view, position, id));
			}
		}

		protected AdapterView(Context context) : base(context)
		{
		}

		protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public IOnItemClickListener OnItemClickListener { get; set; }
		public IOnItemLongClickListener OnItemLongClickListener { get; set; }

		internal abstract IAdapter RawAdapter { get; }

		public event EventHandler<ItemClickEventArgs> ItemClick
		{
			add
			{
				var dispatcher = OnItemClickListener as ClickDispatcher;
				if (dispatcher == null)
				{
					dispatcher = new ClickDispatcher();
					OnItemClickListener = dispatcher;
				}
				dispatcher.Handlers += value;
			}
			remove
			{
				if (OnItemClickListener is ClickDispatcher dispatcher)
				{
					dispatcher.Handlers -= value;
				}
			}
		}

		public int Count
		{
			get { return RawAdapter?.Count ?? 0; }
		}

		public virtual bool PerformItemClick(View view, int position, long id)
		{
			if (OnItemClickListener == null)
			{
				return false;
			}
			OnItemClickListener.OnItemClick(this, view, position, id);
			return true;
		}

		public long GetItemIdAtPosition(int position)
		{
			IAdapter adapter = RawAdapter;
			return adapter == null || position < 0 || position >= adapter.Count ? long.MinValue : adapter.GetItemId(position);
		}

		public virtual int FirstVisiblePosition
		{
			// Fixed at 0 in this stub, while on Android it follows scrolling.
			get { return 0; }
		}

		/// <summary>The position of the row that holds the view (the view itself or a descendant of it).</summary>
		public int GetPositionForView(View view)
		{
			View child = view;
			while (child != null && child.Parent != this)
			{
				child = child.Parent as View;
			}
			return child == null ? InvalidPosition : FirstVisiblePosition + IndexOfChild(child);
		}

		public View EmptyView { get; set; }

		internal override IEnumerable<View> ShownChildren
		{
			get { return Children.Where(c => c.Visibility == ViewStates.Visible); }
		}
	}

	public abstract class AdapterView<T> : AdapterView where T : class, IAdapter
	{
		protected AdapterView(Context context) : base(context)
		{
		}

		protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public abstract T Adapter { get; set; }

		internal override IAdapter RawAdapter
		{
			get { return Adapter; }
		}
	}

	/// <summary>
	/// A list: on each layout pass (after the adapter changes) every row is bound through the
	/// adapter, reusing the old row of the same view type as convertView. All rows count as visible.
	/// </summary>
	public abstract class AbsListView : AdapterView<IListAdapter>
	{
		sealed class Observer : DataSetObserver
		{
			readonly AbsListView list;

			public Observer(AbsListView list)
			{
				this.list = list;
			}

			public override void OnChanged()
			{
				list.dataChanged = true;
				list.RequestLayout();
			}

			public override void OnInvalidated()
			{
				OnChanged();
			}
		}

		IListAdapter adapter;
		Observer observer;
		bool dataChanged;
		readonly List<int> rowTypes = new List<int>();

		protected AbsListView(Context context) : base(context)
		{
		}

		protected AbsListView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public override IListAdapter Adapter
		{
			get { return adapter; }
			set
			{
				if (adapter != null && observer != null)
				{
					adapter.UnregisterDataSetObserver(observer);
				}
				adapter = value;
				if (adapter != null)
				{
					observer = new Observer(this);
					adapter.RegisterDataSetObserver(observer);
				}
				dataChanged = true;
				RequestLayout();
			}
		}

		internal override void DispatchAttached(bool attached)
		{
			base.DispatchAttached(attached);
			if (attached)
			{
				RequestLayout();
			}
		}

		internal override void Layout()
		{
			if (!dataChanged)
			{
				return;
			}
			dataChanged = false;
			var old = Children.ToList();
			var oldTypes = rowTypes.ToList();
			int count = adapter?.Count ?? 0;
			var rows = new List<View>();
			rowTypes.Clear();
			for (int position = 0; position < count; position++)
			{
				int type = adapter.GetItemViewType(position);
				View convert = position < old.Count && oldTypes[position] == type ? old[position] : null;
				if (convert != null)
				{
					RemoveView(convert);
				}
				View row = adapter.GetView(position, convert, this);
				if (row.Parent != null)
				{
					((ViewGroup)row.Parent).RemoveView(row);
				}
				rows.Add(row);
				rowTypes.Add(type);
			}
			RemoveAllViews();
			foreach (View row in rows)
			{
				AddView(row);
			}
			if (EmptyView != null)
			{
				EmptyView.Visibility = count == 0 ? ViewStates.Visible : ViewStates.Gone;
			}
		}

		/// <summary>A long press on a row: the item long-click listener, else the list's context menu for that row.</summary>
		internal bool PerformItemLongClick(View row, int position, long id)
		{
			if (OnItemLongClickListener != null && OnItemLongClickListener.OnItemLongClick(this, row, position, id))
			{
				return true;
			}
			return Phone.ShowContextMenu(this, new AdapterContextMenuInfo(row, position, id));
		}

		public override bool ShowContextMenuForChild(View originalView)
		{
			int position = GetPositionForView(originalView);
			if (position < 0)
			{
				return false;
			}
			View row = GetChildAt(position - FirstVisiblePosition);
			return PerformItemLongClick(row, position, adapter.GetItemId(position));
		}
	}

	public class ListView : AbsListView
	{
		public ListView(Context context) : base(context)
		{
		}

		public ListView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public Drawable Divider { get; set; }
		public int DividerHeight { get; set; }

		public int HeaderViewsCount
		{
			// Always 0 here, while on Android it counts the header views added to the list.
			get { return 0; }
		}
	}

	#endregion

	public enum ToastLength
	{
		Short = 0,
		Long = 1,
	}

	/// <summary>A shown toast is recorded by the phone, which prints each once.</summary>
	public class Toast : Java.Lang.Object
	{
		string text;

		public Toast(Context context)
		{
		}

		public View View { get; set; }

		public static Toast MakeText(Context context, string text, ToastLength duration)
		{
			return new Toast(context) { text = text };
		}

		public static Toast MakeText(Context context, Java.Lang.ICharSequence text, ToastLength duration)
		{
			return MakeText(context, text?.ToString(), duration);
		}

		public static Toast MakeText(Context context, int resId, ToastLength duration)
		{
			return MakeText(context, context.Resources.GetString(resId), duration);
		}

		public void Show()
		{
			string shown = text;
			if (shown == null && View != null)
			{
				shown = string.Join(" ", Phone.TextsOf(View));
			}
			Phone.ShowToast(shown);
		}
	}
}

namespace Android.Database
{
	public abstract class DataSetObserver : Java.Lang.Object
	{
		public virtual void OnChanged()
		{
		}

		public virtual void OnInvalidated()
		{
		}
	}
}

namespace Android.Text
{
	[Flags]
	public enum InputTypes
	{
		Null = 0,
		ClassText = 1,
		ClassNumber = 2,
		ClassPhone = 3,
		TextVariationUri = 0x10,
		TextVariationEmailAddress = 0x20,
		TextVariationShortMessage = 0x40,
		TextVariationPersonName = 0x60,
		TextVariationPostalAddress = 0x70,
		TextVariationPassword = 0x80,
		TextVariationWebPassword = 0xe0,
		NumberVariationPassword = 0x10,
		TextFlagCapWords = 0x2000,
		TextFlagCapSentences = 0x4000,
	}

	public class TextChangedEventArgs : EventArgs
	{
	}
}

namespace Android.Text.Method
{
	public interface ITransformationMethod : IJavaObject
	{
	}

	public class PasswordTransformationMethod : Java.Lang.Object, ITransformationMethod
	{
		public static PasswordTransformationMethod Instance { get; } = new PasswordTransformationMethod();
	}
}
