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
		public enum BufferType
		{
			Normal = 0,
			Spannable = 1,
			Editable = 2,
		}

		public interface IOnEditorActionListener : IJavaObject
		{
			bool OnEditorAction(TextView v, ImeAction actionId, KeyEvent e);
		}

		public class EditorActionEventArgs : EventArgs
		{
			public EditorActionEventArgs(bool handled, ImeAction actionId, KeyEvent e)
			{
				Handled = handled;
				ActionId = actionId;
				Event = e;
			}

			public bool Handled { get; set; }
			public ImeAction ActionId { get; }
			public KeyEvent Event { get; }
		}

		sealed class EditorActionDispatcher : Java.Lang.Object, IOnEditorActionListener
		{
			public EventHandler<EditorActionEventArgs> Handlers;
			public bool OnEditorAction(TextView v, ImeAction actionId, KeyEvent e)
			{
				var args = new EditorActionEventArgs(true, actionId, e);
				Handlers?.Invoke(v, args);
				return args.Handled;
			}
		}

		string text = string.Empty;
		IOnEditorActionListener editorActionListener;
		readonly List<ITextWatcher> watchers = new List<ITextWatcher>();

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
			if (attrs.GetAttributeBooleanValue(AttributeSet.AndroidNs, "singleLine", false))
			{
				SingleLine = true;
			}
			string editable = attrs.GetAttributeValue(AttributeSet.AndroidNs, "editable");
			if (editable != null)
			{
				Editable = editable == "true";
			}
		}

		public TextView(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs)
		{
		}

		protected TextView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		internal virtual bool Editable { get; set; }

		public string Text
		{
			get { return text; }
			set { SetTextInternal(value ?? string.Empty); }
		}

		public Java.Lang.ICharSequence TextFormatted
		{
			get { return new Java.Lang.String(text); }
			set { SetTextInternal(value?.ToString() ?? string.Empty); }
		}

		public void SetText(string value, BufferType type)
		{
			Text = value;
		}

		public void SetText(Java.Lang.ICharSequence value, BufferType type)
		{
			TextFormatted = value;
		}

		public void SetText(int resid)
		{
			Text = Resources.GetString(resid);
		}

		public void Append(string value)
		{
			Text = text + value;
		}

		void SetTextInternal(string value)
		{
			string old = text;
			foreach (ITextWatcher watcher in watchers.ToList())
			{
				watcher.BeforeTextChanged(new Java.Lang.String(old), 0, old.Length, value.Length);
			}
			text = value;
			foreach (ITextWatcher watcher in watchers.ToList())
			{
				watcher.OnTextChanged(new Java.Lang.String(value), 0, old.Length, value.Length);
			}
			if (watchers.Count > 0)
			{
				var editable = new SpannableStringBuilder(value);
				foreach (ITextWatcher watcher in watchers.ToList())
				{
					watcher.AfterTextChanged(editable);
				}
			}
			RequestLayout();
		}

		public string Hint { get; set; }

		public Java.Lang.ICharSequence HintFormatted
		{
			get { return Hint == null ? null : new Java.Lang.String(Hint); }
			set { Hint = value?.ToString(); }
		}

		public void SetHint(int resid)
		{
			Hint = Resources.GetString(resid);
		}

		public string Error { get; set; }

		public void SetError(string error, Drawable icon)
		{
			Error = error;
		}

		public int Length()
		{
			return text.Length;
		}

		public InputTypes InputType { get; set; } = InputTypes.Null;
		public ImeAction ImeOptions { get; set; }
		public ITransformationMethod TransformationMethod { get; set; }
		public GravityFlags Gravity { get; set; }
		public float TextSize { get; set; } = 14f;
		public Typeface Typeface { get; set; }
		public int MaxLines { get; set; } = int.MaxValue;
		public bool SingleLine { get; private set; }
		public IMovementMethod MovementMethod { get; set; }
		public int CurrentTextColor { get; private set; } = Color.Black.ToArgb();
		public TextUtils.TruncateAt Ellipsize { get; set; }
		public int PaintFlags { get; set; }
		public bool LinksClickable { get; set; } = true;

		public void SetSingleLine(bool singleLine)
		{
			SingleLine = singleLine;
		}

		public void SetSingleLine()
		{
			SingleLine = true;
		}

		public void SetLines(int lines)
		{
			MaxLines = lines;
		}

		public void SetMaxLines(int maxlines)
		{
			MaxLines = maxlines;
		}

		public void SetTextColor(Color color)
		{
			CurrentTextColor = color.ToArgb();
		}

		public void SetTextSize(ComplexUnitType unit, float size)
		{
			TextSize = size;
		}

		public void SetTypeface(Typeface tf, TypefaceStyle style)
		{
			Typeface = tf;
		}

		public void SetCompoundDrawablesWithIntrinsicBounds(int left, int top, int right, int bottom)
		{
		}

		public void SetCompoundDrawablesWithIntrinsicBounds(Drawable left, Drawable top, Drawable right, Drawable bottom)
		{
		}

		public void SetTextIsSelectable(bool selectable)
		{
		}

		public void AddTextChangedListener(ITextWatcher watcher)
		{
			watchers.Add(watcher);
		}

		public void RemoveTextChangedListener(ITextWatcher watcher)
		{
			watchers.Remove(watcher);
		}

		sealed class TextWatcherEvents : Java.Lang.Object, ITextWatcher
		{
			public EventHandler<TextChangedEventArgs> Before;
			public EventHandler<TextChangedEventArgs> On;
			public EventHandler<AfterTextChangedEventArgs> After;
			public TextView Owner;

			public void BeforeTextChanged(Java.Lang.ICharSequence s, int start, int count, int after)
			{
				Before?.Invoke(Owner, new TextChangedEventArgs(s.ToString(), start, count, after));
			}

			public void OnTextChanged(Java.Lang.ICharSequence s, int start, int before, int count)
			{
				On?.Invoke(Owner, new TextChangedEventArgs(s.ToString(), start, before, count));
			}

			public void AfterTextChanged(IEditable s)
			{
				After?.Invoke(Owner, new AfterTextChangedEventArgs(s));
			}
		}

		TextWatcherEvents events;

		TextWatcherEvents Events
		{
			get
			{
				if (events == null)
				{
					events = new TextWatcherEvents { Owner = this };
					watchers.Add(events);
				}
				return events;
			}
		}

		public event EventHandler<TextChangedEventArgs> BeforeTextChanged
		{
			add { Events.Before += value; }
			remove { Events.Before -= value; }
		}

		public event EventHandler<TextChangedEventArgs> TextChanged
		{
			add { Events.On += value; }
			remove { Events.On -= value; }
		}

		public event EventHandler<AfterTextChangedEventArgs> AfterTextChanged
		{
			add { Events.After += value; }
			remove { Events.After -= value; }
		}

		public void SetOnEditorActionListener(IOnEditorActionListener l)
		{
			editorActionListener = l;
		}

		public event EventHandler<EditorActionEventArgs> EditorAction
		{
			add
			{
				var dispatcher = editorActionListener as EditorActionDispatcher;
				if (dispatcher == null)
				{
					dispatcher = new EditorActionDispatcher();
					editorActionListener = dispatcher;
				}
				dispatcher.Handlers += value;
			}
			remove
			{
				if (editorActionListener is EditorActionDispatcher dispatcher)
				{
					dispatcher.Handlers -= value;
				}
			}
		}

		/// <summary>What the keyboard's action key does: the editor-action listener gets the action.</summary>
		public virtual void OnEditorAction(ImeAction actionCode)
		{
			editorActionListener?.OnEditorAction(this, actionCode, null);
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

		protected EditText(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
			Editable = true;
		}

		public int SelectionStart { get; private set; }
		public int SelectionEnd { get; private set; }

		public void SetSelection(int index)
		{
			SelectionStart = SelectionEnd = index;
		}

		public void SetSelection(int start, int stop)
		{
			SelectionStart = start;
			SelectionEnd = stop;
		}

		public void SelectAll()
		{
			SetSelection(0, Text.Length);
		}
	}

	public class AutoCompleteTextView : EditText
	{
		public AutoCompleteTextView(Context context) : base(context)
		{
		}

		public AutoCompleteTextView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public IListAdapter Adapter { get; set; }
		public int Threshold { get; set; } = 2;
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

		public Button(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs)
		{
		}

		protected Button(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}
	}

	public abstract class CompoundButton : Button
	{
		public interface IOnCheckedChangeListener : IJavaObject
		{
			void OnCheckedChanged(CompoundButton buttonView, bool isChecked);
		}

		public class CheckedChangeEventArgs : EventArgs
		{
			public CheckedChangeEventArgs(bool isChecked)
			{
				IsChecked = isChecked;
			}

			public bool IsChecked { get; }
		}

		sealed class CheckedChangeDispatcher : Java.Lang.Object, IOnCheckedChangeListener
		{
			public EventHandler<CheckedChangeEventArgs> Handlers;
			public void OnCheckedChanged(CompoundButton buttonView, bool isChecked)
			{
				Handlers?.Invoke(buttonView, new CheckedChangeEventArgs(isChecked));
			}
		}

		bool isChecked;
		IOnCheckedChangeListener checkedListener;
		internal Action<CompoundButton, bool> GroupListener;

		protected CompoundButton(Context context) : base(context)
		{
		}

		protected CompoundButton(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			isChecked = attrs != null && attrs.GetAttributeBooleanValue(AttributeSet.AndroidNs, "checked", false);
		}

		protected CompoundButton(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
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
				checkedListener?.OnCheckedChanged(this, value);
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
			return true;
		}

		public void SetOnCheckedChangeListener(IOnCheckedChangeListener listener)
		{
			checkedListener = listener;
		}

		public event EventHandler<CheckedChangeEventArgs> CheckedChange
		{
			add
			{
				var dispatcher = checkedListener as CheckedChangeDispatcher;
				if (dispatcher == null)
				{
					dispatcher = new CheckedChangeDispatcher();
					checkedListener = dispatcher;
				}
				dispatcher.Handlers += value;
			}
			remove
			{
				if (checkedListener is CheckedChangeDispatcher dispatcher)
				{
					dispatcher.Handlers -= value;
				}
			}
		}
	}

	public class CheckBox : CompoundButton
	{
		public CheckBox(Context context) : base(context)
		{
		}

		public CheckBox(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}
	}

	public class Switch : CompoundButton
	{
		public Switch(Context context) : base(context)
		{
		}

		public Switch(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}
	}

	public class ToggleButton : CompoundButton
	{
		public ToggleButton(Context context) : base(context)
		{
		}

		public ToggleButton(Context context, IAttributeSet attrs) : base(context, attrs)
		{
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

	public class CheckedTextView : TextView
	{
		public CheckedTextView(Context context) : base(context)
		{
		}

		public CheckedTextView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			Checked = attrs != null && attrs.GetAttributeBooleanValue(AttributeSet.AndroidNs, "checked", false);
		}

		public bool Checked { get; set; }

		public void Toggle()
		{
			Checked = !Checked;
		}
	}

	public class ImageView : View
	{
		public enum ScaleType
		{
			Matrix = 0,
			FitXy = 1,
			FitStart = 2,
			FitCenter = 3,
			FitEnd = 4,
			Center = 5,
			CenterCrop = 6,
			CenterInside = 7,
		}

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

		public ImageView(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs)
		{
		}

		protected ImageView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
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

		public void SetImageURI(Android.Net.Uri uri)
		{
			Drawable = uri == null ? null : new BitmapDrawable(Resources, BitmapFactory.DecodeFile(uri.Path));
		}

		public void SetScaleType(ScaleType scaleType)
		{
		}

		public void SetColorFilter(Color color)
		{
		}

		public void ClearColorFilter()
		{
		}

		public Matrix ImageMatrix { get; set; }
		public bool AdjustViewBounds { get; set; }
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

		protected ImageButton(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}
	}

	public enum Orientation
	{
		Horizontal = 0,
		Vertical = 1,
	}

	public class LinearLayout : ViewGroup
	{
		public new class LayoutParams : MarginLayoutParams
		{
			public LayoutParams(int width, int height) : base(width, height)
			{
			}

			public LayoutParams(int width, int height, float weight) : base(width, height)
			{
				Weight = weight;
			}

			public float Weight { get; set; }
			public GravityFlags Gravity { get; set; }
		}

		public LinearLayout(Context context) : base(context)
		{
		}

		public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			Orientation = attrs?.GetAttributeValue(AttributeSet.AndroidNs, "orientation") == "vertical" ? Orientation.Vertical : Orientation.Horizontal;
		}

		public LinearLayout(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs)
		{
		}

		protected LinearLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		public Orientation Orientation { get; set; }
		public float WeightSum { get; set; }

		public void SetGravity(GravityFlags gravity)
		{
		}

		public void SetHorizontalGravity(GravityFlags gravity)
		{
		}
	}

	public class FrameLayout : ViewGroup
	{
		public new class LayoutParams : MarginLayoutParams
		{
			public LayoutParams(int width, int height) : base(width, height)
			{
			}

			public LayoutParams(int width, int height, GravityFlags gravity) : base(width, height)
			{
				Gravity = gravity;
			}

			public GravityFlags Gravity { get; set; }
		}

		public FrameLayout(Context context) : base(context)
		{
		}

		public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public FrameLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs)
		{
		}

		protected FrameLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		public Drawable Foreground { get; set; }
	}

	public class RelativeLayout : ViewGroup
	{
		public new class LayoutParams : MarginLayoutParams
		{
			public LayoutParams(int width, int height) : base(width, height)
			{
			}

			public void AddRule(LayoutRules verb)
			{
			}

			public void AddRule(LayoutRules verb, int anchor)
			{
			}
		}

		public RelativeLayout(Context context) : base(context)
		{
		}

		public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		protected RelativeLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}
	}

	public enum LayoutRules
	{
		LeftOf = 0,
		RightOf = 1,
		Above = 2,
		Below = 3,
		AlignParentLeft = 9,
		AlignParentTop = 10,
		AlignParentRight = 11,
		AlignParentBottom = 12,
		CenterInParent = 13,
		CenterHorizontal = 14,
		CenterVertical = 15,
	}

	public class TableLayout : LinearLayout
	{
		public TableLayout(Context context) : base(context)
		{
		}

		public TableLayout(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}
	}

	public class TableRow : LinearLayout
	{
		public TableRow(Context context) : base(context)
		{
		}

		public TableRow(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}
	}

	public class GridLayout : ViewGroup
	{
		public GridLayout(Context context) : base(context)
		{
		}

		public GridLayout(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}
	}

	public class Space : View
	{
		public Space(Context context) : base(context)
		{
		}

		public Space(Context context, IAttributeSet attrs) : base(context, attrs)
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

		protected ScrollView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		public bool FillViewport { get; set; }
		public bool SmoothScrollingEnabled { get; set; } = true;

		public void ScrollTo(int x, int y)
		{
			ScrollX = x;
			ScrollY = y;
		}

		public void SmoothScrollTo(int x, int y)
		{
			ScrollTo(x, y);
		}

		public bool FullScroll(FocusSearchDirection direction)
		{
			return true;
		}
	}

	public enum FocusSearchDirection
	{
		Backward = 1,
		Forward = 2,
		Left = 17,
		Up = 33,
		Right = 66,
		Down = 130,
	}

	public class HorizontalScrollView : FrameLayout
	{
		public HorizontalScrollView(Context context) : base(context)
		{
		}

		public HorizontalScrollView(Context context, IAttributeSet attrs) : base(context, attrs)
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

		public ProgressBar(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs)
		{
		}

		protected ProgressBar(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		public int Max { get; set; } = 100;
		public bool Indeterminate { get; set; }
		public int SecondaryProgress { get; set; }
		public Drawable ProgressDrawable { get; set; }
		public Drawable IndeterminateDrawable { get; set; }

		public int Progress
		{
			get { return progress; }
			set { SetProgressInternal(value, false); }
		}

		public void SetProgress(int value, bool animate)
		{
			Progress = value;
		}

		public void IncrementProgressBy(int diff)
		{
			Progress = progress + diff;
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

		public Drawable Thumb { get; set; }
	}

	public class SeekBar : AbsSeekBar
	{
		public interface IOnSeekBarChangeListener : IJavaObject
		{
			void OnProgressChanged(SeekBar seekBar, int progress, bool fromUser);
			void OnStartTrackingTouch(SeekBar seekBar);
			void OnStopTrackingTouch(SeekBar seekBar);
		}

		public class ProgressChangedEventArgs : EventArgs
		{
			public ProgressChangedEventArgs(SeekBar seekBar, int progress, bool fromUser)
			{
				SeekBar = seekBar;
				Progress = progress;
				FromUser = fromUser;
			}

			public SeekBar SeekBar { get; }
			public int Progress { get; }
			public bool FromUser { get; }
		}

		public class StartTrackingTouchEventArgs : EventArgs
		{
			public StartTrackingTouchEventArgs(SeekBar seekBar)
			{
				SeekBar = seekBar;
			}

			public SeekBar SeekBar { get; }
		}

		public class StopTrackingTouchEventArgs : EventArgs
		{
			public StopTrackingTouchEventArgs(SeekBar seekBar)
			{
				SeekBar = seekBar;
			}

			public SeekBar SeekBar { get; }
		}

		sealed class Dispatcher : Java.Lang.Object, IOnSeekBarChangeListener
		{
			public EventHandler<ProgressChangedEventArgs> Changed;
			public EventHandler<StartTrackingTouchEventArgs> Started;
			public EventHandler<StopTrackingTouchEventArgs> Stopped;

			public void OnProgressChanged(SeekBar seekBar, int progress, bool fromUser)
			{
				Changed?.Invoke(seekBar, new ProgressChangedEventArgs(seekBar, progress, fromUser));
			}

			public void OnStartTrackingTouch(SeekBar seekBar)
			{
				Started?.Invoke(seekBar, new StartTrackingTouchEventArgs(seekBar));
			}

			public void OnStopTrackingTouch(SeekBar seekBar)
			{
				Stopped?.Invoke(seekBar, new StopTrackingTouchEventArgs(seekBar));
			}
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

		Dispatcher Events
		{
			get
			{
				var dispatcher = listener as Dispatcher;
				if (dispatcher == null)
				{
					dispatcher = new Dispatcher();
					listener = dispatcher;
				}
				return dispatcher;
			}
		}

		public event EventHandler<ProgressChangedEventArgs> ProgressChanged
		{
			add { Events.Changed += value; }
			remove { Events.Changed -= value; }
		}

		public event EventHandler<StartTrackingTouchEventArgs> StartTrackingTouch
		{
			add { Events.Started += value; }
			remove { Events.Started -= value; }
		}

		public event EventHandler<StopTrackingTouchEventArgs> StopTrackingTouch
		{
			add { Events.Stopped += value; }
			remove { Events.Stopped -= value; }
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

	public class RatingBar : AbsSeekBar
	{
		public RatingBar(Context context) : base(context)
		{
		}

		public RatingBar(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public float Rating { get; set; }
		public int NumStars { get; set; } = 5;
	}

	public class RadioGroup : LinearLayout
	{
		public interface IOnCheckedChangeListener : IJavaObject
		{
			void OnCheckedChanged(RadioGroup group, int checkedId);
		}

		public class CheckedChangeEventArgs : EventArgs
		{
			public CheckedChangeEventArgs(int checkedId)
			{
				CheckedId = checkedId;
			}

			public int CheckedId { get; }
		}

		sealed class Dispatcher : Java.Lang.Object, IOnCheckedChangeListener
		{
			public EventHandler<CheckedChangeEventArgs> Handlers;
			public void OnCheckedChanged(RadioGroup group, int checkedId)
			{
				Handlers?.Invoke(group, new CheckedChangeEventArgs(checkedId));
			}
		}

		IOnCheckedChangeListener listener;
		bool updating;

		public RadioGroup(Context context) : base(context)
		{
			Orientation = Orientation.Vertical;
		}

		public RadioGroup(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			if (attrs?.GetAttributeValue(AttributeSet.AndroidNs, "orientation") == null)
			{
				Orientation = Orientation.Vertical;
			}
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
			if (CheckedRadioButtonId != id)
			{
				CheckedRadioButtonId = id;
				listener?.OnCheckedChanged(this, id);
			}
		}

		public void Check(int id)
		{
			RadioButton button = Children.OfType<RadioButton>().FirstOrDefault(b => b.Id == id);
			if (button != null)
			{
				button.Checked = true;
			}
			else
			{
				SetChecked(id);
			}
		}

		public void ClearCheck()
		{
			SetChecked(-1);
		}

		public void SetOnCheckedChangeListener(IOnCheckedChangeListener l)
		{
			listener = l;
		}

		public event EventHandler<CheckedChangeEventArgs> CheckedChange
		{
			add
			{
				var dispatcher = listener as Dispatcher;
				if (dispatcher == null)
				{
					dispatcher = new Dispatcher();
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
	}

	#region Adapters and adapter views

	public interface IAdapter : IJavaObject
	{
		int Count { get; }
		bool HasStableIds { get; }
		bool IsEmpty { get; }
		int ViewTypeCount { get; }
		Java.Lang.Object GetItem(int position);
		long GetItemId(int position);
		int GetItemViewType(int position);
		View GetView(int position, View convertView, ViewGroup parent);
		void RegisterDataSetObserver(DataSetObserver observer);
		void UnregisterDataSetObserver(DataSetObserver observer);
	}

	public interface IListAdapter : IAdapter
	{
		bool AreAllItemsEnabled();
		bool IsEnabled(int position);
	}

	public interface ISpinnerAdapter : IAdapter
	{
		View GetDropDownView(int position, View convertView, ViewGroup parent);
	}

	public abstract class BaseAdapter : Java.Lang.Object, IListAdapter, ISpinnerAdapter
	{
		readonly List<DataSetObserver> observers = new List<DataSetObserver>();

		protected BaseAdapter()
		{
		}

		protected BaseAdapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		public abstract int Count { get; }
		public abstract Java.Lang.Object GetItem(int position);
		public abstract long GetItemId(int position);
		public abstract View GetView(int position, View convertView, ViewGroup parent);

		public virtual bool HasStableIds
		{
			get { return false; }
		}

		public virtual bool IsEmpty
		{
			get { return Count == 0; }
		}

		public virtual int ViewTypeCount
		{
			get { return 1; }
		}

		public virtual int GetItemViewType(int position)
		{
			return 0;
		}

		public virtual bool AreAllItemsEnabled()
		{
			return true;
		}

		public virtual bool IsEnabled(int position)
		{
			return true;
		}

		public virtual View GetDropDownView(int position, View convertView, ViewGroup parent)
		{
			return GetView(position, convertView, parent);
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

		protected BaseAdapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		public abstract T this[int position] { get; }

		public override Java.Lang.Object GetItem(int position)
		{
			object item = this[position];
			return item as Java.Lang.Object ?? (item is string text ? new Java.Lang.String(text) : null);
		}
	}

	/// <summary>Shows each item's ToString() in the layout's TextView (the root, or the given id).</summary>
	public class ArrayAdapter : BaseAdapter
	{
		readonly Context context;
		readonly int resource;
		readonly int fieldId;
		internal readonly List<object> Objects;

		public ArrayAdapter(Context context, int resource) : this(context, resource, 0, new List<object>())
		{
		}

		public ArrayAdapter(Context context, int resource, int textViewResourceId) : this(context, resource, textViewResourceId, new List<object>())
		{
		}

		internal ArrayAdapter(Context context, int resource, int textViewResourceId, List<object> objects)
		{
			this.context = context;
			this.resource = resource;
			fieldId = textViewResourceId;
			Objects = objects;
		}

		public Context Context
		{
			get { return context; }
		}

		public bool NotifyOnChange { get; set; } = true;
		public int DropDownViewResource { get; set; }

		public void SetDropDownViewResource(int resource)
		{
			DropDownViewResource = resource;
		}

		public override int Count
		{
			get { return Objects.Count; }
		}

		public override Java.Lang.Object GetItem(int position)
		{
			object item = Objects[position];
			return item as Java.Lang.Object ?? new Java.Lang.String(item?.ToString());
		}

		public override long GetItemId(int position)
		{
			return position;
		}

		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			View view = convertView ?? LayoutInflater.From(context).Inflate(resource, parent, false);
			TextView text = fieldId == 0 ? view as TextView : view.FindViewById<TextView>(fieldId);
			if (text == null)
			{
				throw new InvalidOperationException("ArrayAdapter requires the resource ID to be a TextView");
			}
			text.Text = Objects[position]?.ToString();
			return view;
		}

		public override View GetDropDownView(int position, View convertView, ViewGroup parent)
		{
			return GetView(position, convertView, parent);
		}

		internal void Changed()
		{
			if (NotifyOnChange)
			{
				NotifyDataSetChanged();
			}
		}

		public void Clear()
		{
			Objects.Clear();
			Changed();
		}
	}

	public class ArrayAdapter<T> : ArrayAdapter
	{
		public ArrayAdapter(Context context, int resource) : base(context, resource, 0, new List<object>())
		{
		}

		public ArrayAdapter(Context context, int resource, IList<T> objects) : base(context, resource, 0, objects.Cast<object>().ToList())
		{
		}

		public ArrayAdapter(Context context, int resource, T[] objects) : base(context, resource, 0, objects.Cast<object>().ToList())
		{
		}

		public ArrayAdapter(Context context, int resource, int textViewResourceId, IList<T> objects) : base(context, resource, textViewResourceId, objects.Cast<object>().ToList())
		{
		}

		public new T GetItem(int position)
		{
			return (T)Objects[position];
		}

		public int GetPosition(T item)
		{
			return Objects.IndexOf(item);
		}

		public void Add(T item)
		{
			Objects.Add(item);
			Changed();
		}

		public void AddAll(ICollection<T> items)
		{
			Objects.AddRange(items.Cast<object>());
			Changed();
		}

		public void Insert(T item, int index)
		{
			Objects.Insert(index, item);
			Changed();
		}

		public void Remove(T item)
		{
			Objects.Remove(item);
			Changed();
		}

		public void Sort(IComparer<T> comparer)
		{
			List<T> sorted = Objects.Cast<T>().OrderBy(x => x, comparer).ToList();
			Objects.Clear();
			Objects.AddRange(sorted.Cast<object>());
			Changed();
		}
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

		public interface IOnItemSelectedListener : IJavaObject
		{
			void OnItemSelected(AdapterView parent, View view, int position, long id);
			void OnNothingSelected(AdapterView parent);
		}

		public class ItemClickEventArgs : EventArgs
		{
			public ItemClickEventArgs(AdapterView parent, View view, int position, long id)
			{
				Parent = parent;
				View = view;
				Position = position;
				Id = id;
			}

			public AdapterView Parent { get; }
			public View View { get; }
			public int Position { get; }
			public long Id { get; }
		}

		public class ItemLongClickEventArgs : EventArgs
		{
			public ItemLongClickEventArgs(bool handled, AdapterView parent, View view, int position, long id)
			{
				Handled = handled;
				Parent = parent;
				View = view;
				Position = position;
				Id = id;
			}

			public bool Handled { get; set; }
			public AdapterView Parent { get; }
			public View View { get; }
			public int Position { get; }
			public long Id { get; }
		}

		public class ItemSelectedEventArgs : EventArgs
		{
			public ItemSelectedEventArgs(AdapterView parent, View view, int position, long id)
			{
				Parent = parent;
				View = view;
				Position = position;
				Id = id;
			}

			public AdapterView Parent { get; }
			public View View { get; }
			public int Position { get; }
			public long Id { get; }
		}

		public class NothingSelectedEventArgs : EventArgs
		{
			public NothingSelectedEventArgs(AdapterView parent)
			{
				Parent = parent;
			}

			public AdapterView Parent { get; }
		}

		public class AdapterContextMenuInfo : Java.Lang.Object, IContextMenuContextMenuInfo
		{
			public AdapterContextMenuInfo(View targetView, int position, long id)
			{
				TargetView = targetView;
				Position = position;
				Id = id;
			}

			public View TargetView { get; set; }
			public int Position { get; set; }
			public long Id { get; set; }
		}

		sealed class ClickDispatcher : Java.Lang.Object, IOnItemClickListener
		{
			public EventHandler<ItemClickEventArgs> Handlers;
			public void OnItemClick(AdapterView parent, View view, int position, long id)
			{
				Handlers?.Invoke(parent, new ItemClickEventArgs(parent, view, position, id));
			}
		}

		sealed class LongClickDispatcher : Java.Lang.Object, IOnItemLongClickListener
		{
			public EventHandler<ItemLongClickEventArgs> Handlers;
			public bool OnItemLongClick(AdapterView parent, View view, int position, long id)
			{
				var args = new ItemLongClickEventArgs(true, parent, view, position, id);
				Handlers?.Invoke(parent, args);
				return args.Handled;
			}
		}

		sealed class SelectedDispatcher : Java.Lang.Object, IOnItemSelectedListener
		{
			public EventHandler<ItemSelectedEventArgs> Selected;
			public EventHandler<NothingSelectedEventArgs> Nothing;

			public void OnItemSelected(AdapterView parent, View view, int position, long id)
			{
				Selected?.Invoke(parent, new ItemSelectedEventArgs(parent, view, position, id));
			}

			public void OnNothingSelected(AdapterView parent)
			{
				Nothing?.Invoke(parent, new NothingSelectedEventArgs(parent));
			}
		}

		protected AdapterView(Context context) : base(context)
		{
		}

		protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		protected AdapterView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		public IOnItemClickListener OnItemClickListener { get; set; }
		public IOnItemLongClickListener OnItemLongClickListener { get; set; }
		public IOnItemSelectedListener OnItemSelectedListener { get; set; }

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

		public event EventHandler<ItemLongClickEventArgs> ItemLongClick
		{
			add
			{
				var dispatcher = OnItemLongClickListener as LongClickDispatcher;
				if (dispatcher == null)
				{
					dispatcher = new LongClickDispatcher();
					OnItemLongClickListener = dispatcher;
					LongClickable = true;
				}
				dispatcher.Handlers += value;
			}
			remove
			{
				if (OnItemLongClickListener is LongClickDispatcher dispatcher)
				{
					dispatcher.Handlers -= value;
				}
			}
		}

		public event EventHandler<ItemSelectedEventArgs> ItemSelected
		{
			add
			{
				var dispatcher = OnItemSelectedListener as SelectedDispatcher;
				if (dispatcher == null)
				{
					dispatcher = new SelectedDispatcher();
					OnItemSelectedListener = dispatcher;
				}
				dispatcher.Selected += value;
			}
			remove
			{
				if (OnItemSelectedListener is SelectedDispatcher dispatcher)
				{
					dispatcher.Selected -= value;
				}
			}
		}

		public event EventHandler<NothingSelectedEventArgs> NothingSelected
		{
			add
			{
				var dispatcher = OnItemSelectedListener as SelectedDispatcher;
				if (dispatcher == null)
				{
					dispatcher = new SelectedDispatcher();
					OnItemSelectedListener = dispatcher;
				}
				dispatcher.Nothing += value;
			}
			remove
			{
				if (OnItemSelectedListener is SelectedDispatcher dispatcher)
				{
					dispatcher.Nothing -= value;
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

		public Java.Lang.Object GetItemAtPosition(int position)
		{
			IAdapter adapter = RawAdapter;
			return adapter == null || position < 0 || position >= adapter.Count ? null : adapter.GetItem(position);
		}

		public long GetItemIdAtPosition(int position)
		{
			IAdapter adapter = RawAdapter;
			return adapter == null || position < 0 || position >= adapter.Count ? long.MinValue : adapter.GetItemId(position);
		}

		public virtual int FirstVisiblePosition
		{
			get { return 0; }
		}

		public virtual int LastVisiblePosition
		{
			get { return ChildCount - 1; }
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

		public virtual int SelectedItemPosition { get; protected set; } = InvalidPosition;

		public virtual void SetSelection(int position)
		{
			SelectedItemPosition = position;
		}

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

	public enum ChoiceMode
	{
		None = 0,
		Single = 1,
		Multiple = 2,
		MultipleModal = 3,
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
		readonly HashSet<int> checkedPositions = new HashSet<int>();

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
				checkedPositions.Clear();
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

		public ChoiceMode ChoiceMode { get; set; }
		public bool FastScrollEnabled { get; set; }
		public bool ScrollingCacheEnabled { get; set; }
		public bool StackFromBottom { get; set; }
		public TranscriptMode TranscriptMode { get; set; }
		public bool TextFilterEnabled { get; set; }
		public Color CacheColorHint { get; set; }

		public int CheckedItemPosition
		{
			get { return ChoiceMode == ChoiceMode.Single && checkedPositions.Count > 0 ? checkedPositions.First() : InvalidPosition; }
		}

		public int CheckedItemCount
		{
			get { return checkedPositions.Count; }
		}

		public void SetItemChecked(int position, bool value)
		{
			if (ChoiceMode == ChoiceMode.Single && value)
			{
				checkedPositions.Clear();
			}
			if (value)
			{
				checkedPositions.Add(position);
			}
			else
			{
				checkedPositions.Remove(position);
			}
		}

		public bool IsItemChecked(int position)
		{
			return checkedPositions.Contains(position);
		}

		public void ClearChoices()
		{
			checkedPositions.Clear();
		}

		public void SmoothScrollToPosition(int position)
		{
		}

		public override void SetSelection(int position)
		{
			SelectedItemPosition = position;
		}

		public override bool PerformItemClick(View view, int position, long id)
		{
			if (ChoiceMode == ChoiceMode.Single)
			{
				SetItemChecked(position, true);
			}
			else if (ChoiceMode == ChoiceMode.Multiple)
			{
				SetItemChecked(position, !IsItemChecked(position));
			}
			return base.PerformItemClick(view, position, id);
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

	public enum TranscriptMode
	{
		Disabled = 0,
		Normal = 1,
		AlwaysScroll = 2,
	}

	public class ListView : AbsListView
	{
		public ListView(Context context) : base(context)
		{
		}

		public ListView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			string choiceMode = attrs?.GetAttributeValue(AttributeSet.AndroidNs, "choiceMode");
			ChoiceMode = choiceMode == "singleChoice" ? ChoiceMode.Single : choiceMode == "multipleChoice" ? ChoiceMode.Multiple : ChoiceMode.None;
		}

		public ListView(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs)
		{
		}

		public Drawable Divider { get; set; }
		public int DividerHeight { get; set; }
		public bool ItemsCanFocus { get; set; }

		public int HeaderViewsCount
		{
			get { return 0; }
		}

		public int FooterViewsCount
		{
			get { return 0; }
		}
	}

	public class GridView : AbsListView
	{
		public GridView(Context context) : base(context)
		{
		}

		public GridView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public int NumColumns { get; set; } = 1;
	}

	public class Spinner : AdapterView<ISpinnerAdapter>
	{
		ISpinnerAdapter adapter;

		public Spinner(Context context) : base(context)
		{
		}

		public Spinner(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public override ISpinnerAdapter Adapter
		{
			get { return adapter; }
			set
			{
				adapter = value;
				SelectedItemPosition = adapter != null && adapter.Count > 0 ? 0 : InvalidPosition;
				RequestLayout();
			}
		}

		public Java.Lang.Object SelectedItem
		{
			get { return GetItemAtPosition(SelectedItemPosition); }
		}

		public override void SetSelection(int position)
		{
			if (position == SelectedItemPosition)
			{
				return;
			}
			SelectedItemPosition = position;
			RequestLayout();
			Phone.Post(() => OnItemSelectedListener?.OnItemSelected(this, ChildCount > 0 ? GetChildAt(0) : null, position, GetItemIdAtPosition(position)));
		}

		internal override void Layout()
		{
			RemoveAllViews();
			if (adapter != null && SelectedItemPosition >= 0 && SelectedItemPosition < adapter.Count)
			{
				AddView(adapter.GetView(SelectedItemPosition, null, this));
			}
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

		public ToastLength Duration { get; set; }
		public View View { get; set; }

		public static Toast MakeText(Context context, string text, ToastLength duration)
		{
			return new Toast(context) { text = text, Duration = duration };
		}

		public static Toast MakeText(Context context, Java.Lang.ICharSequence text, ToastLength duration)
		{
			return MakeText(context, text?.ToString(), duration);
		}

		public static Toast MakeText(Context context, int resId, ToastLength duration)
		{
			return MakeText(context, context.Resources.GetString(resId), duration);
		}

		public void SetText(string s)
		{
			text = s;
		}

		public void SetText(int resId)
		{
			text = Resources.App.GetString(resId);
		}

		public void SetGravity(GravityFlags gravity, int xOffset, int yOffset)
		{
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

		public void Cancel()
		{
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
		ClassDatetime = 4,
		TextVariationUri = 0x10,
		TextVariationEmailAddress = 0x20,
		TextVariationEmailSubject = 0x30,
		TextVariationShortMessage = 0x40,
		TextVariationLongMessage = 0x50,
		TextVariationPersonName = 0x60,
		TextVariationPostalAddress = 0x70,
		TextVariationPassword = 0x80,
		TextVariationVisiblePassword = 0x90,
		TextVariationWebEditText = 0xa0,
		TextVariationFilter = 0xb0,
		TextVariationPhonetic = 0xc0,
		TextVariationWebEmailAddress = 0xd0,
		TextVariationWebPassword = 0xe0,
		NumberVariationPassword = 0x10,
		TextFlagCapCharacters = 0x1000,
		TextFlagCapWords = 0x2000,
		TextFlagCapSentences = 0x4000,
		TextFlagAutoCorrect = 0x8000,
		TextFlagAutoComplete = 0x10000,
		TextFlagMultiLine = 0x20000,
		TextFlagImeMultiLine = 0x40000,
		TextFlagNoSuggestions = 0x80000,
		NumberFlagSigned = 0x1000,
		NumberFlagDecimal = 0x2000,
	}

	public interface IEditable : Java.Lang.ICharSequence
	{
	}

	public interface ISpanned : Java.Lang.ICharSequence
	{
	}

	public class SpannableStringBuilder : Java.Lang.Object, IEditable, ISpanned
	{
		readonly string text;

		public SpannableStringBuilder(string text)
		{
			this.text = text ?? string.Empty;
		}

		public int Length()
		{
			return text.Length;
		}

		public char CharAt(int index)
		{
			return text[index];
		}

		public override string ToString()
		{
			return text;
		}
	}

	public interface ITextWatcher : IJavaObject
	{
		void AfterTextChanged(IEditable s);
		void BeforeTextChanged(Java.Lang.ICharSequence s, int start, int count, int after);
		void OnTextChanged(Java.Lang.ICharSequence s, int start, int before, int count);
	}

	public class TextChangedEventArgs : EventArgs
	{
		public TextChangedEventArgs(IEnumerable<char> text, int start, int beforeCount, int afterCount)
		{
			Text = text;
			Start = start;
			BeforeCount = beforeCount;
			AfterCount = afterCount;
		}

		public IEnumerable<char> Text { get; }
		public int Start { get; }
		public int BeforeCount { get; }
		public int AfterCount { get; }
	}

	public class AfterTextChangedEventArgs : EventArgs
	{
		public AfterTextChangedEventArgs(IEditable editable)
		{
			Editable = editable;
		}

		public IEditable Editable { get; }
	}

	public static class TextUtils
	{
		public enum TruncateAt
		{
			Start = 0,
			Middle = 1,
			End = 2,
			Marquee = 3,
		}

		public static bool IsEmpty(string str)
		{
			return string.IsNullOrEmpty(str);
		}
	}

	/// <summary>Markup is dropped: the phone's screen shows the text only.</summary>
	public static class Html
	{
		public static ISpanned FromHtml(string source)
		{
			string text = System.Text.RegularExpressions.Regex.Replace(source ?? string.Empty, "<br\\s*/?>", "\n", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
			text = System.Text.RegularExpressions.Regex.Replace(text, "<[^>]+>", string.Empty);
			return new SpannableStringBuilder(System.Net.WebUtility.HtmlDecode(text));
		}
	}
}

namespace Android.Text.Method
{
	public interface ITransformationMethod : IJavaObject
	{
	}

	public interface IMovementMethod : IJavaObject
	{
	}

	public class PasswordTransformationMethod : Java.Lang.Object, ITransformationMethod
	{
		public static PasswordTransformationMethod Instance { get; } = new PasswordTransformationMethod();
	}

	public class HideReturnsTransformationMethod : Java.Lang.Object, ITransformationMethod
	{
		public static HideReturnsTransformationMethod Instance { get; } = new HideReturnsTransformationMethod();
	}

	public class SingleLineTransformationMethod : Java.Lang.Object, ITransformationMethod
	{
		public static SingleLineTransformationMethod Instance { get; } = new SingleLineTransformationMethod();
	}

	public class LinkMovementMethod : Java.Lang.Object, IMovementMethod
	{
		public static LinkMovementMethod Instance { get; } = new LinkMovementMethod();
	}

	public class ScrollingMovementMethod : Java.Lang.Object, IMovementMethod
	{
	}
}
