// Not a Silverlight type: the page around the plug-in, as the host (examples/Host, the tests) plays
// it. HtmlPage, HtmlDocument, HtmlWindow and HtmlElement read what is set here; the page script
// calls the plug-in's scriptable objects through Invoke/GetProperty/SetProperty below, and attaches
// its functions to their scriptable events through AttachEvent/DetachEvent.
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace System.Windows.Browser
{
    /// <summary>One element of the page: its tag, its DOM properties ("id", "name", "value", ...) and children.</summary>
    public class PageElement
    {
        public string TagName;
        public readonly Dictionary<string, object> Properties = new Dictionary<string, object>();
        public readonly List<PageElement> Children = new List<PageElement>();

        public PageElement(string tagName, string id)
        {
            TagName = tagName;
            if (id != null)
                Properties["id"] = id;
        }

        /// <summary>Sets a DOM property and returns the element, so that a page is written in one expression.</summary>
        public PageElement With(string name, object value)
        {
            Properties[name] = value;
            return this;
        }

        /// <summary>Adds a child element and returns this element.</summary>
        public PageElement Add(PageElement child)
        {
            Children.Add(child);
            return this;
        }
    }

    public static class PageHost
    {
        /// <summary>The page's address (HtmlPage.Document.DocumentUri).</summary>
        public static Uri DocumentUri = new Uri("http://localhost/");

        /// <summary>The page's cookies as document.cookie gives them ("a=1; b=2").</summary>
        public static string Cookies = string.Empty;

        /// <summary>The id of the plug-in's &lt;object&gt; element (HtmlPage.Plugin.Id).</summary>
        public static string PluginId = "silverlightControl";

        /// <summary>Whether the browser lets the plug-in open pop-up windows.</summary>
        public static bool PopupWindowAllowed = true;

        /// <summary>The elements of the page's body, in document order. The plug-in element is
        /// added by itself when the page has none with PluginId; its size properties default to PluginHost's size.</summary>
        public static readonly List<PageElement> Elements = new List<PageElement>();

        /// <summary>Properties of the page's window object that are not functions.</summary>
        public static readonly Dictionary<string, object> WindowProperties = new Dictionary<string, object>();

        /// <summary>The names of the functions the page's script defines (window.name).</summary>
        public static readonly HashSet<string> Functions = new HashSet<string>();

        /// <summary>Receives every call the plug-in makes to a page function (name, arguments) and
        /// returns its result. HtmlPage.PopupWindow comes here as "window.open" (address, target).</summary>
        public static Func<string, object[], object> CallHandler;

        /// <summary>The element that has the page's focus (set by HtmlElement.Focus, e.g. HtmlPage.Plugin.Focus()).</summary>
        public static PageElement ActiveElement;

        /// <summary>The objects the plug-in registered with HtmlPage.RegisterScriptableObject, by script name.</summary>
        public static readonly Dictionary<string, object> ScriptableObjects = new Dictionary<string, object>();

        internal static object CallPage(string name, object[] args)
        {
            if (!Functions.Contains(name) || CallHandler == null)
                throw new InvalidOperationException("Failed to Invoke: " + name + ".");
            return CallHandler(name, args ?? new object[0]);
        }

        // ---- the page script calling the plug-in: "UploadManager.AddFilter('*.txt')" ----

        /// <summary>Calls the scriptable method whose ScriptAlias (or name) is member on the registered object.</summary>
        public static object Invoke(string objectName, string member, params object[] args)
        {
            object target = ScriptableObject(objectName);
            args = args ?? new object[0];
            foreach (MethodInfo method in target.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance))
            {
                if (ScriptName(method, target) == member && method.GetParameters().Length == args.Length)
                {
                    ParameterInfo[] parameters = method.GetParameters();
                    object[] converted = new object[args.Length];
                    for (int i = 0; i < args.Length; i++)
                        converted[i] = ConvertArgument(args[i], parameters[i].ParameterType);
                    return Unwrap(() => method.Invoke(target, converted));
                }
            }
            throw new InvalidOperationException("No scriptable method " + objectName + "." + member + " taking " + args.Length + " arguments.");
        }

        /// <summary>Attaches the page's function to the scriptable event whose ScriptAlias (or name) is member:
        /// raising the event calls the function with (sender, args), as the HTML Bridge does.</summary>
        public static void AttachEvent(string objectName, string member, string function)
        {
            if (!Functions.Contains(function))
                throw new InvalidOperationException("The page has no function " + function + ".");
            object target = ScriptableObject(objectName);
            EventInfo ev = FindEvent(target, objectName, member);
            Type args = ev.EventHandlerType.GetMethod("Invoke").GetParameters()[1].ParameterType;
            MethodInfo call = typeof(PageFunction).GetMethod("Call").MakeGenericMethod(args);
            Delegate handler = Delegate.CreateDelegate(ev.EventHandlerType, new PageFunction { Name = function }, call);
            ev.AddEventHandler(target, handler);
            AttachedEvents[Tuple.Create(target, member, function)] = handler;
        }

        /// <summary>Detaches the page's function from the scriptable event.</summary>
        public static void DetachEvent(string objectName, string member, string function)
        {
            object target = ScriptableObject(objectName);
            var key = Tuple.Create(target, member, function);
            Delegate handler;
            if (AttachedEvents.TryGetValue(key, out handler))
            {
                FindEvent(target, objectName, member).RemoveEventHandler(target, handler);
                AttachedEvents.Remove(key);
            }
        }

        static readonly Dictionary<Tuple<object, string, string>, Delegate> AttachedEvents = new Dictionary<Tuple<object, string, string>, Delegate>();

        sealed class PageFunction
        {
            public string Name;
            public void Call<T>(object sender, T e) { CallPage(Name, new object[] { sender, e }); }
        }

        static EventInfo FindEvent(object target, string objectName, string member)
        {
            foreach (EventInfo ev in target.GetType().GetEvents(BindingFlags.Public | BindingFlags.Instance))
                if (ScriptName(ev, target) == member)
                    return ev;
            throw new InvalidOperationException("No scriptable event " + objectName + "." + member + ".");
        }

        /// <summary>Reads the scriptable property whose ScriptAlias (or name) is member.</summary>
        public static object GetProperty(string objectName, string member)
        {
            object target = ScriptableObject(objectName);
            PropertyInfo property = FindProperty(target, objectName, member);
            return Unwrap(() => property.GetValue(target, null));
        }

        /// <summary>Sets the scriptable property whose ScriptAlias (or name) is member.</summary>
        public static void SetProperty(string objectName, string member, object value)
        {
            object target = ScriptableObject(objectName);
            PropertyInfo property = FindProperty(target, objectName, member);
            Unwrap(() => { property.SetValue(target, ConvertArgument(value, property.PropertyType), null); return null; });
        }

        static object ScriptableObject(string objectName)
        {
            object target;
            if (!ScriptableObjects.TryGetValue(objectName, out target))
                throw new InvalidOperationException("'" + objectName + "' is not a registered scriptable object.");
            return target;
        }

        static PropertyInfo FindProperty(object target, string objectName, string member)
        {
            foreach (PropertyInfo property in target.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
                if (ScriptName(property, target) == member)
                    return property;
            throw new InvalidOperationException("No scriptable property " + objectName + "." + member + ".");
        }

        /// <summary>A member is scriptable when it is marked, or when the object's type is [ScriptableType].</summary>
        static string ScriptName(MemberInfo member, object target)
        {
            ScriptableMemberAttribute attribute = (ScriptableMemberAttribute)Attribute.GetCustomAttribute(member, typeof(ScriptableMemberAttribute));
            if (attribute == null)
                return Attribute.IsDefined(target.GetType(), typeof(ScriptableTypeAttribute)) ? member.Name : null;
            return string.IsNullOrEmpty(attribute.ScriptAlias) ? member.Name : attribute.ScriptAlias;
        }

        static object ConvertArgument(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value))
                return value;
            if (type.IsEnum)
                return Enum.Parse(type, value.ToString(), true);
            // A page object (its properties by name) arrives as the dictionary the method takes.
            var page = value as IDictionary<string, object>;
            if (page != null && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Dictionary<,>))
            {
                var dictionary = (Collections.IDictionary)Activator.CreateInstance(type);
                Type valueType = type.GetGenericArguments()[1];
                foreach (KeyValuePair<string, object> property in page)
                    dictionary.Add(property.Key, ConvertArgument(property.Value, valueType));
                return dictionary;
            }
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        static object Unwrap(Func<object> call)
        {
            try
            {
                return call();
            }
            catch (TargetInvocationException e)
            {
                Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }
    }
}
