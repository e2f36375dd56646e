/*
 * Tests that each monitor mode (basic, simple, bar), started as a plug-in on a Page, picks up an
 * upload or download manager once the manager's Properties value is copied into it. Once linked,
 * it shows that manager's list and progress and passes Transfer, Cancel and Close back to it. Link
 * does the linking and waits for the monitor's ready-transfer page call, and WaitForFinish picks
 * the end signal for each mode. F, P, Root and Text read the plug-ins' windows by reflection. Each
 * test instance points TELDALIN_ISOSTORE at a store under its own temp folder and puts the earlier
 * value back in Dispose, so pages started within one test share stored settings.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using TeldaLin.Host;
using TeldaLin.WebServer;
using Xunit;

namespace TeldaLin.Tests
{
    /// <summary>The monitors (basic, simple, bar) linked to a manager through Properties, as a page links them.</summary>
    public class MonitorTests : IDisposable
    {
        // The page functions for the postfix "M" in each monitor's convention (basic OnReadyTransferM,
        // simple JF_OnReadyTransferEvent_M, bar M_OnReadyTransfer): a wrong name finds no function.
        static readonly string[] Functions = { "OnReadyTransferM", "OnCloseWindowM", "OnErrorM", "JF_OnReadyTransferEvent_M",
            "JF_OnCloseWindowEvent_M", "JF_OnErrorEvent_M", "M_OnReadyTransfer", "M_OnCloseWindow", "M_OnError" };

        /// <summary>
        /// xUnit makes a new instance for each test case, so every case gets its own folder. It
        /// holds the served download files, the saved copies, the "up" upload target and the "iso"
        /// store.
        /// </summary>
        readonly string folder = Path.Combine(Path.GetTempPath(), "teldalin-tests", Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Kept so Dispose can restore it; if the variable was unset this is null, and setting null
        /// removes the variable again.
        /// </summary>
        readonly string oldStore = Environment.GetEnvironmentVariable("TELDALIN_ISOSTORE");

        public MonitorTests() { Environment.SetEnvironmentVariable("TELDALIN_ISOSTORE", Path.Combine(folder, "iso")); }
        public void Dispose() { Environment.SetEnvironmentVariable("TELDALIN_ISOSTORE", oldStore); }

        /// <summary>
        /// Each plug-in runs in its own load context, so its Application type is reached through
        /// Plugin.Get and its root window is read by reflection rather than by a compile-time type.
        /// </summary>
        static object Root(Plugin plugin)
        {
            object app = plugin.Get("System.Windows.Application", "Current");
            return app.GetType().GetProperty("RootVisual").GetValue(app);
        }

        /// <summary>
        /// Finds public or private instance fields on the runtime type; private fields declared
        /// only on a base class are not found. A missing field ends in a NullReferenceException.
        /// </summary>
        static object F(object o, string name) { return o.GetType().GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o); }
        static object P(object o, string name) { return o.GetType().GetProperty(name).GetValue(o); }
        static string Text(object window, string name) { return (string)P(F(window, name), "Text"); }
        /// <summary>
        /// Counts only calls from the plug-in with id "mon", matched by substring. "Error"
        /// therefore matches OnErrorM, JF_OnErrorEvent_M and M_OnError alike, one name per monitor
        /// convention.
        /// </summary>
        static int Calls(Page page, string evt) { return page.Calls.Count(c => c.Plugin == "mon" && c.Name.Contains(evt)); }

        /// <summary>
        /// Monitor modes ending in "monitoronly" are scripted through DownloadMonitor, the others
        /// through UploadMonitor. The postfix is set before Properties: the test then waits for the
        /// ready-transfer call, and only a postfixed name matches a page function.
        /// </summary>
        static Plugin Link(Page page, string mode, Plugin manager, string managerName)
        {
            string name = mode.EndsWith("monitoronly") ? "DownloadMonitor" : "UploadMonitor";
            Plugin mon = page.Start("mon", "mode=" + mode);
            mon.SetProperty(name, "EventPostfixName", "M");
            mon.SetProperty(name, "Properties", manager.GetProperty(managerName, "Properties"));
            // Waits for exactly one ready call; a second one would keep the count from ever
            // equalling 1, and the wait would time out.
            page.WaitFor(() => Calls(page, "ReadyTransfer") == 1);
            return mon;
        }

        /// <summary>Waits until the monitor has taken the end of the whole transfer.</summary>
        static void WaitForFinish(Page page, Plugin mon, string mode)
        {
            // The basic monitor makes no close-window call at the end while auto-close is off, so
            // its end shows as its cancel button turning into a Close button.
            if (mode.StartsWith("basic"))
                page.WaitFor(() => Equals(P(F(Root(mon), "btnCancelCloseMode"), "Content"), "Close"));
            else
                page.WaitFor(() => Calls(page, "CloseWindow") == 1);
        }

        /// <summary>A download manager with two files of the server that the user has checked.</summary>
        Plugin StartDownloadManager(Page page, Server server)
        {
            // The folder is also the server's file root, so these files are served under FilesUrl;
            // together they make 300000 + 5000 = 305000 bytes, the total the monitors must show.
            File.WriteAllBytes(Path.Combine(folder, "a.bin"), new byte[300000]);
            File.WriteAllBytes(Path.Combine(folder, "b.bin"), new byte[5000]);
            Plugin dl = page.Start("dl", "mode=download");
            dl.Invoke("DownloadManager", "AddFile", server.FilesUrl + "a.bin", 300000d, "a.bin");
            dl.Invoke("DownloadManager", "AddFile", server.FilesUrl + "b.bin", 5000d, "b.bin");
            // For row i, the save path saved{i} is queued with Answer before the click on that
            // row's first cell, which checks the file.
            for (int i = 0; i < 2; i++)
            {
                dl.Answer(null, Path.Combine(folder, "saved" + i));
                dl.Act("ClickCell", "GartefenDataGrid", i, 0);
            }
            return dl;
        }

        /// <summary>
        /// The second argument names the field that holds the file list in each monitor's window.
        /// </summary>
        [Theory]
        [InlineData("basic", "_collection")]
        [InlineData("simple", "fileList")]
        [InlineData("bar", "monitorListItems")]
        public void UploadMonitorShowsTheListAndSendsTransferCancelAndCloseToTheManager(string mode, string list)
        {
            var page = new Page(Functions);
            Plugin up = page.Start("up", "mode=manager,sessionkey=k");
            up.Answer(new[] { Page.MakeFile("a.txt", 3000), Page.MakeFile("b.txt", 5000) }, null);
            up.Act("Click", "btnRightFileAppend");
            Plugin mon = Link(page, mode, up, "UploadManager");
            // The monitor's list keeps the manager's order: a.txt, then b.txt.
            Assert.Equal(new[] { "a.txt", "b.txt" }, ((IEnumerable)F(Root(mon), list)).Cast<object>().Select(i => P(i, "FileName")));

            // The manager takes Transfer and stops at the licence check, which disables its upload button.
            object manager = Root(up);
            // Checked enabled first, so the later wait shows that the monitor's Transfer is what
            // disabled it.
            Assert.True((bool)P(F(manager, "btnRightFileUpload"), "IsEnabled"));
            mon.Invoke("UploadMonitor", "Transfer");
            page.WaitFor(() => !(bool)P(F(manager, "btnRightFileUpload"), "IsEnabled"));

            mon.Invoke("UploadMonitor", "Cancel");
            page.WaitFor(() => (bool)F(manager, "_isCanceled"));     // the manager's cancel flag
            Assert.Equal(0, Calls(page, "CloseWindow"));
            mon.Invoke("UploadMonitor", "Close");
            // Asserted without waiting, so the close-window call must reach the page before Invoke
            // returns.
            Assert.Equal(1, Calls(page, "CloseWindow"));
            Assert.Equal(0, Calls(page, "Error"));
        }

        [Theory]
        [InlineData("basicmonitoronly")]
        [InlineData("simplemonitoronly")]
        [InlineData("barmonitoronly")]
        public void DownloadMonitorShowsTheManagersTransferToTheEnd(string mode)
        {
            using (Server server = Server.Start(Path.Combine(folder, "up"), folder))
            {
                var page = new Page(Functions);
                Plugin mon = Link(page, mode, StartDownloadManager(page, server), "DownloadManager");
                mon.Invoke("DownloadMonitor", "Transfer");
                WaitForFinish(page, mon, mode);

                // saved1 is the second checked file; its full 5000 bytes show the transfer ran to
                // its last file.
                Assert.Equal(5000, new FileInfo(Path.Combine(folder, "saved1")).Length);
                object w = Root(mon);
                Assert.Equal(100d, P(F(w, "prgProgressBar"), "Value"));
                // Accepts a text ending in 100 or 100%, alone or after a space, e.g. "100" or
                // "305000 KB / 305000 KB / 100%".
                Assert.Matches("(^| )100%?$", Text(w, "txtProgressBar"));
                if (mode.StartsWith("bar"))
                    return;
                Assert.Equal(new[] { "2", "2", "305000", "305000" }, new[] { Text(w, "txtCurrentFileIndex"), Text(w, "txtTotalFileCount"), Text(w, "txtTransferredFileSize"), Text(w, "txtTotalFileSize") });
                // Auto-close is off in this test's fresh store, so only the simple monitor calls
                // CloseWindow at the end.
                Assert.Equal(mode.StartsWith("basic") ? 0 : 1, Calls(page, "CloseWindow"));
                if (!mode.StartsWith("basic"))
                    return;
                // The basic monitor's grid: each row's name, its own progress and its state.
                IList columns = (IList)P(F(F(w, "GARTEFENDataGridPanel"), "GartefenDataGrid"), "Columns");
                foreach (object item in (IEnumerable)F(w, "_collection"))
                {
                    // Each column builds its cell for the item through GetCellContent(object),
                    // called by reflection: column 0 holds the name, column 1 a panel whose first
                    // child is the row's progress bar, column 2 the state text.
                    object[] cells = columns.Cast<object>().Select(c => c.GetType().GetMethod("GetCellContent", new[] { typeof(object) }).Invoke(c, new[] { item })).ToArray();
                    Assert.Equal(P(item, "FileName"), P(cells[0], "Text"));
                    Assert.Equal(100d, P(((IEnumerable)P(cells[1], "Children")).Cast<object>().First(), "Value"));
                    Assert.Equal("Completed", P(cells[2], "Text"));
                }
            }
        }

        [Theory]
        [InlineData("basic")]
        [InlineData("simple")]
        [InlineData("bar")]
        public void UploadMonitorShowsTheUploadThatRunsBehindTheLicenceCheck(string mode)
        {
            // Uploads land in folder/up, and that is where b.txt is looked for afterwards.
            using (Server server = Server.Start(Path.Combine(folder, "up"), folder))
            {
                var page = new Page(Functions);
                Plugin up = page.Start("up", "mode=manager,sessionkey=k");
                up.SetProperty("UploadManager", "UploadURL", server.UploadUrl);
                up.SetProperty("UploadManager", "EnablePutMode", true);
                up.Answer(new[] { Page.MakeFile("a.txt", 300000), Page.MakeFile("b.txt", 5000) }, null);
                up.Act("Click", "btnRightFileAppend");
                Plugin mon = Link(page, mode, up, "UploadManager");

                // What runs once the licence check has passed (it never does here).
                object manager = Root(up);
                // Passes true for put mode, matching the EnablePutMode set above.
                manager.GetType().GetMethod("RunUploadMethod", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(manager, new object[] { true });
                WaitForFinish(page, mon, mode);

                Assert.True(File.Exists(Path.Combine(folder, "up", "b.txt")));
                object w = Root(mon);
                Assert.Equal(100d, P(F(w, "prgProgressBar"), "Value"));
                if (mode == "bar")
                {
                    // The bar monitor shows everything in one text: transferred size, total size
                    // and percent.
                    Assert.Equal("305000 KB / 305000 KB / 100%", Text(w, "txtProgressBar"));
                    return;
                }
                // A remaining time of "0" and a positive speed show that the counters were fed
                // while the transfer ran.
                Assert.Equal(new[] { "2", "2", "305000", "305000", "0" }, new[] { Text(w, "txtCurrentFileIndex"), Text(w, "txtTotalFileCount"), Text(w, "txtTransferredFileSize"), Text(w, "txtTotalFileSize"), Text(w, "txtRemainingTimeValue") });
                Assert.True(double.Parse(Text(w, "txtTransferSpeedValue")) > 0);
            }
        }

        [Fact]
        public void AutoCloseIsKeptAcrossStartsAndClosesTheBasicMonitorWhenTheTransferEnds()
        {
            // This page has no page functions, and its calls are never checked; this monitor only
            // stores the auto-close choice.
            Plugin first = new Page().Start("first", "mode=basicmonitoronly");
            Assert.False((bool)first.GetProperty("DownloadMonitor", "CheckAutoCloseWindowButton"));
            first.Act("Click", "chkAutoCloseWindow");

            using (Server server = Server.Start(Path.Combine(folder, "up"), folder))
            {
                var page = new Page(Functions);
                Plugin mon = Link(page, "basicmonitoronly", StartDownloadManager(page, server), "DownloadManager");
                // The second monitor, on a new Page, reads the checked box from the store shared
                // through TELDALIN_ISOSTORE.
                Assert.True((bool)mon.GetProperty("DownloadMonitor", "CheckAutoCloseWindowButton"));
                mon.Invoke("DownloadMonitor", "Transfer");
                // With auto-close on, the basic monitor calls CloseWindow at the end, unlike the
                // zero calls asserted in the download test.
                page.WaitFor(() => Calls(page, "CloseWindow") == 1);
            }
        }

        [Theory]
        [InlineData("basic", "GARTEFENLocalMessenger")]
        [InlineData("simple", "30000100")]
        [InlineData("bar", "An error occurred while setting the monitor properties.")]
        public void ASecondMonitorOnTheSameManagerReportsOnError(string mode, string code)
        {
            var page = new Page(Functions);
            Plugin up = page.Start("up", "mode=manager,sessionkey=k");
            // The plug-in "other" links to the manager first, with no postfix; its own calls are
            // never counted.
            page.Start("other", "mode=" + mode).SetProperty("UploadMonitor", "Properties", up.GetProperty("UploadManager", "Properties"));
            Plugin mon = page.Start("mon", "mode=" + mode);
            mon.SetProperty("UploadMonitor", "EventPostfixName", "M");

            // No wait follows: the error call is already recorded by the time SetProperty returns.
            mon.SetProperty("UploadMonitor", "Properties", up.GetProperty("UploadManager", "Properties"));

            // Exactly one error call from "mon"; its first argument is the code, which differs by
            // mode.
            object[] args = Assert.Single(page.Calls.Where(c => c.Plugin == "mon" && c.Name.Contains("Error")).Select(c => c.Args));
            Assert.Equal(code, args[0]);
        }
    }
}
