/*
 * Tests drive the download manager plug-in and a monitor plug-in on the same Page, as a page
 * script and a user would. Rows are added with AddFile and checked with ClickCell after a save
 * path is given through Answer, and the monitor is linked by copying the manager's Properties into
 * it. After the ready event, the monitor's Transfer starts the run, and the tests then wait on
 * page calls, saved file sizes or server logs. Files come from the loopback Server stub or from
 * HalfServer, which stalls halfway through a body so that cancels, breaks and resumed ranges can
 * be timed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using TeldaLin.Host;
using TeldaLin.WebServer;
using Xunit;

namespace TeldaLin.Tests
{
    /// <summary>
    /// The download manager (mode=download: check boxes and a transfer button; mode=downloadonly: a
    /// button a row) with a basic monitor linked through its Properties, as a page and a user drive it.
    /// </summary>
    public class DownloadManagerTests
    {
        /// <summary>
        /// These are the page functions every test page is built with. Tests that use the simple
        /// monitor append JF_OnReadyTransferEvent_, which is the ready event they wait for.
        /// </summary>
        static readonly string[] Events = { "OnError", "OnTransferComplete", "OnStartTransferringItem", "OnEndTransferringItem", "OnTransferCancel", "OnClickTransferButton", "OnReadyTransfer", "OnCloseWindow" };

        static object Window(Plugin p)
        {
            object app = p.Get("System.Windows.Application", "Current");
            return app.GetType().GetProperty("RootVisual").GetValue(app);
        }

        /// <summary>
        /// Looks for a field of any visibility declared on the runtime type or on any base type,
        /// since GetField with DeclaredOnly sees only one level of the hierarchy. When no field
        /// matches, it falls back to a public property such as Text or Width; if that property is
        /// also missing, the result is a NullReferenceException.
        /// </summary>
        static object Member(object o, string name)
        {
            for (Type t = o.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (f != null) return f.GetValue(o);
            }
            return o.GetType().GetProperty(name).GetValue(o);
        }

        /// <summary>
        /// Returns the Text of a named control in the window, for example "2" in
        /// txtMultiStatusSelectedCount once two rows are checked.
        /// </summary>
        static string Text(object window, string name) { return (string)Member(Member(window, name), "Text"); }

        /// <summary>The text of a grid cell of the manager's row.</summary>
        static string Cell(object window, int row, int column)
        {
            // The grid is the inner grid member of the window's download data grid. The row's item
            // is taken from m_FileCollection by index, the column builds the cell content for that
            // item, and the content's Text is returned.
            object grid = Member(Member(window, "GARTEFENDownloadDataGrid"), "GartefenDataGrid");
            object col = ((IList)Member(grid, "Columns"))[column];
            object item = ((IEnumerable)Member(window, "m_FileCollection")).Cast<object>().ElementAt(row);
            return (string)Member(col.GetType().GetMethod("GetCellContent", new[] { typeof(object) }).Invoke(col, new[] { item }), "Text");
        }

        static string Folder()
        {
            // Each call makes a new folder under the temp path, named by a fresh GUID, so that
            // tests and runs never share saved files; nothing deletes it afterwards.
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "teldalin-tests", Guid.NewGuid().ToString("N"))).FullName;
        }

        [Fact]
        public void DownloadsTheCheckedFilesThroughTheLinkedMonitor()
        {
            string dir = Folder();
            // The files are copied into dir, which also serves as the server's files folder, so
            // FilesUrl + "a.bin" serves the copy.
            string a = Page.MakeFile("a.bin", 150000), b = Page.MakeFile("b.bin", 3000);
            File.Copy(a, Path.Combine(dir, "a.bin"));
            File.Copy(b, Path.Combine(dir, "b.bin"));
            using (Server server = Server.Start(Path.Combine(dir, "up"), dir))
            {
                var page = new Page(Events);
                Plugin dm = page.Start("dm-checked", "mode=download");
                Plugin mon = page.Start("mon-checked", "mode=basicmonitoronly");
                object w = Window(dm);
                // The page's cookies go with each request; a value may hold '='.
                Type pageHost = w.GetType().BaseType.Assembly.GetType("System.Windows.Browser.PageHost");
                pageHost.GetField("DocumentUri").SetValue(null, new Uri(server.BaseUrl));
                pageHost.GetField("Cookies").SetValue(null, "sid=YWJjZA==; lang=en");
                // The first row gets the display name first.bin. The second gets none, so its name
                // is taken from the URL as b.bin.
                dm.Invoke("DownloadManager", "AddFile", server.FilesUrl + "a.bin", 150000d, "first.bin");
                dm.Invoke("DownloadManager", "AddFile", server.FilesUrl + "b.bin", 3000d);
                dm.SetProperty("DownloadManager", "VisibleTransferButton", true);
                dm.SetProperty("DownloadManager", "EnableTransferButton", true);
                // Each save path is given with Answer just before the ClickCell on column 0 that
                // checks the row, in the same order as the rows.
                dm.Answer(null, Path.Combine(dir, "a.out"));
                dm.Act("ClickCell", "GartefenDataGrid", 0, 0);
                dm.Answer(null, Path.Combine(dir, "b.out"));
                dm.Act("ClickCell", "GartefenDataGrid", 1, 0);

                // In download mode, column 1 holds the name and column 2 the size with thousands
                // separators, so 150000 shows as 150,000.
                Assert.Equal(new[] { "first.bin", "150,000", "b.bin", "3,000" }, new[] { Cell(w, 0, 1), Cell(w, 0, 2), Cell(w, 1, 1), Cell(w, 1, 2) });
                // The status bar gives counts and sizes without separators: both rows are checked
                // and listed, and 150000 + 3000 = 153000.
                Assert.Equal(new[] { "2", "153000", "2", "153000" }, new[] { "txtMultiStatusSelectedCount", "txtMultiStatusSelectedSize", "txtMultiStatusTotalCount", "txtMultiStatusTotalSize" }.Select(n => Text(w, n)));

                // The transfer button raises OnClickTransferButton to the page exactly once; here
                // the run itself is started later, by the monitor's Transfer after linking.
                dm.Act("Click", "btnMultiDownload");
                Assert.Single(page.CallsTo("OnClickTransferButton"));
                mon.SetProperty("DownloadMonitor", "Properties", dm.GetProperty("DownloadManager", "Properties"));
                // Transfer is called only after OnReadyTransfer has arrived, that is, once the
                // link is in place.
                page.WaitFor(() => page.CallsTo("OnReadyTransfer").Count == 1);
                mon.Invoke("DownloadMonitor", "Transfer");
                page.WaitFor(() => page.CallsTo("OnTransferComplete").Count == 1);
                // The monitor's list follows the manager's progress packets to the end of each file.
                var listed = ((IEnumerable)Member(Window(mon), "_collection")).Cast<object>();
                page.WaitFor(() => listed.Select(i => (double)Member(i, "TransferedSize")).SequenceEqual(new[] { 150000d, 3000d }));

                Assert.Equal(File.ReadAllBytes(a), File.ReadAllBytes(Path.Combine(dir, "a.out")));
                Assert.Equal(File.ReadAllBytes(b), File.ReadAllBytes(Path.Combine(dir, "b.out")));
                // The start and end events number the items from 1, and the numbers arrive as
                // long.
                Assert.Equal(new object[] { 1L, 2L }, page.CallsTo("OnStartTransferringItem").Select(c => c[0]));
                Assert.Equal(new object[] { 1L, 2L }, page.CallsTo("OnEndTransferringItem").Select(c => c[0]));
                Assert.DoesNotContain(page.Calls, c => c.Plugin == "dm-checked" && c.Name == "OnError");
                // Every request the server logged must be a 206 with the exact cookie string and
                // Range bytes=0-. The stub answers bytes=0- with the whole file as a single range,
                // from 0 to length - 1.
                Assert.All(server.Log, l => Assert.Contains("-> 206 cookie=[sid=YWJjZA==; lang=en] range=[bytes=0-]", l));
            }
        }

        /// <summary>
        /// With no name given, AddFile takes the name query parameter when there is one (x.zip) and
        /// otherwise the last path segment (y.bin).
        /// </summary>
        [Theory]
        [InlineData("http://h/get.do?id=3&name=x.zip", "x.zip")]
        [InlineData("http://h/dir/y.bin", "y.bin")]
        public void AddFileWithoutANameTakesItFromTheAddress(string url, string name)
        {
            var page = new Page(Events);
            Plugin dm = page.Start("dm-name-" + name, "mode=downloadonly");
            object w = Window(dm);
            dm.Invoke("DownloadManager", "AddFile", url, 1048576d);

            // In downloadonly mode the name is in column 0 and the size in column 1. The single
            // status shows the count 1 and the size 1048576 without separators.
            Assert.Equal(new[] { name, "1,048,576" }, new[] { Cell(w, 0, 0), Cell(w, 0, 1) });
            Assert.Equal(new[] { "1", "1048576" }, new[] { Text(w, "txtSingleStatusFileCount"), Text(w, "txtSingleStatusTotalSize") });
        }

        [Fact]
        public void ShownTheListFillsThePluginLessItsBorderAndStatusBar()
        {
            object w = Window(new Page(Events).Start("dm-layout", "mode=download"));
            object center = Member(w, "CenterPanel");
            // These are fixed sizes of the shown window; the grid panel is 22 shorter than the
            // center panel, 392 - 370.
            Assert.Equal(new object[] { 592d, 392d, 370d }, new[] { Member(center, "Width"), Member(center, "Height"), Member(Member(w, "DataGridPanel"), "Height") });
        }

        [Fact]
        public void MenuCancelUnchecksTheRowAndCancelAllLeavesNothingToTransfer()
        {
            string dir = Folder();
            var page = new Page(Events);
            Plugin dm = page.Start("dm-menu", "mode=download");
            Plugin mon = page.Start("mon-menu", "mode=basicmonitoronly");
            object w = Window(dm);
            dm.Invoke("DownloadManager", "AddFile", "http://127.0.0.1:9/0", 10d, "f0");
            dm.Invoke("DownloadManager", "AddFile", "http://127.0.0.1:9/1", 11d, "f1");
            // Both rows are checked, each with its own save path, which brings the selected count
            // to 2.
            foreach (int i in new[] { 0, 1 })
            {
                dm.Answer(null, Path.Combine(dir, i + ".out"));
                dm.Act("ClickCell", "GartefenDataGrid", i, 0);
            }
            Assert.Equal("2", Text(w, "txtMultiStatusSelectedCount"));
            // The right click picks row 1 for the context menu, so Cancel unchecks f1 (size 11)
            // and leaves f0 checked: count 1, size 10.
            dm.Act("RightClickRow", "GartefenDataGrid", 1);
            dm.Act("ClickMenuItem", "GartefenDataGrid", "Cancel");
            Assert.Equal(new[] { "1", "10" }, new[] { Text(w, "txtMultiStatusSelectedCount"), Text(w, "txtMultiStatusSelectedSize") });
            // Cancel All unchecks the remaining row, so the selected count drops to 0.
            dm.Act("ClickMenuItem", "GartefenDataGrid", "Cancel All");
            Assert.Equal("0", Text(w, "txtMultiStatusSelectedCount"));

            mon.SetProperty("DownloadMonitor", "Properties", dm.GetProperty("DownloadManager", "Properties"));
            page.WaitFor(() => page.CallsTo("OnReadyTransfer").Count == 1);
            mon.Invoke("DownloadMonitor", "Transfer");
            // A transfer with no checked row ends in an OnError from the manager, whose first
            // argument is the code 20000000 as a string.
            page.WaitFor(() => page.Calls.Any(c => c.Plugin == "dm-menu" && c.Name == "OnError"));
            Assert.Equal("20000000", page.Calls.Single(c => c.Plugin == "dm-menu" && c.Name == "OnError").Args[0]);
        }

        [Fact]
        public void ARetryAfterTheNoFileErrorDownloadsTheCheckedFile()
        {
            string dir = Folder();
            string a = Page.MakeFile("a.bin", 4000);
            File.Copy(a, Path.Combine(dir, "a.bin"));
            using (Server server = Server.Start(Path.Combine(dir, "up"), dir))
            {
                // The simple monitor, whose Transfer is not held back after a finish.
                var page = new Page(Events.Append("JF_OnReadyTransferEvent_").ToArray());
                Plugin dm = page.Start("dm-retry", "mode=download");
                Plugin mon = page.Start("mon-retry", "mode=simplemonitoronly");
                dm.Invoke("DownloadManager", "AddFile", server.FilesUrl + "a.bin", 4000d);
                mon.SetProperty("DownloadMonitor", "Properties", dm.GetProperty("DownloadManager", "Properties"));
                // With the simple monitor, this page waits for JF_OnReadyTransferEvent_ rather
                // than OnReadyTransfer.
                page.WaitFor(() => page.CallsTo("JF_OnReadyTransferEvent_").Count == 1);
                // This first Transfer runs before any row is checked, so the manager reports an
                // error. The row checked afterwards is transferred by a second call over the same
                // link, without linking again.
                mon.Invoke("DownloadMonitor", "Transfer");
                page.WaitFor(() => page.Calls.Any(c => c.Plugin == "dm-retry" && c.Name == "OnError"));

                dm.Answer(null, Path.Combine(dir, "a.out"));
                dm.Act("ClickCell", "GartefenDataGrid", 0, 0);
                mon.Invoke("DownloadMonitor", "Transfer");
                page.WaitFor(() => page.Calls.Any(c => c.Plugin == "dm-retry" && c.Name == "OnTransferComplete"));
                Assert.Equal(File.ReadAllBytes(a), File.ReadAllBytes(Path.Combine(dir, "a.out")));
            }
        }

        /// <summary>
        /// A request that gets no response (nobody listens at the address) is reported as a server error,
        /// and the run is over: the next transfer tries again.
        /// </summary>
        [Fact]
        public void ARefusedRequestIsReportedAndTheNextTransferTriesAgain()
        {
            var page = new Page(Events.Append("JF_OnReadyTransferEvent_").ToArray());
            Plugin dm = page.Start("dm-refused", "mode=download");
            Plugin mon = page.Start("mon-refused", "mode=simplemonitoronly");
            dm.Invoke("DownloadManager", "AddFile", "http://127.0.0.1:9/a.bin", 4000d);
            dm.Answer(null, Path.Combine(Folder(), "a.out"));
            dm.Act("ClickCell", "GartefenDataGrid", 0, 0);
            mon.SetProperty("DownloadMonitor", "Properties", dm.GetProperty("DownloadManager", "Properties"));
            page.WaitFor(() => page.CallsTo("JF_OnReadyTransferEvent_").Count == 1);
            // Two runs in a row: each Transfer must add exactly one OnError, so the count goes to
            // 1 and then 2. The second error shows that the first failed run did not block the
            // next one.
            foreach (int run in new[] { 1, 2 })
            {
                mon.Invoke("DownloadMonitor", "Transfer");
                page.WaitFor(() => page.CallsTo("OnError").Count == run);
            }
            // Both errors carry the same code, 50000200.
            Assert.All(page.CallsTo("OnError"), c => Assert.Equal("50000200", c[0]));
        }

        /// <summary>A file whose connection breaks off halfway fails its run; the next run downloads the other checked file.</summary>
        [Fact]
        public void AfterAFileBreaksOffTheNextTransferDownloadsTheOthers()
        {
            string dir = Folder(), saved = Path.Combine(dir, "c.out");
            byte[] data = File.ReadAllBytes(Page.MakeFile("c.bin", 200000));
            File.Copy(Page.MakeFile("b.bin", 3000), Path.Combine(dir, "b.bin"));
            // HalfServer with Drop set aborts the c.bin connection after half its bytes, once Go
            // is set; b.bin comes from the ordinary server.
            using (var half = new HalfServer(data) { Drop = true })
            using (Server server = Server.Start(Path.Combine(dir, "up"), dir))
            {
                var page = new Page(Events.Append("JF_OnReadyTransferEvent_").ToArray());
                Plugin dm = page.Start("dm-broken", "mode=download");
                Plugin mon = page.Start("mon-broken", "mode=simplemonitoronly");
                dm.Invoke("DownloadManager", "AddFile", half.Url, (double)data.Length, "c.bin");
                dm.Invoke("DownloadManager", "AddFile", server.FilesUrl + "b.bin", 3000d);
                dm.Answer(null, saved);
                dm.Act("ClickCell", "GartefenDataGrid", 0, 0);
                dm.Answer(null, Path.Combine(dir, "b.out"));
                dm.Act("ClickCell", "GartefenDataGrid", 1, 0);
                mon.SetProperty("DownloadMonitor", "Properties", dm.GetProperty("DownloadManager", "Properties"));
                page.WaitFor(() => page.CallsTo("JF_OnReadyTransferEvent_").Count == 1);

                mon.Invoke("DownloadMonitor", "Transfer");
                // The run is known to be inside c.bin once 100000 of its 200000 bytes are saved,
                // and only then is the break released with Go.
                page.WaitFor(() => new FileInfo(saved).Length == data.Length / 2);
                half.Go.Set();
                page.WaitFor(() => page.CallsTo("OnError").Count == 1);
                // After the failed run, the second Transfer must complete, with b.out at its full
                // 3000 bytes; OnTransferComplete stays at a count of 1, so the first run never
                // completed.
                mon.Invoke("DownloadMonitor", "Transfer");
                page.WaitFor(() => page.CallsTo("OnTransferComplete").Count == 1);
                Assert.Equal(3000, new FileInfo(Path.Combine(dir, "b.out")).Length);
            }
        }

        [Fact]
        public void AfterItsMonitorExitsTheManagerTakesARunFromANewOne()
        {
            string dir = Folder();
            File.Copy(Page.MakeFile("a.bin", 4000), Path.Combine(dir, "a.bin"));
            using (Server server = Server.Start(Path.Combine(dir, "up"), dir))
            {
                var page = new Page(Events);
                Plugin dm = page.Start("dm-exit", "mode=download");
                dm.Invoke("DownloadManager", "AddFile", server.FilesUrl + "a.bin", 4000d);
                dm.Answer(null, Path.Combine(dir, "a.out"));
                dm.Act("ClickCell", "GartefenDataGrid", 0, 0);
                Plugin first = page.Start("mon-first", "mode=basicmonitoronly");
                first.SetProperty("DownloadMonitor", "Properties", dm.GetProperty("DownloadManager", "Properties"));
                page.WaitFor(() => page.CallsTo("OnReadyTransfer").Count == 1);
                // The first monitor leaves after the ready event without ever transferring.
                first.Act("Exit");

                // The manager's next poll finds nobody listening; a new monitor takes the receivers' names.
                dm.Wait(TimeSpan.FromSeconds(1));
                // The second monitor is linked with the same Properties and raises a second
                // OnReadyTransfer. Its Transfer must finish the file with no OnError anywhere on
                // the page.
                Plugin second = page.Start("mon-second", "mode=basicmonitoronly");
                second.SetProperty("DownloadMonitor", "Properties", dm.GetProperty("DownloadManager", "Properties"));
                page.WaitFor(() => page.CallsTo("OnReadyTransfer").Count == 2);
                second.Invoke("DownloadMonitor", "Transfer");
                page.WaitFor(() => page.Calls.Any(c => c.Plugin == "dm-exit" && c.Name == "OnTransferComplete"));
                Assert.Equal(4000, new FileInfo(Path.Combine(dir, "a.out")).Length);
                Assert.DoesNotContain(page.Calls, c => c.Name == "OnError");
            }
        }

        /// <summary>
        /// A file cancelled halfway keeps what it has; the next transfer asks for the rest with Range and
        /// appends it. The page's functions carry the EventPostfixName.
        /// </summary>
        [Fact]
        public void ACancelledFileResumesWhereItStopped()
        {
            string dir = Folder(), saved = Path.Combine(dir, "c.out");
            byte[] data = File.ReadAllBytes(Page.MakeFile("c.bin", 200000));
            using (var server = new HalfServer(data))
            {
                // Each event name gets Dl inserted after On (OnError becomes OnDlError), and the
                // plain names stay as well. The manager's events are checked with the postfix,
                // while OnReadyTransfer is waited for without it.
                var page = new Page(Events.Select(e => e.Replace("On", "OnDl")).Concat(Events).ToArray());
                Plugin dm = page.Start("dm-resume", "mode=downloadonly");
                Plugin mon = page.Start("mon-resume", "mode=basicmonitoronly");
                dm.SetProperty("DownloadManager", "EventPostfixName", "Dl");
                dm.SetProperty("DownloadManager", "VisibleTransferButton", true);
                dm.Invoke("DownloadManager", "AddFile", server.Url, (double)data.Length, "c.bin");
                dm.Answer(null, saved);
                // In downloadonly mode, column 2 is the row's button, and clicking it raises
                // OnDlClickTransferButton.
                dm.Act("ClickCell", "GartefenDataGrid", 0, 2);
                Assert.Single(page.CallsTo("OnDlClickTransferButton"));
                mon.SetProperty("DownloadMonitor", "Properties", dm.GetProperty("DownloadManager", "Properties"));
                page.WaitFor(() => page.CallsTo("OnReadyTransfer").Count == 1);

                mon.Invoke("DownloadMonitor", "Transfer");
                // HalfServer holds the first response after 100000 bytes, so Cancel arrives while
                // the file is half saved.
                page.WaitFor(() => new FileInfo(saved).Length == data.Length / 2);
                mon.Invoke("DownloadMonitor", "Cancel");
                // Go is released only after Cancel, so the server then tries to send the rest; the
                // saved file must still hold exactly 100000 bytes afterwards.
                server.Go.Set();
                page.WaitFor(() => page.CallsTo("OnDlTransferCancel").Count == 1);
                Assert.Equal(data.Length / 2, new FileInfo(saved).Length);

                // The second run asks for bytes=100000-, starting from the saved length, and
                // appends the rest to reach all 200000 bytes. Exactly two requests are made, the
                // first one from 0.
                mon.Invoke("DownloadMonitor", "Transfer");
                page.WaitFor(() => page.CallsTo("OnDlTransferComplete").Count == 1);
                Assert.Equal(data, File.ReadAllBytes(saved));
                Assert.Equal(new[] { "bytes=0-", "bytes=100000-" }, server.Ranges);
                Assert.Empty(page.CallsTo("OnDlError"));
            }
        }

        /// <summary>Serves one file with Range; a request from its start stops halfway until Go is set (then breaks off, with Drop).</summary>
        sealed class HalfServer : IDisposable
        {
            readonly HttpListener listener = new HttpListener();
            /// <summary>
            /// Once set, Go stays set, so any later request that reaches the wait continues at
            /// once.
            /// </summary>
            public readonly ManualResetEventSlim Go = new ManualResetEventSlim();
            /// <summary>
            /// Holds each request's Range header in arrival order. It is locked because the
            /// listener task adds to it while the test reads it.
            /// </summary>
            public readonly List<string> Ranges = new List<string>();
            public readonly string Url;
            /// <summary>
            /// When true, a request from 0 is aborted after its first half instead of being
            /// finished.
            /// </summary>
            public bool Drop;

            public HalfServer(byte[] data)
            {
                // A free port is found by binding a TcpListener to port 0, reading the port it
                // got, and releasing it for HttpListener. The URL's path is c.bin, and the prefix
                // is the same URL without it, ending in a slash.
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/c.bin";
                probe.Stop();
                listener.Prefixes.Add(Url.Replace("c.bin", ""));
                listener.Start();
                Task.Run(() =>
                {
                    while (true)
                    {
                        HttpListenerContext c;
                        try { c = listener.GetContext(); } catch (Exception) { return; }
                        string range = c.Request.Headers["Range"];
                        lock (Ranges) Ranges.Add(range);
                        // Every request must carry a Range of the form bytes=N-: Substring(6)
                        // drops "bytes=" and TrimEnd removes the dash, so bytes=100000- gives
                        // 100000.
                        int from = int.Parse(range.Substring(6).TrimEnd('-'));
                        c.Response.StatusCode = 206;
                        // The response announces every byte from N to the end, even when it is cut
                        // off later.
                        c.Response.ContentLength64 = data.Length - from;
                        try
                        {
                            // A request from 0 sends up to data.Length / 2 (100000 of 200000) and
                            // then waits. Any other start sends nothing before the wait, since
                            // half equals from, and then sends the remainder.
                            int half = from == 0 ? data.Length / 2 : from;
                            c.Response.OutputStream.Write(data, from, half - from);
                            c.Response.OutputStream.Flush();
                            // Waits at most 20 seconds for Go, so a test that never sets it still
                            // gets its response in the end.
                            Go.Wait(TimeSpan.FromSeconds(20));
                            // Abort drops the connection short of the announced length; with
                            // continue, the loop then goes on to the next request.
                            if (Drop) { c.Response.Abort(); continue; }
                            c.Response.OutputStream.Write(data, half, data.Length - half);
                            c.Response.Close();
                        }
                        catch (Exception) { }
                    }
                });
            }

            /// <summary>
            /// Closing the listener makes GetContext throw, which ends the serving task.
            /// </summary>
            public void Dispose() { listener.Close(); }
        }
    }
}
