// One TeldaLin plug-in on the page, as a browser gives it: its own load context (so its own statics),
// started with its initParams. The host reaches it only through framework types and reflection.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Loader;

namespace TeldaLin.Host
{
    public class Plugin
    {
        class Context : AssemblyLoadContext
        {
            public Context(string name) : base(name) { }
            protected override Assembly Load(AssemblyName name)
            {
                string path = Path.Combine(AppContext.BaseDirectory, name.Name + ".dll");
                return name.Name == "TeldaLin" || name.Name == "Silverlight" ? LoadFromAssemblyPath(path) : null;
            }
        }

        public readonly string Id;
        readonly Assembly runtime;

        /// <summary>Loads and starts a plug-in; page functions it calls go to onPageCall(id, name, args).</summary>
        public Plugin(string id, string initParams, IEnumerable<string> pageFunctions, Func<string, string, object[], object> onPageCall)
        {
            Id = id;
            var context = new Context(id);
            Assembly plugin = context.LoadFromAssemblyName(new AssemblyName("TeldaLin"));
            runtime = context.LoadFromAssemblyName(new AssemblyName("Silverlight"));
            Set("System.Windows.Browser.PageHost", "PluginId", id);
            Set("System.Windows.Browser.PageHost", "CallHandler", new Func<string, object[], object>((name, args) => onPageCall(id, name, args)));
            foreach (string f in pageFunctions) AddFunction(f);
            var init = new Dictionary<string, string>();
            foreach (string pair in initParams.Split(',', StringSplitOptions.RemoveEmptyEntries))
            {
                string[] kv = pair.Split('=', 2);
                init[kv[0].Trim()] = kv.Length > 1 ? kv[1] : "";
            }
            Call("System.Windows.PluginHost", "Start", plugin, init);
        }

        public void AddFunction(string name)
        {
            var functions = (HashSet<string>)Get("System.Windows.Browser.PageHost", "Functions");
            functions.Add(name);
        }

        public bool Registered(string objectName)
        {
            return ((Dictionary<string, object>)Get("System.Windows.Browser.PageHost", "ScriptableObjects")).ContainsKey(objectName);
        }

        /// <summary>The page script: calls, reads and sets the plug-in's scriptable members.</summary>
        public object Invoke(string objectName, string member, params object[] args) { return Pumped(Call("System.Windows.Browser.PageHost", "Invoke", objectName, member, args)); }
        public object GetProperty(string objectName, string member) { return Pumped(Call("System.Windows.Browser.PageHost", "GetProperty", objectName, member)); }
        public void SetProperty(string objectName, string member, object value) { Pumped(Call("System.Windows.Browser.PageHost", "SetProperty", objectName, member, value)); }

        /// <summary>The page attaches (or detaches) one of its functions to a registered object's scriptable event.</summary>
        public void AttachEvent(string objectName, string member, string function) { Pumped(Call("System.Windows.Browser.PageHost", "AttachEvent", objectName, member, function)); }
        public void DetachEvent(string objectName, string member, string function) { Pumped(Call("System.Windows.Browser.PageHost", "DetachEvent", objectName, member, function)); }

        /// <summary>The name under which the plug-in registered this object; null when it did not.</summary>
        public string NameOf(object o)
        {
            foreach (KeyValuePair<string, object> registered in (Dictionary<string, object>)Get("System.Windows.Browser.PageHost", "ScriptableObjects"))
                if (registered.Value == o) return registered.Key;
            return null;
        }

        /// <summary>A user's act through PluginHost (Click, RightClick, PressKey, ClickRow, ClickCell, RightClickRow, DropFiles, ClickMenuItem, Resize, Exit).</summary>
        public void Act(string act, params object[] args) { Call("System.Windows.PluginHost", act, args); }

        /// <summary>What the user answers in the file dialogs: the files picked (null: cancel), where to save (null: cancel).</summary>
        public void Answer(IList<string> openFiles, string saveFile)
        {
            Set("System.Windows.HostAnswers", "OpenFiles", openFiles);
            Set("System.Windows.HostAnswers", "SaveFile", saveFile);
        }

        /// <summary>Runs the UI work that is queued (for every plug-in: they share the one UI thread).</summary>
        public void Pump() { Call("System.Windows.PluginHost", "RunPending"); }
        public void Wait(TimeSpan time) { Call("System.Windows.PluginHost", "RunFor", time); }

        object Pumped(object result) { Pump(); return result; }

        public object Get(string type, string name)
        {
            Type t = runtime.GetType(type, true);
            FieldInfo f = t.GetField(name);
            return f != null ? f.GetValue(null) : t.GetProperty(name).GetValue(null);
        }

        void Set(string type, string name, object value)
        {
            Type t = runtime.GetType(type, true);
            FieldInfo f = t.GetField(name);
            if (f != null) f.SetValue(null, value); else t.GetProperty(name).SetValue(null, value);
        }

        object Call(string type, string method, params object[] args)
        {
            try
            {
                return runtime.GetType(type, true).GetMethod(method).Invoke(null, args);
            }
            catch (TargetInvocationException e)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }
    }
}
