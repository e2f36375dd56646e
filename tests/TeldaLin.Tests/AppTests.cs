/*
 * Tests start the plug-in through the Page host with different init parameters and then reach into
 * the running application by reflection, since Get hands back its objects only as object. They
 * check four things: the mode parameter picks the root window and the name registered for the
 * page's script; Exit empties the download manager's list; an exception in work queued on the
 * dispatcher reaches the page's OnError; and SetLocaleConfiguration switches the UI culture and
 * replaces the locale configuration object.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Threading;
using TeldaLin.Host;
using Xunit;

namespace TeldaLin.Tests
{
    /// <summary>The plug-in as the page starts it: App picks the window, the page reaches it, exit and errors.</summary>
    public class AppTests
    {
        /// <summary>
        /// Reads the plug-in's Application.Current and then its RootVisual property by reflection;
        /// the theory compares the type name of the window this returns.
        /// </summary>
        static object RootVisual(Plugin plugin)
        {
            object app = plugin.Get("System.Windows.Application", "Current");
            return app.GetType().GetProperty("RootVisual").GetValue(app);
        }

        /// <summary>
        /// Init parameters are comma-separated pairs. A missing or unknown mode falls back to the
        /// upload manager, as the first three rows show. The basic, simple and bar modes register
        /// their window as UploadMonitor, while the same window types under the monitoronly modes
        /// register it as DownloadMonitor.
        /// </summary>
        [Theory]
        [InlineData("mode=manager,sessionkey=k", "GARTEFENUploadManagerWindow", "UploadManager")]
        [InlineData("sessionkey=k", "GARTEFENUploadManagerWindow", "UploadManager")]
        [InlineData("mode=unknown", "GARTEFENUploadManagerWindow", "UploadManager")]
        [InlineData("mode=download", "GARTEFENDownloadManagerWindow", "DownloadManager")]
        [InlineData("mode=downloadonly", "GARTEFENDownloadManagerWindow", "DownloadManager")]
        [InlineData("mode=basic", "GARTEFENBasicMointorWindow", "UploadMonitor")]
        [InlineData("mode=simple", "GARTEFENSimpleMonitorWindow", "UploadMonitor")]
        [InlineData("mode=bar", "GARTEFENBarMonitorWindow", "UploadMonitor")]
        [InlineData("mode=basicmonitoronly", "GARTEFENBasicMointorWindow", "DownloadMonitor")]
        [InlineData("mode=simplemonitoronly", "GARTEFENSimpleMonitorWindow", "DownloadMonitor")]
        [InlineData("mode=barmonitoronly", "GARTEFENBarMonitorWindow", "DownloadMonitor")]
        public void EachModeShowsItsWindowAndRegistersItForThePage(string initParams, string window, string scriptName)
        {
            var page = new Page("OnError");
            Plugin plugin = page.Start("p", initParams);

            Assert.Equal(window, RootVisual(plugin).GetType().Name);
            Assert.True(plugin.Registered(scriptName));
            // Starting in any of these modes makes no call to the page's functions at all, OnError
            // included.
            Assert.Empty(page.Calls);
        }

        [Fact]
        public void ExitClosesTheDownloadManagersList()
        {
            var page = new Page();
            Plugin plugin = page.Start("dl", "mode=download");
            plugin.Invoke("DownloadManager", "AddFile", "http://127.0.0.1/a.txt", 10d, "a.txt");
            plugin.Invoke("DownloadManager", "AddFile", "http://127.0.0.1/b.txt", 20d, "b.txt");
            // Each AddFile takes a URL, a size as a double and a display name, so the list holds
            // the 2 entries that Exit must bring down to 0.
            Assert.Equal(2, plugin.GetProperty("DownloadFileList", "Count"));

            plugin.Act("Exit");

            Assert.Equal(0, plugin.GetProperty("DownloadFileList", "Count"));
        }

        [Fact]
        public void AnUnhandledErrorIsReportedThroughOnError()
        {
            var page = new Page("OnError");
            Plugin plugin = page.Start("dl", "mode=download");
            object deployment = plugin.Get("System.Windows.Deployment", "Current");
            object dispatcher = deployment.GetType().GetProperty("Dispatcher").GetValue(deployment);
            Action fault = () => throw new InvalidOperationException("broken handler");
            // BeginInvoke on the dispatcher only adds the action to the queue, so nothing throws
            // at this point. The exception appears only when the queue is run, which the test asks
            // for with Pump before it checks the page calls.
            dispatcher.GetType().GetMethod("BeginInvoke", new[] { typeof(Action) }).Invoke(dispatcher, new object[] { fault });
            plugin.Pump();

            // Exactly one OnError call is expected. Its first argument is the string
            // om_download_manager and its second is the exception's Message as it was thrown.
            object[] args = Assert.Single(page.CallsTo("OnError"));
            Assert.Equal("om_download_manager", args[0]);
            Assert.Equal("broken handler", args[1]);
        }

        [Fact]
        public void SetLocaleConfigurationChangesTheCultureAndRenewsTheResources()
        {
            // The test thread's cultures are saved here and restored in the finally block, because
            // SetLocaleConfiguration changes them and later tests on this thread would otherwise
            // run under ko-KR.
            CultureInfo culture = CultureInfo.CurrentCulture, uiCulture = CultureInfo.CurrentUICulture;
            try
            {
                var page = new Page();
                Plugin plugin = page.Start("up", "mode=manager,sessionkey=k");
                object app = plugin.Get("System.Windows.Application", "Current");
                object resources = app.GetType().GetProperty("Resources").GetValue(app);
                // The resource dictionary is read through its object-keyed indexer, the Item
                // property, under the key LocaleResources. Taking the reference before the call
                // lets NotSame prove that a new configuration object was set in its place.
                object holder = resources.GetType().GetProperty("Item", new[] { typeof(object) }).GetValue(resources, new object[] { "LocaleResources" });
                PropertyInfo config = holder.GetType().GetProperty("LocaleResourceConfig");
                object before = config.GetValue(holder);

                app.GetType().GetMethod("SetLocaleConfiguration").Invoke(app, new object[] { "ko-KR" });

                // Reading CurrentUICulture on the test thread shows the change, because the method
                // was invoked directly here and not through the dispatcher queue.
                Assert.Equal("ko-KR", CultureInfo.CurrentUICulture.Name);
                Assert.NotSame(before, config.GetValue(holder));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
                Thread.CurrentThread.CurrentUICulture = uiCulture;
            }
        }
    }
}
