// examples/Host: plays the browser and the page for TeldaLin plug-ins, and no more.
//   dotnet run --project examples/Host -- up:mode=manager,sessionkey=KEY mon:mode=basic < page.txt
// Each argument starts one plug-in (its element id, then its initParams). Standard input is the
// page's script, a line each:
//   function OnError OnTransferComplete      the page defines these functions
//   UploadManager.AddFilter("Text (*.txt)|*.txt|")  a call to a registered object; its result is printed
//   UploadMonitor.Properties = UploadManager.Properties     a property set from a literal or another property
//   UploadManager.AddFormItem({"a":"1","b":"2"})            a page object passed to a method
//   UploadManager.OnError = OnError           the page's function attached to a scriptable event, called with (sender, args)
//   UploadManager.removeEventListener("OnError", OnError)   ... and detached (addEventListener attaches)
// and a user's acts:
//   pick FILE...  /  saveto PATH              answers of the next open / save dialogs (none: cancel)
//   click ID NAME / rightclick ID NAME / key ID NAME KEY / row ID GRID INDEX / cell ID GRID INDEX COLUMN
//   rightrow ID GRID INDEX
//   menu ID NAME HEADER / drop ID NAME FILE... / resize ID WIDTH HEIGHT / wait SECONDS / exit ID
// Every call the plug-in makes to a page function is printed as "page ID: Name(args)".
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace TeldaLin.Host
{
    public static class Program
    {
        static readonly List<Plugin> plugins = new List<Plugin>();
        static readonly List<string> functions = new List<string>();

        public static int Main(string[] args)
        {
            foreach (string arg in args)
            {
                string[] idParams = arg.Split(':', 2);
                plugins.Add(new Plugin(idParams[0], idParams.Length > 1 ? idParams[1] : "", functions, PageCall));
                Console.WriteLine("started " + idParams[0]);
            }
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("//")) continue;
                try { Run(line); }
                catch (Exception e) { Console.WriteLine("error: " + e.GetType().Name + ": " + e.Message); }
                plugins[0].Pump();
            }
            return 0;
        }

        static object PageCall(string id, string name, object[] args)
        {
            Console.WriteLine("page " + id + ": " + name + "(" + string.Join(", ", args.Select(Show)) + ")");
            return null;
        }

        /// <summary>A value as the page sees it: an object the plug-in registered by its name, another by its
        /// readable properties, each under its ScriptAlias where it has one.</summary>
        static string Show(object o)
        {
            if (o == null || o is string || o.GetType().IsPrimitive) return o == null ? "null" : o is string ? "\"" + o + "\"" : Convert.ToString(o, CultureInfo.InvariantCulture);
            string name = plugins.Select(p => p.NameOf(o)).FirstOrDefault(n => n != null);
            if (name != null) return name;
            var properties = o.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.CanRead && p.GetIndexParameters().Length == 0);
            return "{" + string.Join(", ", properties.Select(p => ScriptName(p) + "=" + p.GetValue(o))) + "}";
        }

        static string ScriptName(PropertyInfo p)
        {
            object marked = p.GetCustomAttributes(true).FirstOrDefault(a => a.GetType().Name == "ScriptableMemberAttribute");
            return (marked == null ? null : (string)marked.GetType().GetProperty("ScriptAlias").GetValue(marked)) ?? p.Name;
        }

        static Plugin ById(string id) { return plugins.First(p => p.Id == id); }
        static Plugin Owner(string objectName) { return plugins.First(p => p.Registered(objectName)); }

        static void Run(string line)
        {
            string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            switch (w[0])
            {
                case "function": foreach (string f in w.Skip(1)) { functions.Add(f); plugins.ForEach(p => p.AddFunction(f)); } return;
                case "pick": plugins.ForEach(p => p.Answer(w.Length > 1 ? w.Skip(1).ToList() : null, null)); return;
                case "saveto": plugins.ForEach(p => p.Answer(null, w.Length > 1 ? w[1] : null)); return;
                case "click": ById(w[1]).Act("Click", w[2]); return;
                case "rightclick": ById(w[1]).Act("RightClick", w[2]); return;
                case "key": ById(w[1]).Act("PressKey", w[2], w[3]); return;
                case "row": ById(w[1]).Act("ClickRow", w[2], int.Parse(w[3])); return;
                case "cell": ById(w[1]).Act("ClickCell", w[2], int.Parse(w[3]), int.Parse(w[4])); return;
                case "rightrow": ById(w[1]).Act("RightClickRow", w[2], int.Parse(w[3])); return;
                case "menu": ById(w[1]).Act("ClickMenuItem", w[2], string.Join(" ", w.Skip(3))); return;
                case "drop": ById(w[1]).Act("DropFiles", w[2], w.Skip(3).ToList()); return;
                case "resize": ById(w[1]).Act("Resize", double.Parse(w[2], CultureInfo.InvariantCulture), double.Parse(w[3], CultureInfo.InvariantCulture)); return;
                case "exit": ById(w[1]).Act("Exit"); return;
                case "wait": plugins[0].Wait(TimeSpan.FromSeconds(double.Parse(w[1], CultureInfo.InvariantCulture))); return;
            }
            Match set = Regex.Match(line, @"^(\w+)\.(\w+)\s*=\s*(.+)$");
            if (set.Success)
            {
                string target = set.Groups[1].Value;
                if (functions.Contains(set.Groups[3].Value)) Owner(target).AttachEvent(target, set.Groups[2].Value, set.Groups[3].Value);
                else Owner(target).SetProperty(target, set.Groups[2].Value, Value(set.Groups[3].Value));
                return;
            }
            Match listener = Regex.Match(line, @"^(\w+)\.(add|remove)EventListener\(\s*[""'](\w+)[""']\s*,\s*(\w+)\s*\)$");
            if (listener.Success)
            {
                Plugin owner = Owner(listener.Groups[1].Value);
                if (listener.Groups[2].Value == "add") owner.AttachEvent(listener.Groups[1].Value, listener.Groups[3].Value, listener.Groups[4].Value);
                else owner.DetachEvent(listener.Groups[1].Value, listener.Groups[3].Value, listener.Groups[4].Value);
                return;
            }
            Match call = Regex.Match(line, @"^(\w+)\.(\w+)\((.*)\)$");
            if (call.Success)
            {
                object[] args = Regex.Matches(call.Groups[3].Value, "\\{[^}]*\\}|\"[^\"]*\"|'[^']*'|[^,\\s][^,]*").Select(m => Value(m.Value.Trim())).ToArray();
                Console.WriteLine("=> " + Show(Owner(call.Groups[1].Value).Invoke(call.Groups[1].Value, call.Groups[2].Value, args)));
                return;
            }
            Match get = Regex.Match(line, @"^(\w+)\.(\w+)$");
            if (!get.Success) throw new FormatException("cannot read: " + line);
            Console.WriteLine("=> " + Show(Value(line)));
        }

        /// <summary>A literal ("text", 'text', number, true/false/null, {"name": literal, ...}) or another object's property.</summary>
        static object Value(string text)
        {
            if (text.StartsWith("{")) return JsonDocument.Parse(text).RootElement.EnumerateObject().ToDictionary(p => p.Name, p => Value(p.Value.GetRawText()));
            if (text.Length > 1 && (text[0] == '"' || text[0] == '\'')) return text.Substring(1, text.Length - 2);
            if (text == "true" || text == "false") return text == "true";
            if (text == "null") return null;
            double d;
            if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out d)) return d;
            Match get = Regex.Match(text, @"^(\w+)\.(\w+)$");
            if (!get.Success) throw new FormatException("not a value: " + text);
            return Owner(get.Groups[1].Value).GetProperty(get.Groups[1].Value, get.Groups[2].Value);
        }
    }
}
