// Stand-in for Silverlight's XAML reader (Application.LoadComponent, System.Windows.Markup.XamlReader):
// creates each element, registers x:Name for FindName, nests content, children and property
// elements, sets attached properties and plainly converted attribute values, hooks event attributes
// to the component's methods, keeps keyed resources, and reads {Binding}, {StaticResource} and
// {x:Null}. Templates keep their XAML and build it when asked.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using System.Windows.Controls;
using System.Windows.Data;
using System.Xml.Linq;

namespace System.Windows.Markup
{
    public static class XamlReader
    {
        public static object Load(string xaml)
        {
            return XamlLoader.Create(XElement.Parse(xaml), null, null);
        }
    }

    internal static class XamlLoader
    {
        const string X = "http://schemas.microsoft.com/winfx/2006/xaml";
        static readonly string[] Namespaces =
        {
            "System.Windows", "System.Windows.Controls", "System.Windows.Controls.Primitives", "System.Windows.Media",
            "System.Windows.Media.Imaging", "System.Windows.Data", "System.Windows.Media.Animation"
        };

        /// <summary>Reads XAML whose root carries x:Class onto the existing component.</summary>
        internal static void LoadOnto(object component, string xaml)
        {
            XElement root = XElement.Parse(xaml);
            var scope = new Dictionary<string, object>();
            var fe = component as FrameworkElement;
            if (fe != null) fe.NameScope = scope;
            Fill(component, root, component, scope);
        }

        internal static object Create(XElement e, object component, Dictionary<string, object> scope)
        {
            Type t = Resolve(e.Name, component);
            if (t == null) throw new XamlParseException("unknown element " + e.Name);
            object o = Activator.CreateInstance(t);
            if (o is FrameworkTemplate)
            {
                ((FrameworkTemplate)o).Xaml = e.Elements().FirstOrDefault();
                return o;
            }
            Fill(o, e, component, scope ?? new Dictionary<string, object>());
            return o;
        }

        static void Fill(object o, XElement e, object component, Dictionary<string, object> scope)
        {
            foreach (XAttribute a in e.Attributes())
            {
                if (a.IsNamespaceDeclaration) continue;
                string name = a.Name.LocalName;
                if (a.Name.Namespace == X)
                {
                    if (name == "Name") SetName(o, a.Value, scope);
                    continue;
                }
                if (name == "Name") { SetName(o, a.Value, scope); continue; }
                if (name.Contains('.')) { SetAttached(o, name, a.Value, component); continue; }
                SetMember(o, name, a.Value, component, scope);
            }
            foreach (XNode n in e.Nodes())
            {
                var text = n as XText;
                if (text != null && !string.IsNullOrWhiteSpace(text.Value)) { AddContent(o, text.Value.Trim(), null); continue; }
                var child = n as XElement;
                if (child == null) continue;
                if (child.Name.LocalName.Contains('.'))
                {
                    SetPropertyElement(o, child, component, scope);
                    continue;
                }
                object c = Create(child, component, scope);
                AddContent(o, c, Key(child));
            }
        }

        static string Key(XElement e)
        {
            XAttribute k = e.Attribute(XName.Get("Key", X));
            return k == null ? null : k.Value;
        }

        static void SetName(object o, string name, Dictionary<string, object> scope)
        {
            var fe = o as FrameworkElement;
            if (fe != null) fe.Name = name;
            scope[name] = o;
        }

        static void SetPropertyElement(object o, XElement pe, object component, Dictionary<string, object> scope)
        {
            string prop = pe.Name.LocalName.Substring(pe.Name.LocalName.IndexOf('.') + 1);
            PropertyInfo p = Property(o.GetType(), prop);
            if (p == null) throw new XamlParseException("no property " + pe.Name);
            object target = p.GetValue(o, null);
            var children = pe.Elements().ToList();
            if (target is IDictionary || (target is IList && !(target is string)))
            {
                foreach (XElement c in children) AddTo(target, Create(c, component, scope), Key(c));
                return;
            }
            object value = children.Count > 0 ? Create(children[0], component, scope) : (object)pe.Value;
            p.SetValue(o, XamlValues.Convert(value, p.PropertyType), null);
        }

        static void AddTo(object collection, object item, string key)
        {
            var dict = collection as IDictionary;
            if (dict != null)
            {
                object k = key;
                dict[k ?? item.GetType()] = item;
                return;
            }
            ((IList)collection).Add(item);
        }

        static void AddContent(object o, object c, string key)
        {
            if (o is Application) { ((Application)o).Resources[key ?? (object)c.GetType()] = c; return; }
            if (o is ResourceDictionary) { AddTo(o, c, key); return; }
            if (o is Panel) { ((Panel)o).Children.Add((UIElement)c); return; }
            if (o is ItemsControl) { ((ItemsControl)o).Items.Add(c); return; }
            if (o is Border) { ((Border)o).Child = (UIElement)c; return; }
            if (o is UserControl) { ((UserControl)o).Content = (UIElement)c; return; }
            if (o is ContentControl) { ((ContentControl)o).Content = c; return; }
            if (o is TextBlock) { ((TextBlock)o).Text = c as string; return; }
            if (o is Style) { ((Style)o).Setters.Add((SetterBase)c); return; }
            throw new XamlParseException("no content for " + o.GetType().Name);
        }

        static Type Resolve(XName name, object component)
        {
            string ns = name.NamespaceName;
            if (ns.StartsWith("clr-namespace:", StringComparison.Ordinal))
            {
                string[] parts = ns.Substring("clr-namespace:".Length).Split(';');
                Assembly asm = component != null ? component.GetType().Assembly : null;
                if (parts.Length > 1 && parts[1].StartsWith("assembly=", StringComparison.Ordinal))
                {
                    string an = parts[1].Substring("assembly=".Length);
                    if (asm == null || asm.GetName().Name != an)
                    {
                        AssemblyLoadContext alc = AssemblyLoadContext.GetLoadContext(asm ?? typeof(XamlLoader).Assembly);
                        asm = alc.LoadFromAssemblyName(new AssemblyName(an));
                    }
                }
                Type t = asm == null ? null : asm.GetType(parts[0] + "." + name.LocalName);
                if (t == null)
                    foreach (Assembly a in AssemblyLoadContext.GetLoadContext(typeof(XamlLoader).Assembly).Assemblies)
                        if ((t = a.GetType(parts[0] + "." + name.LocalName)) != null) break;
                return t;
            }
            foreach (string n in Namespaces)
            {
                Type t = typeof(XamlLoader).Assembly.GetType(n + "." + name.LocalName);
                if (t != null && t.IsPublic) return t;
            }
            return null;
        }

        static PropertyInfo Property(Type t, string name)
        {
            for (; t != null; t = t.BaseType)
            {
                PropertyInfo p = t.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (p != null) return p;
            }
            return null;
        }

        static void SetAttached(object o, string name, string value, object component)
        {
            string owner = name.Substring(0, name.IndexOf('.')), prop = name.Substring(name.IndexOf('.') + 1);
            Type t = Resolve(XName.Get(owner, "http://schemas.microsoft.com/winfx/2006/xaml/presentation"), component);
            if (t == null) throw new XamlParseException("unknown attached property " + name);
            if (t.IsInstanceOfType(o) && Property(o.GetType(), prop) != null) { SetMember(o, prop, value, component, null); return; }
            MethodInfo set = t.GetMethod("Set" + prop, BindingFlags.Public | BindingFlags.Static);
            set.Invoke(null, new[] { o, XamlValues.Convert(value, set.GetParameters()[1].ParameterType) });
        }

        static void SetMember(object o, string name, string value, object component, Dictionary<string, object> scope)
        {
            EventInfo ev = o.GetType().GetEvent(name);
            if (ev != null)
            {
                if (component == null) throw new XamlParseException("event " + name + " without a component");
                MethodInfo m = component.GetType().GetMethod(value, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                ev.AddEventHandler(o, Delegate.CreateDelegate(ev.EventHandlerType, component, m));
                return;
            }
            PropertyInfo p = Property(o.GetType(), name);
            if (p == null) throw new XamlParseException("no property " + name + " on " + o.GetType().Name);
            string v = value.Trim();
            if (v.StartsWith("{", StringComparison.Ordinal) && !v.StartsWith("{}", StringComparison.Ordinal))
            {
                string[] words = v.Trim('{', '}').Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
                switch (words[0])
                {
                    case "Binding":
                        var fe = o as FrameworkElement;
                        FieldInfo dpField = o.GetType().GetField(name + "Property", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy);
                        if (fe == null || dpField == null) return;
                        // Only the word after Binding is read, as the path; Mode, Converter,
                        // ElementName and the other binding settings are not applied in this stub,
                        // unlike Silverlight, which applies them.
                        string path = words.Length > 1 ? words[1].Replace("Path=", "") : null;
                        fe.SetBinding((DependencyProperty)dpField.GetValue(null), new Binding(path));
                        return;
                    case "StaticResource":
                        p.SetValue(o, FindResource(words[1]), null);
                        return;
                    case "x:Null":
                        p.SetValue(o, null, null);
                        return;
                    // Any other markup extension, such as {TemplateBinding}, leaves the property
                    // unset in this stub, unlike Silverlight, which evaluates it.
                    default:
                        return;
                }
            }
            p.SetValue(o, XamlValues.Convert(value, p.PropertyType), null);
        }

        static object FindResource(string key)
        {
            // Only the application's resources are searched, and a missing key gives null in this
            // stub, unlike Silverlight, which searches the Resources of the enclosing elements
            // first and throws when the key is not found.
            return Application.Current == null ? null : Application.Current.Resources[key];
        }
    }

    public class XamlParseException : Exception
    {
        public XamlParseException(string message) : base(message) { }
    }
}
