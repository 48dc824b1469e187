// Stand-in for the Android platform: resources (the app's Resource ids, values, layouts and menus read at run time), Android.Resource and Android.Manifest.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;

namespace Android.Content.Res
{
	public enum Orientation
	{
		Undefined = 0,
		Portrait = 1,
		Landscape = 2,
	}

	public sealed class Configuration : Java.Lang.Object
	{
		public Orientation Orientation { get; set; } = Orientation.Portrait;
		public Java.Util.Locale Locale { get; set; } = new Java.Util.Locale("en");
	}

	public sealed class Resources : Java.Lang.Object
	{
		public class NotFoundException : Exception
		{
			public NotFoundException()
			{
			}

			public NotFoundException(string message) : base(message)
			{
			}
		}

		internal static readonly Resources App = new Resources();

		internal Resources()
		{
		}

		public Android.Util.DisplayMetrics DisplayMetrics
		{
			get { return new Android.Util.DisplayMetrics(); }
		}

		public Configuration Configuration
		{
			get { return new Configuration(); }
		}

		static NotFoundException NotFound(int id)
		{
			return new NotFoundException("Resource ID #0x" + id.ToString("x"));
		}

		public string GetString(int id)
		{
			return AppResources.String(id) ?? throw NotFound(id);
		}

		public string GetString(int id, params Java.Lang.Object[] formatArgs)
		{
			return JavaFormat.Format(GetString(id), formatArgs.Select(a => (object)a).ToArray());
		}

		public Java.Lang.ICharSequence GetText(int id)
		{
			return new Java.Lang.String(GetString(id));
		}

		public string[] GetStringArray(int id)
		{
			return AppResources.StringArray(id) ?? throw NotFound(id);
		}

		public Color GetColor(int id)
		{
			return AppResources.Color(id) ?? throw NotFound(id);
		}

		public Color GetColor(int id, Theme theme)
		{
			return GetColor(id);
		}

		public Drawable GetDrawable(int id)
		{
			return AppResources.Drawable(id) ?? throw NotFound(id);
		}

		public Drawable GetDrawable(int id, Theme theme)
		{
			return GetDrawable(id);
		}

		public float GetDimension(int id)
		{
			return AppResources.Dimension(id) ?? throw NotFound(id);
		}

		public int GetDimensionPixelSize(int id)
		{
			return (int)Math.Round(GetDimension(id));
		}

		public int GetInteger(int id)
		{
			return AppResources.Integer(id) ?? throw NotFound(id);
		}

		public bool GetBoolean(int id)
		{
			return AppResources.Boolean(id) ?? throw NotFound(id);
		}

		public int GetIdentifier(string name, string defType, string defPackage)
		{
			return AppResources.Find(defType, name);
		}

		public string GetResourceEntryName(int resid)
		{
			return AppResources.NameOf(resid)?.Name ?? throw NotFound(resid);
		}

		public sealed class Theme : Java.Lang.Object
		{
		}
	}

	/// <summary>
	/// The app package's resources: ids from the nested classes of the app's Resource class (found
	/// in the application's assembly), files from the Resources folder next to that assembly.
	/// </summary>
	internal static class AppResources
	{
		internal sealed class Entry
		{
			public string Kind;
			public string Name;
		}

		internal sealed class Style
		{
			public string Name;
			public string Parent;
			public Dictionary<string, string> Items = new Dictionary<string, string>();
		}

		static readonly object sync = new object();
		static bool loaded;
		static string folder;
		static readonly Dictionary<string, Dictionary<string, int>> byKind = new Dictionary<string, Dictionary<string, int>>(StringComparer.OrdinalIgnoreCase);
		static readonly Dictionary<int, Entry> byId = new Dictionary<int, Entry>();
		static readonly Dictionary<string, string> strings = new Dictionary<string, string>();
		static readonly Dictionary<string, string[]> stringArrays = new Dictionary<string, string[]>();
		static readonly Dictionary<string, string> colors = new Dictionary<string, string>();
		static readonly Dictionary<string, string> dimens = new Dictionary<string, string>();
		static readonly Dictionary<string, string> integers = new Dictionary<string, string>();
		static readonly Dictionary<string, string> bools = new Dictionary<string, string>();
		static readonly Dictionary<string, Style> styles = new Dictionary<string, Style>();
		static int nextSynthetic = 0x7f7f0000;

		public const string AndroidNs = "http://schemas.android.com/apk/res/android";

		static void EnsureLoaded()
		{
			lock (sync)
			{
				if (loaded)
				{
					return;
				}
				loaded = true;
				AddFields("id", typeof(Android.Resource.Id), "android:", PlatformName);
				AddFields("layout", typeof(Android.Resource.Layout), "android:", n => PlatformName(Regex.Replace(n, "([0-9]+)", "_$1")));
				AddFields("string", typeof(Android.Resource.String), "android:", PlatformName);
				AddFields("color", typeof(Android.Resource.Color), "android:", PlatformName);
				AddFields("drawable", typeof(Android.Resource.Drawable), "android:", PlatformName);
				Assembly app = Phone.Application?.GetType().Assembly ?? Phone.AppAssemblies.FirstOrDefault();
				if (app == null)
				{
					return;
				}
				Type resource = app.GetTypes().Where(t => t.Name == "Resource" && t.DeclaringType == null)
					.OrderBy(t => t.Namespace == app.GetName().Name ? 0 : 1).FirstOrDefault();
				if (resource != null)
				{
					foreach (Type nested in resource.GetNestedTypes())
					{
						AddFields(nested.Name, nested, string.Empty, n => n);
					}
				}
				folder = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(app.Location), "Resources");
				LoadValues();
			}
		}

		/// <summary>The platform's own resource name for a Xamarin field name: IcDialogAlert is ic_dialog_alert.</summary>
		static string PlatformName(string field)
		{
			return Regex.Replace(field, "(?<=[a-z0-9])([A-Z])", "_$1").ToLowerInvariant();
		}

		static void AddFields(string kind, Type holder, string prefix, Func<string, string> naming)
		{
			Dictionary<string, int> names;
			if (!byKind.TryGetValue(kind, out names))
			{
				names = new Dictionary<string, int>();
				byKind[kind] = names;
			}
			foreach (FieldInfo field in holder.GetFields(BindingFlags.Public | BindingFlags.Static))
			{
				if (field.FieldType != typeof(int))
				{
					continue;
				}
				int value = (int)(field.IsLiteral ? field.GetRawConstantValue() : field.GetValue(null));
				string name = prefix + naming(field.Name);
				names[name] = value;
				if (!byId.ContainsKey(value))
				{
					byId[value] = new Entry { Kind = kind.ToLowerInvariant(), Name = name };
				}
			}
		}

		static void LoadValues()
		{
			string values = System.IO.Path.Combine(folder, "values");
			if (!Directory.Exists(values))
			{
				return;
			}
			foreach (string file in Directory.GetFiles(values, "*.xml").OrderBy(f => f, StringComparer.Ordinal))
			{
				XElement root = XDocument.Load(file).Root;
				foreach (XElement element in root.Elements())
				{
					string name = (string)element.Attribute("name");
					if (name == null)
					{
						continue;
					}
					string type = element.Name.LocalName == "item" ? (string)element.Attribute("type") : element.Name.LocalName;
					switch (type)
					{
						case "string":
							strings[name] = UnescapeString(element);
							break;
						case "string-array":
						case "array":
							stringArrays[name] = element.Elements("item").Select(UnescapeString).ToArray();
							break;
						case "color":
							colors[name] = element.Value.Trim();
							break;
						case "dimen":
							dimens[name] = element.Value.Trim();
							break;
						case "integer":
							integers[name] = element.Value.Trim();
							break;
						case "bool":
							bools[name] = element.Value.Trim();
							break;
						case "style":
							var style = new Style { Name = name, Parent = (string)element.Attribute("parent") };
							foreach (XElement item in element.Elements("item"))
							{
								style.Items[(string)item.Attribute("name")] = item.Value.Trim();
							}
							styles[name] = style;
							break;
					}
				}
			}
		}

		/// <summary>Resource string rules: quotes keep spaces, otherwise whitespace collapses; backslash escapes.</summary>
		static string UnescapeString(XElement element)
		{
			string raw = element.Value;
			var result = new StringBuilder();
			bool quoted = false;
			bool lastSpace = false;
			for (int i = 0; i < raw.Length; i++)
			{
				char c = raw[i];
				if (c == '\\' && i + 1 < raw.Length)
				{
					char next = raw[++i];
					result.Append(next == 'n' ? '\n' : next == 't' ? '\t' : next);
					lastSpace = false;
				}
				else if (c == '"')
				{
					quoted = !quoted;
				}
				else if (!quoted && char.IsWhiteSpace(c))
				{
					if (!lastSpace)
					{
						result.Append(' ');
					}
					lastSpace = true;
				}
				else
				{
					result.Append(c);
					lastSpace = false;
				}
			}
			return result.ToString().Trim(' ');
		}

		public static Entry NameOf(int id)
		{
			EnsureLoaded();
			lock (sync)
			{
				Entry entry;
				return byId.TryGetValue(id, out entry) ? entry : null;
			}
		}

		/// <summary>The id name the screen prints for a view id, or null.</summary>
		public static string IdName(int id)
		{
			Entry entry = NameOf(id);
			return entry == null ? null : entry.Name.StartsWith("android:", StringComparison.Ordinal) ? entry.Name.Substring(8) : entry.Name;
		}

		public static int Find(string kind, string name)
		{
			EnsureLoaded();
			lock (sync)
			{
				Dictionary<string, int> names;
				int value;
				if (!byKind.TryGetValue(kind, out names))
				{
					return 0;
				}
				string field = name.Replace('.', '_');
				if (names.TryGetValue(field, out value))
				{
					return value;
				}
				return names.FirstOrDefault(n => string.Equals(n.Key, field, StringComparison.OrdinalIgnoreCase)).Value;
			}
		}

		/// <summary>"@+id/x", "@id/x", "@android:id/x" to an id; a name the Resource class lacks gets a new id.</summary>
		public static int IdOf(string reference)
		{
			EnsureLoaded();
			Match m = Regex.Match(reference, @"^@\+?(android:)?id/(.+)$");
			if (!m.Success)
			{
				int literal;
				return int.TryParse(reference, out literal) ? literal : -1;
			}
			string name = m.Groups[1].Success ? "android:" + m.Groups[2].Value : m.Groups[2].Value;
			lock (sync)
			{
				Dictionary<string, int> ids;
				if (!byKind.TryGetValue("id", out ids))
				{
					ids = new Dictionary<string, int>();
					byKind["id"] = ids;
				}
				int value;
				if (!ids.TryGetValue(name, out value))
				{
					value = nextSynthetic++;
					ids[name] = value;
					byId[value] = new Entry { Kind = "id", Name = name };
				}
				return value;
			}
		}

		/// <summary>A resource reference "@kind/name" (or "@android:kind/name") to its id, 0 if unknown.</summary>
		public static int Reference(string reference)
		{
			Match m = Regex.Match(reference ?? string.Empty, @"^@\+?(android:)?([a-z]+)/(.+)$");
			if (!m.Success)
			{
				return 0;
			}
			return Find(m.Groups[2].Value, (m.Groups[1].Success ? "android:" : string.Empty) + m.Groups[3].Value);
		}

		static string ValueName(int id, string kind)
		{
			Entry entry = NameOf(id);
			return entry != null && entry.Kind == kind ? entry.Name : null;
		}

		static readonly Dictionary<string, string> platformStrings = new Dictionary<string, string>
		{
			{ "android:ok", "OK" },
			{ "android:cancel", "Cancel" },
			{ "android:yes", "Yes" },
			{ "android:no", "No" },
		};

		public static string String(int id)
		{
			string name = ValueName(id, "string");
			if (name == null)
			{
				return null;
			}
			string value;
			lock (sync)
			{
				if (strings.TryGetValue(name, out value) || platformStrings.TryGetValue(name, out value))
				{
					return value.StartsWith("@", StringComparison.Ordinal) ? ResolveText(value) : value;
				}
			}
			return null;
		}

		public static string[] StringArray(int id)
		{
			string name = ValueName(id, "array");
			string[] value = null;
			lock (sync)
			{
				if (name != null)
				{
					stringArrays.TryGetValue(name, out value);
				}
			}
			return value;
		}

		/// <summary>Text of a layout or menu attribute: "@string/x" resolves, anything else is literal.</summary>
		public static string ResolveText(string value)
		{
			if (value == null)
			{
				return null;
			}
			if (value.StartsWith("@", StringComparison.Ordinal) && value.Contains("/"))
			{
				int id = Reference(value);
				string text = id == 0 ? null : String(id);
				if (text == null)
				{
					throw new Resources.NotFoundException("String resource not found: " + value);
				}
				return text;
			}
			if (value.StartsWith("\\@", StringComparison.Ordinal) || value.StartsWith("\\?", StringComparison.Ordinal))
			{
				return value.Substring(1);
			}
			return value;
		}

		static readonly Dictionary<string, Android.Graphics.Color> platformColors = new Dictionary<string, Android.Graphics.Color>
		{
			{ "android:black", Android.Graphics.Color.Black },
			{ "android:white", Android.Graphics.Color.White },
			{ "android:transparent", Android.Graphics.Color.Transparent },
		};

		public static Android.Graphics.Color? Color(int id)
		{
			string name = ValueName(id, "color");
			if (name == null)
			{
				return null;
			}
			Android.Graphics.Color platform;
			if (platformColors.TryGetValue(name, out platform))
			{
				return platform;
			}
			string value;
			lock (sync)
			{
				if (!colors.TryGetValue(name, out value))
				{
					return null;
				}
			}
			if (value.StartsWith("@", StringComparison.Ordinal))
			{
				return Color(Reference(value));
			}
			return Android.Graphics.Color.ParseColor(value);
		}

		public static Drawable Drawable(int id)
		{
			Entry entry = NameOf(id);
			if (entry == null)
			{
				return null;
			}
			if (entry.Kind == "color")
			{
				Android.Graphics.Color? color = Color(id);
				return color == null ? null : new ColorDrawable(color.Value);
			}
			return entry.Kind == "drawable" || entry.Kind == "mipmap" ? new ResourceDrawable(id, entry.Name) : null;
		}

		public static float? Dimension(int id)
		{
			string name = ValueName(id, "dimen");
			string value = null;
			lock (sync)
			{
				if (name == null || !dimens.TryGetValue(name, out value))
				{
					return null;
				}
			}
			Match m = Regex.Match(value, @"^(-?[0-9.]+)\s*(dp|dip|sp|px|pt|mm|in)?$");
			if (!m.Success)
			{
				return null;
			}
			float number = float.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture);
			float density = new DisplayMetrics().Density;
			switch (m.Groups[2].Value)
			{
				case "dp":
				case "dip":
				case "sp":
					return number * density;
				default:
					return number;
			}
		}

		public static int? Integer(int id)
		{
			string name = ValueName(id, "integer");
			string value = null;
			lock (sync)
			{
				if (name == null || !integers.TryGetValue(name, out value))
				{
					return null;
				}
			}
			return int.Parse(value, CultureInfo.InvariantCulture);
		}

		public static bool? Boolean(int id)
		{
			string name = ValueName(id, "bool");
			string value = null;
			lock (sync)
			{
				if (name == null || !bools.TryGetValue(name, out value))
				{
					return null;
				}
			}
			return value == "true";
		}

		/// <summary>A theme attribute along the style's parents (explicit, then by dotted name), or null.</summary>
		public static string ThemeItem(string theme, params string[] names)
		{
			EnsureLoaded();
			string name = theme;
			for (int depth = 0; name != null && depth < 20; depth++)
			{
				name = name.StartsWith("@style/", StringComparison.Ordinal) ? name.Substring(7) : name.StartsWith("@android:style/", StringComparison.Ordinal) ? "android:" + name.Substring(15) : name;
				Style style;
				lock (sync)
				{
					styles.TryGetValue(name, out style);
				}
				if (style == null)
				{
					return null;
				}
				foreach (string item in names)
				{
					string value;
					if (style.Items.TryGetValue(item, out value))
					{
						return value;
					}
				}
				if (style.Parent != null)
				{
					name = style.Parent;
				}
				else
				{
					int dot = name.LastIndexOf('.');
					name = dot > 0 ? name.Substring(0, dot) : null;
				}
			}
			return null;
		}

		/// <summary>The theme's chain of style names, ending with the first name that isn't one of the app's styles.</summary>
		public static IEnumerable<string> ThemeChain(string theme)
		{
			EnsureLoaded();
			string name = theme;
			for (int depth = 0; name != null && depth < 20; depth++)
			{
				name = name.StartsWith("@style/", StringComparison.Ordinal) ? name.Substring(7) : name.StartsWith("@android:style/", StringComparison.Ordinal) ? name.Substring(15) : name;
				yield return name;
				Style style;
				lock (sync)
				{
					styles.TryGetValue(name, out style);
				}
				if (style == null)
				{
					yield break;
				}
				if (style.Parent != null)
				{
					name = style.Parent;
				}
				else
				{
					int dot = name.LastIndexOf('.');
					name = dot > 0 ? name.Substring(0, dot) : null;
				}
			}
		}

		static string FindFile(string kind, string name)
		{
			EnsureLoaded();
			string dir = folder == null ? null : System.IO.Path.Combine(folder, kind);
			if (dir == null || !Directory.Exists(dir))
			{
				return null;
			}
			return Directory.GetFiles(dir).FirstOrDefault(f =>
			{
				string file = System.IO.Path.GetFileName(f);
				return string.Equals(file, name + ".xml", StringComparison.OrdinalIgnoreCase) || string.Equals(file, name + ".axml", StringComparison.OrdinalIgnoreCase);
			});
		}

		/// <summary>The root element of a layout or menu resource.</summary>
		public static XElement Xml(int id, string kind)
		{
			Entry entry = NameOf(id);
			if (entry == null || entry.Kind != kind)
			{
				throw new Resources.NotFoundException("Resource ID #0x" + id.ToString("x") + " is not a " + kind);
			}
			if (entry.Name.StartsWith("android:", StringComparison.Ordinal))
			{
				string builtIn;
				if (PlatformLayouts.TryGetValue(entry.Name.Substring(8), out builtIn))
				{
					return XElement.Parse(builtIn, LoadOptions.SetLineInfo);
				}
			}
			string file = FindFile(kind, entry.Name);
			if (file == null)
			{
				throw new Resources.NotFoundException("File res/" + kind + "/" + entry.Name + ".xml from resource ID #0x" + id.ToString("x") + " not found");
			}
			return XDocument.Load(file, LoadOptions.SetLineInfo).Root;
		}

		const string A = "xmlns:android=\"" + AndroidNs + "\"";

		static readonly Dictionary<string, string> PlatformLayouts = new Dictionary<string, string>
		{
			{ "simple_list_item_1", "<TextView " + A + " android:id=\"@android:id/text1\" />" },
			{ "simple_list_item_2", "<LinearLayout " + A + "><TextView android:id=\"@android:id/text1\" /><TextView android:id=\"@android:id/text2\" /></LinearLayout>" },
			{ "simple_spinner_item", "<TextView " + A + " android:id=\"@android:id/text1\" />" },
			{ "simple_spinner_drop_down_item", "<CheckedTextView " + A + " android:id=\"@android:id/text1\" />" },
			{ "simple_list_item_checked", "<CheckedTextView " + A + " android:id=\"@android:id/text1\" />" },
			{ "simple_list_item_single_choice", "<CheckedTextView " + A + " android:id=\"@android:id/text1\" />" },
			{ "simple_list_item_multiple_choice", "<CheckedTextView " + A + " android:id=\"@android:id/text1\" />" },
			{ "select_dialog_item", "<TextView " + A + " android:id=\"@android:id/text1\" />" },
		};
	}

	/// <summary>A drawable resource: the phone draws nothing, so it only remembers which one it is.</summary>
	internal sealed class ResourceDrawable : Drawable
	{
		public ResourceDrawable(int id, string name)
		{
			ResourceId = id;
			Name = name;
		}

		public int ResourceId { get; }
		public string Name { get; }
	}

	/// <summary>java.util.Formatter's common conversions (%s %d %f %x %c %b %% %n, argument indexes, width, precision).</summary>
	internal static class JavaFormat
	{
		public static string Format(string format, object[] args)
		{
			int next = 0;
			return Regex.Replace(format, @"%(?:(\d+)\$)?([-#+ 0,(]*)(\d+)?(?:\.(\d+))?([a-zA-Z%])", m =>
			{
				char conversion = m.Groups[5].Value[0];
				if (conversion == '%')
				{
					return "%";
				}
				if (conversion == 'n')
				{
					return "\n";
				}
				int index = m.Groups[1].Success ? int.Parse(m.Groups[1].Value) - 1 : next++;
				object arg = index < args.Length ? args[index] : null;
				if (arg is Java.Lang.Integer integer)
				{
					arg = integer.IntValue();
				}
				else if (arg is Java.Lang.Object)
				{
					arg = arg.ToString();
				}
				string precision = m.Groups[4].Success ? m.Groups[4].Value : null;
				string text;
				switch (char.ToLowerInvariant(conversion))
				{
					case 'd':
						text = Convert.ToInt64(arg, CultureInfo.InvariantCulture).ToString(m.Groups[2].Value.Contains(",") ? "N0" : "D", CultureInfo.InvariantCulture);
						break;
					case 'f':
						text = Convert.ToDouble(arg, CultureInfo.InvariantCulture).ToString("F" + (precision ?? "6"), CultureInfo.InvariantCulture);
						break;
					case 'x':
						text = Convert.ToInt64(arg, CultureInfo.InvariantCulture).ToString("x", CultureInfo.InvariantCulture);
						break;
					case 'b':
						text = arg == null ? "false" : arg is bool flag ? (flag ? "true" : "false") : "true";
						break;
					default:
						text = arg == null ? "null" : Convert.ToString(arg, CultureInfo.InvariantCulture);
						if (precision != null && text.Length > int.Parse(precision))
						{
							text = text.Substring(0, int.Parse(precision));
						}
						break;
				}
				if (char.IsUpper(conversion))
				{
					text = text.ToUpperInvariant();
				}
				if (m.Groups[3].Success)
				{
					int width = int.Parse(m.Groups[3].Value);
					text = m.Groups[2].Value.Contains("-") ? text.PadRight(width) : text.PadLeft(width, m.Groups[2].Value.Contains("0") ? '0' : ' ');
				}
				return text;
			});
		}
	}
}

namespace Android.Util
{
	public interface IAttributeSet : IJavaObject
	{
		int AttributeCount { get; }
		string GetAttributeName(int index);
		string GetAttributeValue(int index);
		string GetAttributeValue(string namespaceURI, string name);
		bool GetAttributeBooleanValue(string namespaceURI, string attribute, bool defaultValue);
		int GetAttributeIntValue(string namespaceURI, string attribute, int defaultValue);
		int GetAttributeResourceValue(string namespaceURI, string attribute, int defaultValue);
		string ClassAttribute { get; }
		string IdAttribute { get; }
	}

	/// <summary>The attributes of one layout element.</summary>
	internal sealed class AttributeSet : Java.Lang.Object, IAttributeSet
	{
		public const string AndroidNs = AppResources.AndroidNs;
		readonly System.Xml.Linq.XElement element;
		readonly List<System.Xml.Linq.XAttribute> attributes;

		public AttributeSet(System.Xml.Linq.XElement element)
		{
			this.element = element;
			attributes = element.Attributes().Where(a => !a.IsNamespaceDeclaration).ToList();
		}

		public System.Xml.Linq.XElement Element
		{
			get { return element; }
		}

		public int AttributeCount
		{
			get { return attributes.Count; }
		}

		public string GetAttributeName(int index)
		{
			return attributes[index].Name.LocalName;
		}

		public string GetAttributeValue(int index)
		{
			return attributes[index].Value;
		}

		public string GetAttributeValue(string namespaceURI, string name)
		{
			System.Xml.Linq.XName xname = string.IsNullOrEmpty(namespaceURI) ? (System.Xml.Linq.XName)name : System.Xml.Linq.XNamespace.Get(namespaceURI) + name;
			return (string)element.Attribute(xname);
		}

		public bool GetAttributeBooleanValue(string namespaceURI, string attribute, bool defaultValue)
		{
			string value = GetAttributeValue(namespaceURI, attribute);
			return value == null ? defaultValue : value == "true";
		}

		public int GetAttributeIntValue(string namespaceURI, string attribute, int defaultValue)
		{
			int result;
			string value = GetAttributeValue(namespaceURI, attribute);
			return value != null && int.TryParse(value, out result) ? result : defaultValue;
		}

		public int GetAttributeResourceValue(string namespaceURI, string attribute, int defaultValue)
		{
			string value = GetAttributeValue(namespaceURI, attribute);
			int id = value == null ? 0 : AppResources.Reference(value);
			return id != 0 ? id : defaultValue;
		}

		public string ClassAttribute
		{
			get { return (string)element.Attribute("class"); }
		}

		public string IdAttribute
		{
			get { return GetAttributeValue(AndroidNs, "id"); }
		}

		public string PositionDescription
		{
			get
			{
				var info = (System.Xml.IXmlLineInfo)element;
				return "line #" + info.LineNumber + " <" + element.Name.LocalName + ">";
			}
		}
	}
}

namespace Android.Views
{
	public class InflateException : Exception
	{
		public InflateException(string message, Exception inner) : base(message, inner)
		{
		}
	}

	/// <summary>Builds view trees from layout XML and fills menus from menu XML.</summary>
	internal static class LayoutXml
	{
		static readonly Dictionary<string, Type> typeCache = new Dictionary<string, Type>();

		public static View Inflate(Context context, int resource, ViewGroup root, bool attachToRoot)
		{
			XElement element = AppResources.Xml(resource, "layout");
			if (element.Name.LocalName == "merge")
			{
				if (root == null || !attachToRoot)
				{
					throw new InflateException("<merge /> can be used only with a valid ViewGroup root and attachToRoot=true", null);
				}
				InflateChildren(context, element, root);
				return root;
			}
			View view = CreateView(context, element, root);
			InflateChildren(context, element, view as ViewGroup);
			if (root != null && attachToRoot)
			{
				root.AddView(view);
				return root;
			}
			return view;
		}

		static void InflateChildren(Context context, XElement element, ViewGroup parent)
		{
			foreach (XElement child in element.Elements())
			{
				switch (child.Name.LocalName)
				{
					case "requestFocus":
					case "tag":
						continue;
					case "include":
						IncludeLayout(context, child, parent);
						continue;
					case "fragment":
						parent.AddView(InflateFragment(context, child, parent));
						continue;
				}
				View view = CreateView(context, child, parent);
				InflateChildren(context, child, view as ViewGroup);
				parent.AddView(view);
			}
		}

		static void IncludeLayout(Context context, XElement include, ViewGroup parent)
		{
			int layout = AppResources.Reference((string)include.Attribute("layout"));
			XElement element = AppResources.Xml(layout, "layout");
			if (element.Name.LocalName == "merge")
			{
				InflateChildren(context, element, parent);
				return;
			}
			View view = CreateView(context, element, parent);
			InflateChildren(context, element, view as ViewGroup);
			var attrs = new AttributeSet(include);
			string id = attrs.GetAttributeValue(AttributeSet.AndroidNs, "id");
			if (id != null)
			{
				view.Id = AppResources.IdOf(id);
			}
			switch (attrs.GetAttributeValue(AttributeSet.AndroidNs, "visibility"))
			{
				case "gone":
					view.Visibility = ViewStates.Gone;
					break;
				case "invisible":
					view.Visibility = ViewStates.Invisible;
					break;
				case "visible":
					view.Visibility = ViewStates.Visible;
					break;
			}
			parent.AddView(view);
		}

		static View InflateFragment(Context context, XElement element, ViewGroup parent)
		{
			var activity = Phone.ActivityOf(context) as Android.Support.V4.App.FragmentActivity;
			if (activity == null)
			{
				throw new InflateException("Binary XML file " + new AttributeSet(element).PositionDescription + ": a <fragment> needs a FragmentActivity", null);
			}
			return activity.SupportFragmentManager.InflateFragment(new AttributeSet(element), parent);
		}

		static View CreateView(Context context, XElement element, ViewGroup parent)
		{
			string tag = element.Name.LocalName;
			if (tag == "view")
			{
				tag = (string)element.Attribute("class");
			}
			var attrs = new AttributeSet(element);
			Type type = ViewType(tag);
			if (type == null)
			{
				Console.Error.WriteLine("W/LayoutInflater: no view class for <" + tag + ">, " + attrs.PositionDescription + "; using a plain " + (element.HasElements ? "FrameLayout" : "View"));
				type = element.HasElements ? typeof(Android.Widget.FrameLayout) : typeof(View);
			}
			try
			{
				ConstructorInfo withAttrs = type.GetConstructor(new[] { typeof(Context), typeof(IAttributeSet) });
				if (withAttrs != null)
				{
					return (View)withAttrs.Invoke(new object[] { context, attrs });
				}
				return (View)Activator.CreateInstance(type, context);
			}
			catch (TargetInvocationException e)
			{
				throw new InflateException("Binary XML file " + attrs.PositionDescription + ": Error inflating class " + tag, e.InnerException);
			}
		}

		/// <summary>Element name to view class: platform names, android.* and com.google.android.gms.* package names, the app's own classes.</summary>
		public static Type ViewType(string tag)
		{
			lock (typeCache)
			{
				Type cached;
				if (typeCache.TryGetValue(tag, out cached))
				{
					return cached;
				}
				Type type = FindViewType(tag);
				typeCache[tag] = type;
				return type;
			}
		}

		static Type FindViewType(string tag)
		{
			Assembly platform = typeof(View).Assembly;
			if (!tag.Contains("."))
			{
				foreach (string ns in new[] { "Android.Widget.", "Android.Views.", "Android.Webkit." })
				{
					Type t = platform.GetType(ns + tag);
					if (t != null && typeof(View).IsAssignableFrom(t))
					{
						return t;
					}
				}
				return null;
			}
			string javaName = tag;
			if (javaName.StartsWith("com.google.android.gms.", StringComparison.Ordinal))
			{
				javaName = "android.gms." + javaName.Substring("com.google.android.gms.".Length);
			}
			if (javaName.StartsWith("android.", StringComparison.Ordinal) || javaName.StartsWith("androidx.", StringComparison.Ordinal))
			{
				string[] parts = javaName.Split('.');
				string name = string.Join(".", parts.Take(parts.Length - 1).Select(p => char.ToUpperInvariant(p[0]) + p.Substring(1))) + "." + parts[parts.Length - 1];
				Type t = platform.GetType(name);
				if (t == null && parts[parts.Length - 1].StartsWith("AppCompat", StringComparison.Ordinal))
				{
					t = FindViewType(parts[parts.Length - 1].Substring("AppCompat".Length));
				}
				return t;
			}
			foreach (Assembly assembly in Phone.AppAssemblies.ToList())
			{
				foreach (Type t in assembly.GetTypes())
				{
					if (typeof(View).IsAssignableFrom(t) && string.Equals(t.FullName, tag, StringComparison.OrdinalIgnoreCase))
					{
						return t;
					}
				}
			}
			return null;
		}

		public static void InflateMenu(Context context, int menuRes, IMenu menu)
		{
			XElement root = AppResources.Xml(menuRes, "menu");
			AddMenuItems(root, menu, 0, true, true);
		}

		static void AddMenuItems(XElement element, IMenu menu, int groupId, bool groupVisible, bool groupEnabled)
		{
			XNamespace android = AppResources.AndroidNs;
			XNamespace app = "http://schemas.android.com/apk/res-auto";
			foreach (XElement child in element.Elements())
			{
				string idText = (string)child.Attribute(android + "id");
				int id = idText == null ? 0 : AppResources.IdOf(idText);
				if (child.Name.LocalName == "group")
				{
					AddMenuItems(child, menu, id, (string)child.Attribute(android + "visible") != "false", (string)child.Attribute(android + "enabled") != "false");
					continue;
				}
				if (child.Name.LocalName != "item")
				{
					continue;
				}
				string title = AppResources.ResolveText((string)child.Attribute(android + "title"));
				int order = int.TryParse((string)child.Attribute(android + "orderInCategory"), out int o) ? o : 0;
				IMenuItem item;
				XElement sub = child.Element("menu");
				if (sub != null)
				{
					ISubMenu subMenu = menu.AddSubMenu(groupId, id, order, title);
					AddMenuItems(sub, subMenu, 0, true, true);
					item = subMenu.Item;
				}
				else
				{
					item = menu.Add(groupId, id, order, title);
				}
				item.SetVisible(groupVisible && (string)child.Attribute(android + "visible") != "false");
				item.SetEnabled(groupEnabled && (string)child.Attribute(android + "enabled") != "false");
				item.SetCheckable((string)child.Attribute(android + "checkable") == "true");
				item.SetChecked((string)child.Attribute(android + "checked") == "true");
				string actionViewClass = (string)child.Attribute(app + "actionViewClass") ?? (string)child.Attribute(android + "actionViewClass");
				if (actionViewClass != null)
				{
					Type type = ViewType(actionViewClass);
					if (type != null)
					{
						item.SetActionView((View)Activator.CreateInstance(type, Phone.MenuContext));
					}
				}
				string actionLayout = (string)child.Attribute(app + "actionLayout") ?? (string)child.Attribute(android + "actionLayout");
				if (actionLayout != null)
				{
					item.SetActionView(AppResources.Reference(actionLayout));
				}
			}
		}
	}
}

namespace Android
{
	/// <summary>The platform's own resource ids.</summary>
	public sealed class Resource
	{
		public sealed class Id
		{
			public const int Checkbox = 16908289;
			public const int Content = 16908290;
			public const int Edit = 16908291;
			public const int Empty = 16908292;
			public const int Icon = 16908294;
			public const int Input = 16908297;
			public const int List = 16908298;
			public const int Message = 16908299;
			public const int Progress = 16908301;
			public const int Summary = 16908304;
			public const int Text1 = 16908308;
			public const int Text2 = 16908309;
			public const int Title = 16908310;
			public const int Button1 = 16908313;
			public const int Button2 = 16908314;
			public const int Button3 = 16908315;
			public const int Home = 16908332;
		}

		public sealed class Layout
		{
			public const int SimpleListItem1 = 17367043;
			public const int SimpleListItem2 = 17367044;
			public const int SimpleListItemChecked = 17367045;
			public const int SimpleSpinnerItem = 17367048;
			public const int SimpleSpinnerDropDownItem = 17367049;
			public const int SimpleListItemSingleChoice = 17367055;
			public const int SimpleListItemMultipleChoice = 17367056;
			public const int SelectDialogItem = 17367057;
		}

		public sealed class String
		{
			public const int Cancel = 17039360;
			public const int No = 17039369;
			public const int Ok = 17039370;
			public const int Yes = 17039379;
		}

		public sealed class Color
		{
			public const int White = 17170443;
			public const int Black = 17170444;
			public const int Transparent = 17170445;
		}

		public sealed class Drawable
		{
			public const int IcDialogAlert = 17301543;
			public const int IcDialogInfo = 17301659;
			public const int IcMenuSearch = 17301583;
		}

		public sealed class Style
		{
			public const int ThemeDialog = 16973835;
		}
	}

	public static class Manifest
	{
		public static class Permission
		{
			public const string AccessCoarseLocation = "android.permission.ACCESS_COARSE_LOCATION";
			public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
			public const string AccessNetworkState = "android.permission.ACCESS_NETWORK_STATE";
			public const string AccessWifiState = "android.permission.ACCESS_WIFI_STATE";
			public const string CallPhone = "android.permission.CALL_PHONE";
			public const string Camera = "android.permission.CAMERA";
			public const string GetAccounts = "android.permission.GET_ACCOUNTS";
			public const string Internet = "android.permission.INTERNET";
			public const string ReadContacts = "android.permission.READ_CONTACTS";
			public const string ReadExternalStorage = "android.permission.READ_EXTERNAL_STORAGE";
			public const string ReadPhoneState = "android.permission.READ_PHONE_STATE";
			public const string ReceiveBootCompleted = "android.permission.RECEIVE_BOOT_COMPLETED";
			public const string RecordAudio = "android.permission.RECORD_AUDIO";
			public const string SendSms = "android.permission.SEND_SMS";
			public const string Vibrate = "android.permission.VIBRATE";
			public const string WakeLock = "android.permission.WAKE_LOCK";
			public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
		}
	}
}

namespace Java.Util
{
	public sealed class Locale : Java.Lang.Object
	{
		public Locale(string language)
		{
			Language = language;
		}

		public string Language { get; }

		public static Locale Default
		{
			get { return new Locale(CultureInfo.CurrentCulture.TwoLetterISOLanguageName); }
		}
	}
}
