// Stand-in for the Android platform: resources (the app's Resource ids, values, layouts and menus read at run time), Android.Resource and Android.Manifest.
using System;
using System.Collections.Generic;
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
	public sealed class Resources : Java.Lang.Object
	{
		public class NotFoundException : Exception
		{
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

		static NotFoundException NotFound(int id)
		{
			return new NotFoundException("Resource ID #0x" + id.ToString("x"));
		}

		public string GetString(int id)
		{
			return AppResources.String(id) ?? throw NotFound(id);
		}

		public Color GetColor(int id)
		{
			return AppResources.Color(id) ?? throw NotFound(id);
		}

		public Drawable GetDrawable(int id)
		{
			return AppResources.Drawable(id) ?? throw NotFound(id);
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
			public string Parent;
			public Dictionary<string, string> Items = new Dictionary<string, string>();
		}

		static readonly object sync = new object();
		static bool loaded;
		static string folder;
		static readonly Dictionary<string, Dictionary<string, int>> byKind = new Dictionary<string, Dictionary<string, int>>(StringComparer.OrdinalIgnoreCase);
		static readonly Dictionary<int, Entry> byId = new Dictionary<int, Entry>();
		static readonly Dictionary<string, string> strings = new Dictionary<string, string>();
		static readonly Dictionary<string, string> colors = new Dictionary<string, string>();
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

		/// <summary>The platform's own resource name for a Xamarin field name: Home is home.</summary>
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
						case "color":
							colors[name] = element.Value.Trim();
							break;
						case "style":
							var style = new Style { Parent = (string)element.Attribute("parent") };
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
				if (strings.TryGetValue(name, out value))
				{
					return value.StartsWith("@", StringComparison.Ordinal) ? ResolveText(value) : value;
				}
			}
			return null;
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

		public static Android.Graphics.Color? Color(int id)
		{
			string name = ValueName(id, "color");
			if (name == null)
			{
				return null;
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
			return entry.Kind == "drawable" || entry.Kind == "mipmap" ? new ResourceDrawable(entry.Name) : null;
		}

		/// <summary>
		/// The theme's chain of style names along the parents (explicit, then by dotted name), each
		/// with the app's style of that name; it ends with the first name that isn't one of them.
		/// A platform style "@android:style/x" is named androidPrefix + x.
		/// </summary>
		static IEnumerable<KeyValuePair<string, Style>> StyleChain(string theme, string androidPrefix)
		{
			EnsureLoaded();
			string name = theme;
			for (int depth = 0; name != null && depth < 20; depth++)
			{
				name = name.StartsWith("@style/", StringComparison.Ordinal) ? name.Substring(7) : name.StartsWith("@android:style/", StringComparison.Ordinal) ? androidPrefix + name.Substring(15) : name;
				Style style;
				lock (sync)
				{
					styles.TryGetValue(name, out style);
				}
				yield return new KeyValuePair<string, Style>(name, style);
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

		/// <summary>A theme attribute along the theme's styles, or null.</summary>
		public static string ThemeItem(string theme, params string[] names)
		{
			foreach (Style style in StyleChain(theme, "android:").Select(s => s.Value).TakeWhile(s => s != null))
			{
				foreach (string item in names)
				{
					string value;
					if (style.Items.TryGetValue(item, out value))
					{
						return value;
					}
				}
			}
			return null;
		}

		/// <summary>The theme's chain of style names, ending with the first name that isn't one of the app's styles.</summary>
		public static IEnumerable<string> ThemeChain(string theme)
		{
			return StyleChain(theme, string.Empty).Select(s => s.Key);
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
			string file = FindFile(kind, entry.Name);
			if (file == null)
			{
				throw new Resources.NotFoundException("File res/" + kind + "/" + entry.Name + ".xml from resource ID #0x" + id.ToString("x") + " not found");
			}
			return XDocument.Load(file, LoadOptions.SetLineInfo).Root;
		}
	}

	/// <summary>A drawable resource: the phone draws nothing, so it only remembers which one it is.</summary>
	internal sealed class ResourceDrawable : Drawable
	{
		public ResourceDrawable(string name)
		{
			Name = name;
		}

		public string Name { get; }
	}
}

namespace Android.Util
{
	public interface IAttributeSet : IJavaObject
	{
		string GetAttributeValue(string namespaceURI, string name);
		bool GetAttributeBooleanValue(string namespaceURI, string attribute, bool defaultValue);
		int GetAttributeIntValue(string namespaceURI, string attribute, int defaultValue);
		int GetAttributeResourceValue(string namespaceURI, string attribute, int defaultValue);
	}

	/// <summary>The attributes of one layout element.</summary>
	internal sealed class AttributeSet : Java.Lang.Object, IAttributeSet
	{
		public const string AndroidNs = AppResources.AndroidNs;
		readonly System.Xml.Linq.XElement element;

		public AttributeSet(System.Xml.Linq.XElement element)
		{
			this.element = element;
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
			// Only decimal text parses here. Android also reads hexadecimal, so "0x10" gives 16
			// there but the default here.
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
					// This stub skips both elements. Android gives the parent focus for
					// requestFocus and sets a keyed tag on the parent for tag.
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
			// Only id and visibility carry over from the include element. Android also applies the
			// include's layout_* attributes to the included root view.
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
			// An unknown element becomes a plain FrameLayout or View here, with a warning. Android
			// throws InflateException instead.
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
				// This stub falls back to a constructor taking only a Context. Android inflation
				// needs the (Context, IAttributeSet) constructor.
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
				// Only id, title, order, visibility, enabled, checkable, checked and the action
				// view are read. This stub ignores icon, showAsAction and a group's
				// checkableBehavior, all of which Android applies.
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
			public const int Content = 16908290;
			public const int Empty = 16908292;
			public const int List = 16908298;
			public const int Home = 16908332;
		}
	}

	public static class Manifest
	{
		public static class Permission
		{
			public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
		}
	}
}
