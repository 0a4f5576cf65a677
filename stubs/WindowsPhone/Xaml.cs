// Stand-in for the Windows Phone 7.1 runtime (Silverlight): the XAML loader behind Application.LoadComponent
// and DataTemplate.LoadContent.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Data;
using System.Windows.Media;
using System.Xml.Linq;

namespace System.Windows
{
    /// <summary>
    /// Builds objects from XAML by reflection: Load fills an existing component from its root
    /// element, and Create makes an instance of an element's type and fills it. Fill walks the
    /// attributes and then the child elements, turning each into a property value, an attached
    /// setter call, an event hooked to a method of the component, a binding, or a collection entry.
    /// Names met along the way go into one dictionary that becomes the NameScope of the root. A
    /// stack of the objects being filled serves StaticResource lookups before FindResource on the
    /// target is tried, and a DataTemplate keeps its XAML unparsed until LoadContent.
    /// </summary>
    [Markup.ContentProperty("Content")]
    public class DataTemplate
    {
        internal XElement Content;
        internal object Component;

        // a new element tree from the template; its events go to the component whose XAML holds it
        public DependencyObject LoadContent() => (DependencyObject)new Markup.XamlLoader(Component).Create(Content, null);
    }
}

namespace System.Windows.Markup
{
    internal class XamlLoader
    {
        private static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";
        private static readonly XNamespace Default = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
        private static readonly string[] DefaultNamespaces =
        {
            "System.Windows", "System.Windows.Controls", "System.Windows.Shapes", "System.Windows.Media", "System.Windows.Controls.Primitives"
        };

        private readonly object _component;
        private readonly Dictionary<string, object> _names = new Dictionary<string, object>();
        private readonly Stack<object> _parents = new Stack<object>();

        public XamlLoader(object component)
        {
            _component = component;
        }

        // Fills the component from its XAML root element.
        public void Load(XElement root)
        {
            Fill(_component, root);
            var fe = _component as FrameworkElement;
            if (fe != null)
                fe.NameScope = _names;
        }

        public object Create(XElement element, object parent)
        {
            object obj = Activator.CreateInstance(ResolveType(element.Name));
            Fill(obj, element);
            if (parent == null && obj is FrameworkElement)
                ((FrameworkElement)obj).NameScope = _names;
            return obj;
        }

        private Type ResolveType(XName name)
        {
            string ns = name.NamespaceName;
            Type type = null;
            if (name.Namespace == Default)
                type = DefaultNamespaces.Select(n => typeof(XamlLoader).Assembly.GetType(n + "." + name.LocalName)).FirstOrDefault(t => t != null);
            else if (ns.StartsWith("clr-namespace:"))
            {
                string[] parts = ns.Substring("clr-namespace:".Length).Split(';');
                Assembly assembly = parts.Length > 1 ? Assembly.Load(parts[1].Substring("assembly=".Length)) : _component.GetType().Assembly;
                type = assembly.GetType(parts[0] + "." + name.LocalName);
            }
            if (type == null)
                throw new XamlParseException("Unknown element: " + name);
            return type;
        }

        private void Fill(object obj, XElement element)
        {
            _parents.Push(obj);
            foreach (var attr in element.Attributes())
            {
                if (attr.IsNamespaceDeclaration || attr.Name == X + "Class" || attr.Name == X + "Key")
                    continue;
                if (attr.Name == X + "Name" || attr.Name.LocalName == "Name" && attr.Name.Namespace == XNamespace.None)
                {
                    if (obj.GetType().GetProperty("Name") != null)
                        SetMember(obj, "Name", attr.Value);
                    _names[attr.Value] = obj;
                }
                else if (attr.Name.LocalName.Contains('.'))
                    SetAttached(obj, attr.Name, attr.Value);
                else
                    SetMember(obj, attr.Name.LocalName, attr.Value);
            }
            foreach (var child in element.Elements())
            {
                string local = child.Name.LocalName;
                int dot = local.IndexOf('.');
                if (dot > 0)
                    SetPropertyElement(obj, local.Substring(dot + 1), child.Elements());
                else
                {
                    var attr = obj.GetType().GetCustomAttribute<ContentPropertyAttribute>(true);
                    if (obj is IList || obj is IDictionary)
                        AddTo(obj, child);
                    else if (attr == null)
                        throw new XamlParseException(obj.GetType().Name + " takes no content");
                    else
                        SetPropertyElement(obj, attr.Name, new[] { child });
                }
            }
            if (!element.HasElements && !string.IsNullOrWhiteSpace(element.Value))
            {
                var attr = obj.GetType().GetCustomAttribute<ContentPropertyAttribute>(true);
                SetMember(obj, attr.Name, element.Value.Trim());
            }
            _parents.Pop();
        }

        private void SetPropertyElement(object obj, string name, IEnumerable<XElement> children)
        {
            var prop = obj.GetType().GetProperty(name);
            if (prop == null)
                throw new XamlParseException("Unknown property: " + obj.GetType().Name + "." + name);
            object current = prop.GetValue(obj, null);
            if (prop.PropertyType != typeof(object) && (current is IList || current is IDictionary) && !(current is Array))
            {
                foreach (var child in children)
                    AddTo(current, child);
            }
            else
                prop.SetValue(obj, MakeValue(children.Single(), null), null);
        }

        private void AddTo(object collection, XElement child)
        {
            var dictionary = collection as IDictionary;
            if (dictionary != null)
                dictionary[(string)child.Attribute(X + "Key")] = MakeValue(child, collection);
            else
                ((IList)collection).Add(MakeValue(child, collection));
        }

        private object MakeValue(XElement element, object parent)
        {
            if (element.Name.LocalName == "DataTemplate")
                return new DataTemplate { Content = element.Elements().Single(), Component = _component };
            return Create(element, parent ?? _parents.Peek());
        }

        private void SetAttached(object obj, XName name, string value)
        {
            string local = name.LocalName;
            int dot = local.IndexOf('.');
            Type owner = ResolveType(XName.Get(local.Substring(0, dot), name.NamespaceName == "" ? Default.NamespaceName : name.NamespaceName));
            string member = local.Substring(dot + 1);
            if (owner.IsInstanceOfType(obj) && (owner.GetProperty(member) != null || owner.GetEvent(member) != null))
            {
                SetMember(obj, member, value);
                return;
            }
            var setter = owner.GetMethod("Set" + member, BindingFlags.Public | BindingFlags.Static);
            setter.Invoke(null, new[] { obj, Convert(value, setter.GetParameters()[1].ParameterType, obj) });
        }

        private void SetMember(object obj, string name, string value)
        {
            Type type = obj.GetType();
            var evt = type.GetEvent(name);
            if (evt != null)
            {
                var handler = _component.GetType().GetMethod(value, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (handler == null)
                    throw new XamlParseException("No handler " + value + " for " + name);
                evt.AddEventHandler(obj, Delegate.CreateDelegate(evt.EventHandlerType, _component, handler));
                return;
            }
            var prop = type.GetProperty(name);
            if (prop == null)
                throw new XamlParseException("Unknown attribute: " + type.Name + "." + name);
            // Only a path is read here: Silverlight also takes Mode, Converter and the other
            // Binding settings, but in this stub "{Binding Name, Mode=TwoWay}" gives the path
            // "Name, Mode=TwoWay".
            if (value.StartsWith("{Binding"))
            {
                string path = value.Substring("{Binding".Length).TrimEnd('}').Trim();
                if (path.StartsWith("Path="))
                    path = path.Substring(5);
                var binding = new Binding(path);
                var dpField = type.GetField(name + "Property", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy);
                var target = (FrameworkElement)obj;
                target.AddBinding(new BindingExpression(target, binding, dpField == null ? null : (DependencyProperty)dpField.GetValue(null), dpField == null ? prop : null));
                return;
            }
            prop.SetValue(obj, Convert(value, prop.PropertyType, obj), null);
        }

        private object Convert(string value, Type type, object target)
        {
            if (value.StartsWith("{StaticResource "))
            {
                string key = value.Substring("{StaticResource ".Length).TrimEnd('}').Trim();
                foreach (var parent in _parents)
                {
                    var fe = parent as FrameworkElement;
                    if (fe != null && fe.HasResources && fe.Resources.Contains(key))
                        return fe.Resources[key];
                    var dictionary = parent as ResourceDictionary;
                    if (dictionary != null && dictionary.Contains(key))
                        return dictionary[key];
                }
                var element = target as FrameworkElement;
                object found = element != null ? element.FindResource(key) : Application.Current.Resources[key];
                if (found == null)
                    throw new XamlParseException("Unknown resource: " + key);
                return found;
            }
            // Other markup extensions reach FromString as plain text, unlike Silverlight: {x:Null}
            // gives null there, but here it is the literal string "{x:Null}" for a string property
            // and a parse failure for most other types.
            return XamlConvert.FromString(value, type);
        }
    }

    public class XamlParseException : Exception
    {
        public XamlParseException(string message) : base(message) { }
    }

    // Conversions of XAML text, and of bound values, to a property's type.
    internal static class XamlConvert
    {
        public static object FromString(string value, Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            var inv = CultureInfo.InvariantCulture;
            if (type == typeof(string) || type == typeof(object))
                return value;
            if (type.IsEnum)
                return Enum.Parse(type, value, true);
            if (type == typeof(double))
                return value == "Auto" ? double.NaN : double.Parse(value, inv);
            if (type == typeof(Uri))
                return new Uri(value, UriKind.RelativeOrAbsolute);
            if (type == typeof(Thickness))
            {
                double[] v = value.Split(',').Select(s => double.Parse(s, inv)).ToArray();
                return v.Length == 1 ? new Thickness(v[0]) : v.Length == 2 ? new Thickness(v[0], v[1], v[0], v[1]) : new Thickness(v[0], v[1], v[2], v[3]);
            }
            if (type == typeof(GridLength))
            {
                if (value == "Auto")
                    return new GridLength(1, GridUnitType.Auto);
                if (value.EndsWith("*"))
                    return new GridLength(value == "*" ? 1 : double.Parse(value.TrimEnd('*'), inv), GridUnitType.Star);
                return new GridLength(double.Parse(value, inv), GridUnitType.Pixel);
            }
            if (type == typeof(Color) || typeof(Brush).IsAssignableFrom(type))
            {
                Color color;
                if (value.StartsWith("#"))
                {
                    uint argb = uint.Parse(value.Substring(1), NumberStyles.HexNumber);
                    if (value.Length == 7)
                        argb |= 0xFF000000;
                    color = Color.FromArgb((byte)(argb >> 24), (byte)(argb >> 16), (byte)(argb >> 8), (byte)argb);
                }
                else
                    color = (Color)typeof(Colors).GetProperty(value).GetValue(null, null);
                return type == typeof(Color) ? (object)color : new SolidColorBrush(color);
            }
            if (type == typeof(FontFamily))
                return new FontFamily(value);
            return System.Convert.ChangeType(value, type, inv);
        }

        public static object ToType(object value, Type type)
        {
            if (value == null)
                return type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
            if (type.IsInstanceOfType(value))
                return value;
            if (type == typeof(string))
                return value.ToString();
            return FromString(System.Convert.ToString(value, CultureInfo.InvariantCulture), type);
        }
    }
}
