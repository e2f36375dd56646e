// Stand-in for Silverlight's System.Windows.Browser.HtmlPage (the HTML Bridge's entry point),
// HtmlPopupWindowOptions and HttpUtility. The page is the one the host plays (PageHost).
using System.Net;
using System.Reflection;

namespace System.Windows.Browser
{
    public static class HtmlPage
    {
        static readonly HtmlWindow window = new HtmlWindow();
        static readonly HtmlDocument document = new HtmlDocument();
        static PageElement syntheticPlugin;

        public static HtmlWindow Window
        {
            get { return window; }
        }

        public static HtmlDocument Document
        {
            get { return document; }
        }

        /// <summary>The plug-in's &lt;object&gt; element on the page.</summary>
        public static HtmlElement Plugin
        {
            get { return new HtmlElement(PluginElement); }
        }

        public static bool IsPopupWindowAllowed
        {
            get { return PageHost.PopupWindowAllowed; }
        }

        /// <summary>The page's element with PageHost.PluginId, or one made for it when the page has none.</summary>
        internal static PageElement PluginElement
        {
            get
            {
                PageElement found = Find(PageHost.Elements, PageHost.PluginId);
                if (found != null)
                    return found;
                if (syntheticPlugin == null || !Equals(syntheticPlugin.Properties["id"], PageHost.PluginId))
                    syntheticPlugin = new PageElement("object", PageHost.PluginId);
                return syntheticPlugin;
            }
        }

        static PageElement Find(Collections.Generic.List<PageElement> elements, string id)
        {
            foreach (PageElement element in elements)
            {
                object value;
                if (element.Properties.TryGetValue("id", out value) && value != null && value.ToString() == id)
                    return element;
                PageElement inner = Find(element.Children, id);
                if (inner != null)
                    return inner;
            }
            return null;
        }

        /// <summary>Opens a pop-up window (window.open on the page); null when pop-ups are not allowed.</summary>
        public static HtmlWindow PopupWindow(Uri navigateToUri, string target, HtmlPopupWindowOptions options)
        {
            if (navigateToUri == null)
                throw new ArgumentNullException("navigateToUri");
            if (!navigateToUri.IsAbsoluteUri || (navigateToUri.Scheme != Uri.UriSchemeHttp && navigateToUri.Scheme != Uri.UriSchemeHttps))
                throw new ArgumentException("Only http and https addresses can be opened.", "navigateToUri");
            if (!PageHost.PopupWindowAllowed)
                return null;
            if (PageHost.CallHandler != null)
                PageHost.CallHandler("window.open", new object[] { navigateToUri.ToString(), target });
            // The options argument is ignored in this stub, and the window returned is a new
            // HtmlWindow that reads the same PageHost page, unlike Silverlight, which returns the
            // opened pop-up's own window.
            return new HtmlWindow();
        }

        /// <summary>Makes the object's scriptable members reachable from the page's script under scriptKey.</summary>
        public static void RegisterScriptableObject(string scriptKey, object instance)
        {
            if (scriptKey == null)
                throw new ArgumentNullException("scriptKey");
            if (instance == null)
                throw new ArgumentNullException("instance");
            if (scriptKey.Length == 0)
                throw new ArgumentException("scriptKey is empty.", "scriptKey");
            if (!IsScriptable(instance.GetType()))
                throw new ArgumentException("The type " + instance.GetType().FullName + " has no scriptable members.", "instance");
            PageHost.ScriptableObjects[scriptKey] = instance;
        }

        static bool IsScriptable(Type type)
        {
            if (Attribute.IsDefined(type, typeof(ScriptableTypeAttribute)))
                return true;
            foreach (MemberInfo member in type.GetMembers(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static))
                if (Attribute.IsDefined(member, typeof(ScriptableMemberAttribute)))
                    return true;
            return false;
        }
    }

    /// <summary>
    /// Empty in this stub, unlike Silverlight's HtmlPopupWindowOptions, which carries the pop-up's
    /// size, position and toolbar settings.
    /// </summary>
    public sealed class HtmlPopupWindowOptions
    {
    }

    public static class HttpUtility
    {
        /// <summary>URL-encodes a string; a space becomes '+'.</summary>
        public static string UrlEncode(string url)
        {
            return WebUtility.UrlEncode(url);
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public sealed class ScriptableTypeAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Event, AllowMultiple = false, Inherited = true)]
    public sealed class ScriptableMemberAttribute : Attribute
    {
        /// <summary>The name the page's script uses for the member; the member's own name when null.</summary>
        public string ScriptAlias { get; set; }
    }
}
