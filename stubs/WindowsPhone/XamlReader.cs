// Stand-in for the phone: the XAML loader behind Application.LoadComponent and XamlReader.Load.
// It reads the XAML with System.Xml.Linq: element and attribute types by xmlns, literal values
// converted to the property type (unknown ones skipped), attached properties through SetX, events
// hooked to the root's methods, {StaticResource}, {Binding}, property elements, content
// properties, x:Key resources, DataTemplate kept for LoadContent. Nothing else.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml.Linq;

namespace System.Windows.Markup
{
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name) { Name = name; }
        public string Name { get; private set; }
    }

    public static class XamlReader
    {
        public static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";
        private const string Presentation = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
        private static readonly string[] PresentationNamespaces =
            { "System.Windows", "System.Windows.Controls", "System.Windows.Media", "System.Windows.Media.Animation", "System.Windows.Media.Imaging", "System.Windows.Data" };
        private static readonly Dictionary<Tuple<XName, Assembly>, Type> TypeCache = new Dictionary<Tuple<XName, Assembly>, Type>();

        private class Context
        {
            public object Root;
            public Dictionary<string, object> Names = new Dictionary<string, object>();
            public List<ResourceDictionary> Resources = new List<ResourceDictionary>();
        }

        public static object Load(string xaml)
        {
            var context = new Context();
            var element = XElement.Parse(xaml);
            var result = Create(element, context);
            var framework = result as FrameworkElement;
            if (framework != null) framework.NameScope = context.Names;
            return result;
        }

        internal static string ReadEmbedded(Assembly assembly, string path)
        {
            using (var stream = assembly.GetManifestResourceStream(path.TrimStart('/')))
            {
                if (stream == null) throw new FileNotFoundException("No XAML at " + path + " in " + assembly.GetName().Name, path);
                return new StreamReader(stream).ReadToEnd();
            }
        }

        internal static void LoadInto(object component, string xaml)
        {
            var context = new Context { Root = component };
            Apply(XElement.Parse(xaml), component, context);
            var framework = component as FrameworkElement;
            if (framework != null) framework.NameScope = context.Names;
        }

        internal static object LoadTemplate(XElement xaml, object owner)
        {
            var context = new Context { Root = owner };
            var result = Create(xaml, context);
            var framework = result as FrameworkElement;
            if (framework != null) framework.NameScope = context.Names;
            return result;
        }

        /// <summary>
        /// The type an element names: the platform's first, then the running app's, then any
        /// other loaded assembly's.
        /// </summary>
        public static Type ResolveType(XName name)
        {
            var app = Application.Current == null ? null : Application.Current.GetType().Assembly;
            var key = Tuple.Create(name, app);
            Type found;
            lock (TypeCache) if (TypeCache.TryGetValue(key, out found)) return found;
            var ns = name.NamespaceName;
            IEnumerable<string> candidates;
            if (ns == Presentation) candidates = PresentationNamespaces.Select(n => n + "." + name.LocalName);
            else if (ns.StartsWith("clr-namespace:")) candidates = new[] { ns.Substring(14).Split(';')[0] + "." + name.LocalName };
            else return null;
            var assemblies = new[] { typeof(XamlReader).Assembly, app }.Concat(AppDomain.CurrentDomain.GetAssemblies()).Where(a => a != null).Distinct().ToList();
            found = candidates.SelectMany(c => assemblies.Select(a => a.GetType(c, false))).FirstOrDefault(t => t != null);
            // An unknown type raises InvalidOperationException here, while the platform's loader
            // reports XAML errors as XamlParseException.
            if (found == null) throw new InvalidOperationException("XAML type " + name + " is unknown.");
            lock (TypeCache) TypeCache[key] = found;
            return found;
        }

        private static object Create(XElement element, Context context)
        {
            var type = ResolveType(element.Name);
            if (type == typeof(DataTemplate))
                return new DataTemplate { Xaml = element.Elements().FirstOrDefault(), Owner = context.Root };
            var instance = Activator.CreateInstance(type);
            if (context.Root == null) context.Root = instance;
            Apply(element, instance, context);
            return instance;
        }

        private static void Apply(XElement element, object instance, Context context)
        {
            var type = instance.GetType();
            var framework = instance as FrameworkElement;
            var pushed = false;
            // Resources first, so that the element's own attributes can name them.
            foreach (var child in element.Elements().Where(c => c.Name.LocalName.EndsWith(".Resources")))
            {
                var dictionary = framework != null ? framework.Resources : instance is Application ? ((Application)instance).Resources : null;
                if (dictionary == null) continue;
                context.Resources.Add(dictionary);
                pushed = true;
                foreach (var resource in child.Elements()) AddResource(dictionary, resource, context);
            }
            foreach (var attribute in element.Attributes())
            {
                if (attribute.IsNamespaceDeclaration) continue;
                if (attribute.Name == X + "Name" || attribute.Name.LocalName == "Name" && attribute.Name.Namespace == XNamespace.None)
                {
                    // A repeated name silently replaces the earlier entry, whereas the platform
                    // rejects duplicate names within one namescope.
                    context.Names[attribute.Value] = instance;
                    var nameProperty = type.GetProperty("Name");
                    if (nameProperty != null && nameProperty.CanWrite) nameProperty.SetValue(instance, attribute.Value);
                    continue;
                }
                if (attribute.Name.Namespace == X) continue;
                var ns = attribute.Name.NamespaceName;
                if (ns != "" && ns != Presentation && !ns.StartsWith("clr-namespace:")) continue;
                var local = attribute.Name.LocalName;
                if (local.Contains("."))
                {
                    var owner = ResolveType(XName.Get(local.Split('.')[0], ns == "" ? element.GetDefaultNamespace().NamespaceName : ns));
                    SetAttached(instance, owner, local.Split('.')[1], attribute.Value, context);
                }
                else SetMember(instance, local, attribute.Value, context);
            }
            foreach (var child in element.Elements())
            {
                if (child.Name.LocalName.EndsWith(".Resources")) continue;
                var local = child.Name.LocalName;
                if (local.Contains("."))
                {
                    var owner = ResolveType(XName.Get(local.Split('.')[0], child.Name.NamespaceName));
                    SetPropertyElement(instance, owner, local.Split('.')[1], child, context);
                }
                else
                {
                    var content = type.GetCustomAttributes(typeof(ContentPropertyAttribute), true).Cast<ContentPropertyAttribute>().FirstOrDefault();
                    if (content == null) throw new InvalidOperationException(type.Name + " takes no content.");
                    AddOrSet(instance, type.GetProperty(content.Name), new[] { child }, context);
                }
            }
            if (pushed) context.Resources.RemoveAll(r => r == (framework != null ? framework.Resources : ((Application)instance).Resources));
        }

        private static void AddResource(ResourceDictionary dictionary, XElement element, Context context)
        {
            var key = (string)element.Attribute(X + "Key") ?? (string)element.Attribute(X + "Name");
            dictionary[key] = Create(element, context);
        }

        private static void SetPropertyElement(object instance, Type owner, string name, XElement element, Context context)
        {
            if (owner.IsInstanceOfType(instance))
            {
                AddOrSet(instance, instance.GetType().GetProperty(name), element.Elements().ToList(), context);
                return;
            }
            var setter = owner.GetMethod("Set" + name, BindingFlags.Public | BindingFlags.Static);
            var getter = owner.GetMethod("Get" + name, BindingFlags.Public | BindingFlags.Static);
            if (setter == null && getter != null)
            {
                var existing = getter.Invoke(null, new[] { instance });
                var list = existing as IList;
                foreach (var child in element.Elements())
                {
                    if (list != null) list.Add(Create(child, context));
                    else Apply(child, existing, context);
                }
                return;
            }
            var value = Create(element.Elements().First(), context);
            if (setter != null) setter.Invoke(null, new[] { instance, value });
        }

        private static void AddOrSet(object instance, PropertyInfo property, IList<XElement> children, Context context)
        {
            var current = property.GetValue(instance);
            if (current is ResourceDictionary)
            {
                foreach (var child in children) AddResource((ResourceDictionary)current, child, context);
                return;
            }
            var list = current as IList;
            if (list != null && (!property.CanWrite || !property.PropertyType.IsAssignableFrom(ResolveType(children[0].Name))))
            {
                foreach (var child in children) list.Add(Create(child, context));
                return;
            }
            property.SetValue(instance, Create(children[0], context));
        }

        private static void SetAttached(object instance, Type owner, string name, string text, Context context)
        {
            var dependency = instance as DependencyObject;
            var property = DependencyProperty.Find(owner, name);
            if (IsMarkup(text))
            {
                var value = Evaluate(text, context);
                var binding = value as Binding;
                if (binding != null) { if (dependency != null && property != null) dependency.SetBinding(property, binding); return; }
                SetAttachedValue(instance, owner, name, property, value);
                return;
            }
            var setter = owner.GetMethod("Set" + name, BindingFlags.Public | BindingFlags.Static);
            var type = setter != null ? setter.GetParameters()[1].ParameterType : property != null ? property.PropertyType : typeof(string);
            object converted;
            if (TryConvert(text, type, out converted)) SetAttachedValue(instance, owner, name, property, converted);
        }

        private static void SetAttachedValue(object instance, Type owner, string name, DependencyProperty property, object value)
        {
            var setter = owner.GetMethod("Set" + name, BindingFlags.Public | BindingFlags.Static);
            if (setter != null) setter.Invoke(null, new[] { instance, ConvertValue(value, setter.GetParameters()[1].ParameterType) });
            else if (property != null && instance is DependencyObject) ((DependencyObject)instance).SetValue(property, ConvertValue(value, property.PropertyType));
        }

        private static void SetMember(object instance, string name, string text, Context context)
        {
            var type = instance.GetType();
            var eventInfo = type.GetEvent(name);
            if (eventInfo != null)
            {
                var method = FindMethod(context.Root.GetType(), text);
                if (method == null) throw new InvalidOperationException("No handler " + text + " for " + name + " on " + context.Root.GetType().Name);
                eventInfo.AddEventHandler(instance, Delegate.CreateDelegate(eventInfo.EventHandlerType, method.IsStatic ? null : context.Root, method));
                return;
            }
            var property = type.GetProperty(name);
            if (IsMarkup(text))
            {
                var value = Evaluate(text, context);
                var binding = value as Binding;
                if (binding != null)
                {
                    var dp = DependencyProperty.Find(type, name);
                    if (dp != null && instance is DependencyObject) ((DependencyObject)instance).SetBinding(dp, binding);
                    return;
                }
                if (property != null && property.CanWrite) property.SetValue(instance, ConvertValue(value, property.PropertyType));
                return;
            }
            if (property == null || !property.CanWrite) return;
            object converted;
            if (TryConvert(text, property.PropertyType, out converted)) property.SetValue(instance, converted);
        }

        private static MethodInfo FindMethod(Type type, string name)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var method = t.GetMethod(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly);
                if (method != null) return method;
            }
            return null;
        }

        private static bool IsMarkup(string text) { return text.StartsWith("{") && !text.StartsWith("{}"); }

        private static object Evaluate(string text, Context context)
        {
            var inner = text.Trim().Substring(1, text.Trim().Length - 2).Trim();
            var space = inner.IndexOfAny(new[] { ' ', ',' });
            var kind = space < 0 ? inner : inner.Substring(0, space);
            var rest = space < 0 ? "" : inner.Substring(space + 1).Trim();
            var parts = SplitArguments(rest);
            switch (kind)
            {
                case "x:Null": return null;
                // A key that no dictionary holds gives null here, while the platform throws during
                // loading when a StaticResource cannot be found.
                case "StaticResource": return FindResource(context, parts[0]);
                case "Binding":
                    var binding = new Binding();
                    foreach (var part in parts)
                    {
                        var eq = part.IndexOf('=');
                        if (eq < 0 || part.StartsWith("{")) { binding.Path = new PropertyPath(part); continue; }
                        var key = part.Substring(0, eq).Trim();
                        var value = part.Substring(eq + 1).Trim();
                        // Only Path, Mode and Source are read. Other settings such as Converter,
                        // ElementName, RelativeSource or StringFormat are ignored, while the
                        // platform applies them.
                        switch (key)
                        {
                            case "Path": binding.Path = new PropertyPath(value); break;
                            case "Mode": binding.Mode = (BindingMode)Enum.Parse(typeof(BindingMode), value); break;
                            case "Source": binding.Source = IsMarkup(value) ? Evaluate(value, context) : value; break;
                        }
                    }
                    return binding;
                // Any other markup extension, such as TemplateBinding or RelativeSource, yields
                // null instead of being evaluated.
                default: return null;
            }
        }

        private static List<string> SplitArguments(string text)
        {
            var parts = new List<string>();
            int depth = 0, start = 0;
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] == '{') depth++;
                else if (text[i] == '}') depth--;
                else if (text[i] == ',' && depth == 0) { parts.Add(text.Substring(start, i - start).Trim()); start = i + 1; }
            }
            if (text.Length > start) parts.Add(text.Substring(start).Trim());
            return parts.Where(p => p.Length > 0).ToList();
        }

        private static object FindResource(Context context, string key)
        {
            for (int i = context.Resources.Count - 1; i >= 0; i--)
                if (context.Resources[i].ContainsKey(key)) return context.Resources[i][key];
            var owner = context.Root as FrameworkElement;
            if (owner != null) return owner.FindResource(key);
            return Application.Current != null && Application.Current.Resources.ContainsKey(key) ? Application.Current.Resources[key] : null;
        }

        /// <summary>
        /// A literal whose conversion throws FormatException or ArgumentException is dropped, and
        /// the property keeps its value. The platform's loader throws XamlParseException for a
        /// value it cannot convert.
        /// </summary>
        private static bool TryConvert(string text, Type type, out object value)
        {
            try { value = ConvertValue(text, type); return value != null || !type.IsValueType; }
            catch (FormatException) { value = null; return false; }
            catch (ArgumentException) { value = null; return false; }
        }

        /// <summary>Converts a literal or bound value to the property type; what cannot convert gives null.</summary>
        public static object ConvertValue(object value, Type type)
        {
            if (type == null || type == typeof(object)) return value;
            if (value == null) return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (type.IsInstanceOfType(value)) return value;
            var underlying = Nullable.GetUnderlyingType(type) ?? type;
            var text = value as string;
            if (underlying == typeof(string)) return value.ToString();
            if (underlying == typeof(ImageSource) || underlying == typeof(BitmapSource) || underlying == typeof(BitmapImage))
            {
                var uri = value as Uri ?? (text != null ? new Uri(text, UriKind.RelativeOrAbsolute) : null);
                return uri == null ? null : new BitmapImage(uri);
            }
            if (text == null)
            {
                if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(underlying) && !underlying.IsEnum) return Convert.ChangeType(value, underlying, CultureInfo.InvariantCulture);
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            if (underlying.IsEnum) return Enum.Parse(underlying, text, true);
            if (underlying == typeof(Uri)) return new Uri(text, UriKind.RelativeOrAbsolute);
            if (underlying == typeof(double)) return text == "Auto" || text == "*" ? double.NaN : double.Parse(text, CultureInfo.InvariantCulture);
            if (underlying == typeof(TimeSpan)) return TimeSpan.Parse(text, CultureInfo.InvariantCulture);
            if (underlying == typeof(Thickness))
            {
                // Only one or four comma-separated numbers are read, while the platform also
                // accepts two numbers and values separated by spaces.
                var n = text.Split(',').Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToArray();
                return n.Length == 1 ? new Thickness(n[0]) : new Thickness(n[0], n[1], n[2], n[3]);
            }
            if (underlying == typeof(Brush)) return new SolidColorBrush(text);
            if (underlying == typeof(FontFamily)) return new FontFamily(text);
            if (typeof(IConvertible).IsAssignableFrom(underlying)) return Convert.ChangeType(text, underlying, CultureInfo.InvariantCulture);
            throw new FormatException("Cannot convert \"" + text + "\" to " + type.Name);
        }
    }
}
