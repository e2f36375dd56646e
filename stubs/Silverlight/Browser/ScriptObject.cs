// Stand-in for Silverlight's HTML Bridge objects (System.Windows.Browser): ScriptObject,
// ScriptObjectCollection, HtmlObject, HtmlElement, HtmlDocument, HtmlWindow. They read and call the
// page that the host plays (PageHost).
using System.Collections;
using System.Collections.Generic;

namespace System.Windows.Browser
{
    public class ScriptObject
    {
        internal ScriptObject()
        {
        }

        /// <summary>The value of a property of the script object; null when it has none.</summary>
        public virtual object GetProperty(string name)
        {
            return null;
        }

        /// <summary>Calls the script object itself, when it is a function.</summary>
        public virtual object InvokeSelf(params object[] args)
        {
            throw new InvalidOperationException("The script object is not a function.");
        }
    }

    /// <summary>A function of the page's script; calling it goes to the host's PageHost.CallHandler.</summary>
    internal sealed class ScriptFunction : ScriptObject
    {
        readonly string name;

        internal ScriptFunction(string name)
        {
            this.name = name;
        }

        public override object InvokeSelf(params object[] args)
        {
            return PageHost.CallPage(name, args);
        }
    }

    public sealed class ScriptObjectCollection : ScriptObject, IEnumerable<ScriptObject>
    {
        readonly List<ScriptObject> items;

        internal ScriptObjectCollection(List<ScriptObject> items)
        {
            this.items = items;
        }

        public int Count
        {
            get { return items.Count; }
        }

        public ScriptObject this[int index]
        {
            get { return items[index]; }
        }

        public IEnumerator<ScriptObject> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }

    public abstract class HtmlObject : ScriptObject
    {
        internal HtmlObject()
        {
        }
    }

    public sealed class HtmlElement : HtmlObject
    {
        internal readonly PageElement Element;

        internal HtmlElement(PageElement element)
        {
            Element = element;
        }

        public string Id
        {
            get { object id; return Element.Properties.TryGetValue("id", out id) && id != null ? id.ToString() : string.Empty; }
        }

        /// <summary>The element's tag name as the DOM reports it for an HTML page: in upper case.</summary>
        public string TagName
        {
            get { return (Element.TagName ?? string.Empty).ToUpperInvariant(); }
        }

        public ScriptObjectCollection Children
        {
            get { return new ScriptObjectCollection(Element.Children.ConvertAll(child => (ScriptObject)new HtmlElement(child))); }
        }

        public override object GetProperty(string name)
        {
            object value;
            if (Element.Properties.TryGetValue(name, out value))
                return value;
            if (name == "tagName")
                return TagName;
            // The plug-in's own element knows its size from the host.
            if (Element == HtmlPage.PluginElement)
            {
                switch (name)
                {
                    case "offsetWidth": case "clientWidth": case "scrollWidth": case "width":
                        return PluginHost.Width;
                    case "offsetHeight": case "clientHeight": case "scrollHeight": case "height":
                        return PluginHost.Height;
                }
            }
            return null;
        }

        /// <summary>Gives the element the page's focus (document.activeElement).</summary>
        public void Focus()
        {
            PageHost.ActiveElement = Element;
        }
    }

    public sealed class HtmlDocument : HtmlObject
    {
        internal HtmlDocument()
        {
        }

        public Uri DocumentUri
        {
            get { return PageHost.DocumentUri; }
        }

        public string Cookies
        {
            get { return PageHost.Cookies ?? string.Empty; }
        }

        /// <summary>The first element with the id, in document order; null when there is none.</summary>
        public HtmlElement GetElementById(string id)
        {
            if (id == null)
                throw new ArgumentNullException("id");
            foreach (PageElement element in AllElements())
            {
                object value;
                if (element.Properties.TryGetValue("id", out value) && value != null && value.ToString() == id)
                    return new HtmlElement(element);
            }
            return null;
        }

        /// <summary>The elements with the tag name (compared without case), in document order.</summary>
        public ScriptObjectCollection GetElementsByTagName(string tagName)
        {
            if (tagName == null)
                throw new ArgumentNullException("tagName");
            if (tagName.Length == 0)
                throw new ArgumentException("tagName is empty.", "tagName");
            List<ScriptObject> found = new List<ScriptObject>();
            foreach (PageElement element in AllElements())
                if (string.Equals(element.TagName, tagName, StringComparison.OrdinalIgnoreCase))
                    found.Add(new HtmlElement(element));
            return new ScriptObjectCollection(found);
        }

        static IEnumerable<PageElement> AllElements()
        {
            Stack<PageElement> pending = new Stack<PageElement>();
            for (int i = PageHost.Elements.Count - 1; i >= 0; i--)
                pending.Push(PageHost.Elements[i]);
            bool pluginSeen = false;
            while (pending.Count > 0)
            {
                PageElement element = pending.Pop();
                pluginSeen |= element == HtmlPage.PluginElement;
                yield return element;
                for (int i = element.Children.Count - 1; i >= 0; i--)
                    pending.Push(element.Children[i]);
            }
            if (!pluginSeen)
                yield return HtmlPage.PluginElement;
        }
    }

    public sealed class HtmlWindow : HtmlObject
    {
        internal HtmlWindow()
        {
        }

        /// <summary>A property of the page's window: a ScriptObject for a function the page defines,
        /// the value of another window property, or null.</summary>
        public override object GetProperty(string name)
        {
            object value;
            if (PageHost.WindowProperties.TryGetValue(name, out value))
                return value;
            if (PageHost.Functions.Contains(name))
                return new ScriptFunction(name);
            return null;
        }
    }
}
