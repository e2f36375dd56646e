using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TeldaLin.Host;
using Xunit;

// The plug-ins share one UI queue, as in a browser: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TeldaLin.Tests
{
    /// <summary>
    /// The page around the plug-ins under test, as examples/Host plays it: starts each plug-in in its
    /// own load context and keeps every call a plug-in makes to a page function.
    /// </summary>
    public class Page
    {
        public readonly List<string> Functions = new List<string>();
        public readonly List<(string Plugin, string Name, object[] Args)> Calls = new List<(string, string, object[])>();
        readonly List<Plugin> plugins = new List<Plugin>();

        public Page(params string[] functions)
        {
            Functions.AddRange(functions);
            // A new page: the plug-ins of earlier pages are gone, and so are their message receivers.
            AppDomain.CurrentDomain.SetData("Silverlight.LocalMessageReceivers", null);
        }

        public Plugin Start(string id, string initParams)
        {
            var plugin = new Plugin(id, initParams, Functions, (pid, name, args) => { Calls.Add((pid, name, args)); return null; });
            plugins.Add(plugin);
            return plugin;
        }

        /// <summary>The calls made to page functions of this name.</summary>
        public List<object[]> CallsTo(string name)
        {
            return Calls.Where(c => c.Name == name).Select(c => c.Args).ToList();
        }

        /// <summary>Runs UI work (and waits for work from other threads) until the condition holds.</summary>
        public void WaitFor(Func<bool> condition, int seconds = 20)
        {
            DateTime end = DateTime.UtcNow.AddSeconds(seconds);
            while (!condition() && DateTime.UtcNow < end)
                plugins[0].Wait(TimeSpan.FromMilliseconds(100));
            Assert.True(condition(), "timed out waiting");
        }

        /// <summary>A file of the given size in a fresh folder.</summary>
        public static string MakeFile(string name, int size)
        {
            string dir = Path.Combine(Path.GetTempPath(), "teldalin-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string path = Path.Combine(dir, name);
            var bytes = new byte[size];
            new Random(size).NextBytes(bytes);
            File.WriteAllBytes(path, bytes);
            return path;
        }
    }
}
