/*
 * Tests the upload manager plug-in the way a page and a user drive it: Invoke and SetProperty for
 * its scripted members, and Act for clicks and drops. The window's state is read by reflection
 * through Member, Find and Names. Events binds a Recorder to any .NET event of the window to
 * collect each raise as strings. Uploads are started with RunUpload, which calls the method behind
 * the licence check directly. Linked sets up a manager with a basic monitor, and TakeRequest
 * serves one raw HTTP exchange on a TcpListener so tests can see the bytes sent or withhold an
 * answer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading.Tasks;
using TeldaLin.Host;
using TeldaLin.WebServer;
using Xunit;

namespace TeldaLin.Tests
{
    /// <summary>
    /// The upload manager (mode=manager) as a page and a user drive it. Its page callbacks take their
    /// names from hidden strings, so a page hears it through the functions it attaches to the window's
    /// events; most tests read them from the window's own .NET events.
    /// </summary>
    public class UploadManagerTests
    {
        const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

        static object Window(Plugin p)
        {
            object app = p.Get("System.Windows.Application", "Current");
            return app.GetType().GetProperty("RootVisual").GetValue(app);
        }

        /// <summary>
        /// Walks from the runtime type up through its base types, looking only at members declared
        /// at each level, so private members of base classes are found too. At each level a field
        /// wins over a property, and a member nearer the runtime type wins over one higher up. A
        /// name found nowhere throws MissingMemberException.
        /// </summary>
        static object Member(object o, string name)
        {
            for (Type t = o.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, Any | BindingFlags.DeclaredOnly);
                if (f != null) return f.GetValue(o);
                PropertyInfo p = t.GetProperty(name, Any | BindingFlags.DeclaredOnly);
                if (p != null) return p.GetValue(o);
            }
            throw new MissingMemberException(o.GetType().Name, name);
        }

        /// <summary>
        /// Calls the window's public FindName by reflection, looking an element up by its name.
        /// </summary>
        static object Find(object window, string name) { return window.GetType().GetMethod("FindName").Invoke(window, new object[] { name }); }

        /// <summary>Records the values of each event of this name the window raises (OnError: code, message, detail).</summary>
        static List<string[]> Events(object window, string name = "OnError")
        {
            var raised = new List<string[]>();
            EventInfo ev = window.GetType().GetEvent(name);
            // A generic handler type such as EventHandler<T> gives T; a plain handler type gets
            // EventArgs.
            Type args = ev.EventHandlerType.IsGenericType ? ev.EventHandlerType.GetGenericArguments()[0] : typeof(EventArgs);
            // Recorder.Add<T> is closed over the event's args type, so the delegate matches the
            // handler's (object, T) shape exactly.
            MethodInfo m = typeof(Recorder).GetMethod("Add").MakeGenericMethod(args);
            ev.AddEventHandler(window, Delegate.CreateDelegate(ev.EventHandlerType, new Recorder { List = raised }, m));
            return raised;
        }

        class Recorder
        {
            public List<string[]> List;
            public void Add<T>(object sender, T e)
            {
                // Properties ordered by metadata token follow their declaration order in the args
                // type, so index 0 is the first declared property, the code for OnError. A null
                // value becomes "" through Convert.ToString.
                List.Add(typeof(T).GetProperties().OrderBy(p => p.MetadataToken).Select(p => Convert.ToString(p.GetValue(e))).ToArray());
            }
        }

        static string[] Names(object window)
        {
            return ((IEnumerable)Member(window, "gartefenDataUploadItem")).Cast<object>().Select(i => (string)Member(i, "FileName")).ToArray();
        }

        static string Text(object window, string name) { return (string)Member(Find(window, name), "Text"); }

        static string Shown(object window, string name) { return Member(Find(window, name), "Visibility").ToString(); }

        /// <summary>
        /// The columns belong to the inner grid of the GARTEFENUploadDataGrid panel.
        /// </summary>
        static IList Columns(object window) { return (IList)Member(Member(Member(window, "GARTEFENUploadDataGrid"), "GartefenDataGrid"), "Columns"); }

        [Theory]
        [InlineData("btnRightFileAppend")]
        [InlineData("btnBottomFileAppend")]
        public void AddButtonListsThePickedFilesWithTheirTotals(string button)
        {
            var page = new Page("OnError");
            Plugin up = page.Start("up-add-" + button, "mode=manager,sessionkey=k");
            object w = Window(up);
            // A filter must end with '|': the separator AddFilter cuts is a hidden string (empty).
            up.Invoke("UploadManager", "AddFilter", "Text (*.txt)|*.txt|");
            up.Answer(new[] { Page.MakeFile("a.txt", 5), Page.MakeFile("b.txt", 1200) }, null);
            up.Act("Click", button);

            Assert.Equal(2, up.GetProperty("UploadFileList", "Count"));
            Assert.Equal(new[] { "a.txt", "b.txt" }, Names(w));
            Assert.Equal("2", Text(w, "txtStatusTotalNumber"));
            // 5 + 1200 = 1205 bytes in all.
            Assert.Equal("1205", Text(w, "txtStatusTotalBytes"));
            IList columns = Columns(w);
            object second = ((IEnumerable)Member(w, "gartefenDataUploadItem")).Cast<object>().Last();
            MethodInfo cell = columns[0].GetType().GetMethod("GetCellContent", new[] { typeof(object) });
            Assert.Equal("b.txt", Member(cell.Invoke(columns[0], new[] { second }), "Text"));
            // The size column groups digits: 1200 shows as "1,200", while 5 stays "5".
            Assert.Equal("1,200", Member(cell.Invoke(columns[1], new[] { second }), "Text"));
            object first = ((IEnumerable)Member(w, "gartefenDataUploadItem")).Cast<object>().First();
            Assert.Equal("5", Member(cell.Invoke(columns[1], new[] { first }), "Text"));
        }

        /// <summary>
        /// Each case drops a.txt (5 bytes) and a 7-byte second file. MaxTotalFileSize 11 refuses
        /// the second file, since 5 + 7 = 12 is over it, while 12 takes both and raises no error.
        /// AddRFilter "TXT" refuses both .txt files yet raises a single error.
        /// </summary>
        [Theory]
        [InlineData("AddFilter", "Text (*.txt)|*.txt|", 1, "File type not allowed")]
        [InlineData("AddRFilter", "TXT", 0, "Not allowed")]
        [InlineData("MaxFileCount", 1, 1, "Not allowed")]
        [InlineData("MaxFileSize", 6, 1, "Limit exceeded")]
        [InlineData("MaxTotalFileSize", 11, 1, "Limit exceeded")]
        [InlineData("MaxTotalFileSize", 12, 2, null)]
        public void DropChecksFiltersAndLimits(string member, object value, int listed, string errorCode)
        {
            var page = new Page("OnError");
            Plugin up = page.Start("up-drop-" + member + value, "mode=manager,sessionkey=k");
            object w = Window(up);
            List<string[]> errors = Events(w);
            // The Add... members are methods; the limits are properties.
            if (member.StartsWith("Add")) up.Invoke("UploadManager", member, value);
            else up.SetProperty("UploadManager", member, value);
            // With AddFilter the second file is .bin, so the filter decides; in the other cases
            // both are .txt, so only the limit decides.
            string other = member == "AddFilter" ? "b.bin" : "b.txt";
            up.Act("DropFiles", "UploadManagerRoot", new List<string> { Page.MakeFile("a.txt", 5), Page.MakeFile(other, 7) });

            Assert.Equal(listed, Names(w).Length);
            // SingleOrDefault throws on two errors, so every case allows at most one error event
            // per drop; no error gives null, matching the last case.
            Assert.Equal(errorCode, errors.Select(e => e[0]).SingleOrDefault());
        }

        [Fact]
        public void ClearFilterDropsTheEarlierFilters()
        {
            var page = new Page("OnError");
            Plugin up = page.Start("up-clearfilter", "mode=manager,sessionkey=k");
            object w = Window(up);
            up.Invoke("UploadManager", "AddFilter", "Data (*.bin)|*.bin|");
            // After ClearFilter only the .txt filter added next applies, so b.bin is refused.
            up.Invoke("UploadManager", "ClearFilter");
            up.Invoke("UploadManager", "AddFilter", "Text (*.txt)|*.txt|");
            up.Act("DropFiles", "UploadManagerRoot", new List<string> { Page.MakeFile("a.txt", 5), Page.MakeFile("b.bin", 7) });
            Assert.Equal(new[] { "a.txt" }, Names(w));
        }

        [Fact]
        public void EnableDragDropOffStopsDropsAndADropOnTheListReachesTheWindow()
        {
            var page = new Page("OnError");
            Plugin up = page.Start("up-dragdrop", "mode=manager,sessionkey=k");
            object w = Window(up);
            up.SetProperty("UploadManager", "EnableDragDrop", false);
            // The drop lands on the grid, not on the window root; the true case below shows such a
            // drop still reaches the window's list.
            up.Act("DropFiles", "GartefenDataGrid", new List<string> { Page.MakeFile("a.txt", 1) });
            Assert.Empty(Names(w));

            up.SetProperty("UploadManager", "EnableDragDrop", true);
            up.Act("DropFiles", "GartefenDataGrid", new List<string> { Page.MakeFile("b.txt", 1) });
            Assert.Equal(new[] { "b.txt" }, Names(w));
        }

        [Theory]
        [InlineData("MaxFileCount", 600, 512)]
        [InlineData("MaxFileSize", -1, 2145386496)]
        [InlineData("MaxTotalFileSize", 3e9, 2145386496)]
        public void LimitOutOfRangeIsReportedAndCapped(string member, double value, double cap)
        {
            var page = new Page("OnError");
            Plugin up = page.Start("up-cap-" + member, "mode=manager,sessionkey=k");
            List<string[]> errors = Events(Window(up));
            up.SetProperty("UploadManager", member, value);
            Assert.Equal(cap, Convert.ToDouble(up.GetProperty("UploadManager", member)));
            // The error code is a hidden string (empty); the message is the locale's.
            Assert.Equal(new[] { "" }, errors.Select(e => e[0]));
            // Each out-of-range value raises one error whose code is "" and whose message is not
            // empty.
            Assert.NotEmpty(errors[0][1]);
        }

        [Fact]
        public void RemoveTakesTheClickedRowAndRemoveAllTheRest()
        {
            var page = new Page("OnError");
            Plugin up = page.Start("up-remove", "mode=manager,sessionkey=k");
            object w = Window(up);
            up.Act("DropFiles", "UploadManagerRoot", new List<string> { Page.MakeFile("a.txt", 1), Page.MakeFile("b.txt", 2), Page.MakeFile("c.txt", 3) });
            // Row 1 is b.txt; deleting it leaves 1 + 3 = 4 bytes.
            up.Act("ClickRow", "GartefenDataGrid", 1);
            up.Act("Click", "btnRightFileDelete");
            Assert.Equal(new[] { "a.txt", "c.txt" }, Names(w));
            Assert.Equal("4", Text(w, "txtStatusTotalBytes"));

            up.Act("ClickRow", "GartefenDataGrid", 0);
            // Row 0 is now a.txt; RemoveSelectedFile removes the clicked row like the delete
            // button does.
            up.Invoke("UploadManager", "RemoveSelectedFile");
            Assert.Equal(new[] { "c.txt" }, Names(w));

            up.Act("DropFiles", "UploadManagerRoot", new List<string> { Page.MakeFile("d.txt", 4) });
            // RemoveAllFile clears c.txt and the newly dropped d.txt alike, and the count goes
            // back to "0".
            up.Invoke("UploadManager", "RemoveAllFile");
            Assert.Empty(Names(w));
            Assert.Equal("0", Text(w, "txtStatusTotalNumber"));
        }

        [Fact]
        public void ContextMenuAddsAndRemovesUnlessTheButtonsAreOff()
        {
            var page = new Page("OnError");
            Plugin up = page.Start("up-menu", "mode=manager,sessionkey=k");
            object w = Window(up);
            up.Answer(new[] { Page.MakeFile("a.txt", 1) }, null);
            // The menu item is found by its label exactly as written, with its leading underscore.
            up.Act("ClickMenuItem", "GartefenDataGrid", "_Add Files...");
            Assert.Equal(new[] { "a.txt" }, Names(w));
            // The dialog took the locale's filter, which allows every file: a dropped one too.
            up.Act("DropFiles", "UploadManagerRoot", new List<string> { Page.MakeFile("b.txt", 1) });
            Assert.Equal(new[] { "a.txt", "b.txt" }, Names(w));
            up.Act("ClickRow", "GartefenDataGrid", 0);
            up.Act("ClickMenuItem", "GartefenDataGrid", "Remove");
            Assert.Equal(new[] { "b.txt" }, Names(w));

            // With EnableAddFileButton off, neither the menu item nor the side button adds
            // anything; the list keeps only b.txt.
            up.SetProperty("UploadManager", "EnableAddFileButton", false);
            up.Act("ClickMenuItem", "GartefenDataGrid", "_Add Files...");
            up.Act("Click", "btnRightFileAppend");
            Assert.Equal(new[] { "b.txt" }, Names(w));
        }

        [Fact]
        public void LookPropertiesLayTheWindowOut()
        {
            var page = new Page("OnError");
            Plugin up = page.Start("up-look", "mode=manager,sessionkey=k");
            object w = Window(up);
            up.SetProperty("UploadManager", "DataGridBkColor", "Red");
            // Red set as text ends up as the colour #FFFF0000 on the inner grid's background
            // brush.
            Assert.Equal("#FFFF0000", Member(Member(Member(Member(w, "GARTEFENUploadDataGrid"), "GartefenDataGrid"), "Background"), "Color").ToString());
            up.SetProperty("UploadManager", "ButtonPanelPosition", "bottom");
            up.SetProperty("UploadManager", "VisibleStatusBar", false);
            up.SetProperty("UploadManager", "VisibleBorderLine", false);
            // Moving the buttons to the bottom collapses the right panel and shows the horizontal
            // bar.
            Assert.Equal("Collapsed", Shown(w, "RightPanel"));
            Assert.Equal("Visible", Shown(w, "HorizontalButtonBarPanel"));
            Assert.Equal("Collapsed", Shown(w, "CenterStatusBarPanel"));
            Assert.Equal(0.0, Member(Member(Find(w, "UploadManagerRootLine"), "BorderThickness"), "Left"));
            // The grid fits in the main panel, which leaves room for the button bar.
            Assert.Equal((double)Member(Find(w, "MainControlPanel"), "Height") - 2, Member(Find(w, "CenterDataGridPanel"), "Height"));

            up.SetProperty("UploadManager", "VisibleButtonPanel", false);
            Assert.Equal("Collapsed", Shown(w, "HorizontalButtonBarPanel"));

            IList columns = Columns(w);
            // The column is picked by index; hiding column 1 leaves column 0 visible until it is
            // hidden in turn.
            up.Invoke("UploadManager", "SetVisibleDataGridColumnAt", 1, false);
            Assert.Equal("Visible", Member(columns[0], "Visibility").ToString());
            Assert.Equal("Collapsed", Member(columns[1], "Visibility").ToString());
            up.Invoke("UploadManager", "SetVisibleDataGridColumnAt", 0, false);
            Assert.Equal("Collapsed", Member(columns[0], "Visibility").ToString());
        }

        /// <summary>A 2x2 24-bit BMP.</summary>
        static byte[] Bmp()
        {
            var b = new byte[70];
            b[0] = (byte)'B'; b[1] = (byte)'M'; b[2] = 70; b[10] = 54; b[14] = 40; b[18] = 2; b[22] = 2; b[26] = 1; b[28] = 24;
            for (int i = 54; i < 70; i++) b[i] = 0x80;
            return b;
        }

        [Theory]
        [InlineData("p.bmp", true, null)]
        [InlineData("p.gif", false, "IMG_PREVIEW.png")]
        [InlineData("p.txt", false, "IMG_PREVIEW_NOT_SUPPORTED.png")]
        public void ClickedRowIsPreviewed(string name, bool validImage, string placeholder)
        {
            var page = new Page("OnError");
            Plugin up = page.Start("up-preview-" + name, "mode=manager,sessionkey=k");
            object w = Window(up);
            // MakeFile writes 70 random bytes; only the .bmp case replaces them with a real image.
            string path = Page.MakeFile(name, 70);
            if (validImage) File.WriteAllBytes(path, Bmp());
            // z.jpg is a second row, so clicking row 0 picks the tested file.
            up.Act("DropFiles", "UploadManagerRoot", new List<string> { path, Page.MakeFile("z.jpg", 71) });
            up.Act("ClickRow", "GartefenDataGrid", 0);
            // With the preview off, clicking a row sets no image.
            Assert.Null(Member(Find(w, "imgThumbnailImage"), "Source"));

            up.SetProperty("UploadManager", "VisibleImagePreview", true);
            up.Act("ClickRow", "GartefenDataGrid", 0);
            object source = Member(Find(w, "imgThumbnailImage"), "Source");
            // A null placeholder means "", and every text ends with "", so the valid image passes
            // this check whatever its UriSource.
            Assert.EndsWith(placeholder ?? "", Convert.ToString(Member(source, "UriSource")));
            // A valid image is shown as JPEG bytes, which begin with the JPEG start marker FF D8.
            if (validImage) Assert.Equal(new byte[] { 0xFF, 0xD8 }, ((byte[])Member(source, "Bytes")).Take(2));
        }

        /// <summary>The upload itself begins behind the licence check: the method that runs after it.</summary>
        static void RunUpload(object w)
        {
            // Passes the window's own isPutMode, so the upload follows whatever EnablePutMode set.
            w.GetType().GetMethod("RunUploadMethod", Any).Invoke(w, new[] { Member(w, "isPutMode") });
        }

        /// <summary>Sets what the host gives the plug-in's page (PageHost's field).</summary>
        static void SetPage(Plugin p, string field, object value)
        {
            // PageHost is looked up in the assembly of the window's base type, and the value is
            // set on its public static field.
            Window(p).GetType().BaseType.Assembly.GetType("System.Windows.Browser.PageHost").GetField(field).SetValue(null, value);
        }

        /// <summary>Starts a manager with the UploadURL given and a basic monitor linked to it; returns the manager.</summary>
        static Plugin Linked(Page page, string id, string url)
        {
            // The two plug-in ids get the id as a suffix, so each test's calls stay apart on the
            // page.
            Plugin up = page.Start("up-" + id, "mode=manager,sessionkey=k");
            Plugin mon = page.Start("mon-" + id, "mode=basic");
            up.SetProperty("UploadManager", "UploadURL", url);
            string file = Page.MakeFile("a.txt", 5);
            // The 5 random bytes become "hello", which TakeRequest can wait for as the end of a
            // PUT body.
            File.WriteAllText(file, "hello");
            up.Act("DropFiles", "UploadManagerRoot", new List<string> { file });
            mon.SetProperty("UploadMonitor", "Properties", up.GetProperty("UploadManager", "Properties"));
            // The monitor here has no postfix, so its ready call goes to the plain OnReadyTransfer
            // function.
            page.WaitFor(() => page.CallsTo("OnReadyTransfer").Count == 1);
            return up;
        }

        /// <summary>Takes one request on the listener and reads it to the text it ends with; then answers
        /// (null: closes without an answer) and returns what it read.</summary>
        static Task<string> TakeRequest(TcpListener listener, string end, string answer)
        {
            // Latin1 maps each byte to one char, so binary bytes pass unchanged into the text. The
            // end text is checked only after each whole read, and a peer that closes ends the loop
            // too. Disposing the client closes the connection, so a null answer leaves the sender
            // with a closed socket and no reply.
            return Task.Run(() =>
            {
                using (TcpClient client = listener.AcceptTcpClient())
                {
                    NetworkStream stream = client.GetStream();
                    string read = "";
                    var buffer = new byte[65536];
                    int n;
                    while (!read.EndsWith(end) && (n = stream.Read(buffer, 0, buffer.Length)) > 0)
                        read += System.Text.Encoding.Latin1.GetString(buffer, 0, n);
                    if (answer != null) stream.Write(System.Text.Encoding.ASCII.GetBytes(answer));
                    return read;
                }
            });
        }

        [Fact]
        public void APostCarriesEachChosenOptionOfAListOnThePageAndThePageCookies()
        {
            // Port 0 lets the system pick a free port, read back from LocalEndpoint.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                var page = new Page("OnError", "OnReadyTransfer", "OnCloseWindow");
                string url = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/";
                Plugin up = Linked(page, "select", url + "upload");
                object w = Window(up);
                // The page's address is the listener's origin, so the cookies belong to the upload
                // URL's host.
                SetPage(up, "DocumentUri", new Uri(url));
                SetPage(up, "Cookies", "sid=YWJjZA==; lang=en");
                Type element = w.GetType().BaseType.Assembly.GetType("System.Windows.Browser.PageElement");
                Func<string, string, object> make = (tag, value) =>
                {
                    // Builds a page element of the given tag, with a null second constructor
                    // argument, and gives it name "pick", the value, and selected true.
                    object e = Activator.CreateInstance(element, tag, null);
                    foreach (var p in new Dictionary<string, object> { { "name", "pick" }, { "value", value }, { "selected", true } })
                        element.GetMethod("With").Invoke(e, new[] { p.Key, p.Value });
                    return e;
                };
                object select = make("select", "first");
                element.GetMethod("Add").Invoke(select, new[] { make("option", "first") });
                element.GetMethod("Add").Invoke(select, new[] { make("option", "second") });
                ((IList)up.Get("System.Windows.Browser.PageHost", "Elements")).Add(select);
                up.SetProperty("UploadManager", "EnableAutoIncludeFormItem", true);
                // "--\r\n" ends the closing multipart boundary, so the whole body is read before
                // the 200 answer goes back.
                Task<string> request = TakeRequest(listener, "--\r\n", "HTTP/1.1 200 OK\r\nContent-Length: 0\r\n\r\n");

                RunUpload(w); // not in put mode: one multipart POST
                Assert.True(request.Wait(20000));
                // Each selected option value appears right after a line break, as a form part's
                // value.
                Assert.Contains("\r\nfirst", request.Result);
                Assert.Contains("\r\nsecond", request.Result);
                Assert.Contains("sid=YWJjZA==", request.Result);
            }
            finally { listener.Stop(); }
        }

        [Theory]
        [InlineData("PUT")]
        [InlineData("GET")]
        public void ARequestThatGetsNoAnswerIsReported(string method)
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                var page = new Page("OnError", "OnReadyTransfer", "OnCloseWindow");
                // The manager's URL is the listener's, so every request in this test goes to it or
                // is refused there.
                Plugin up = Linked(page, "noanswer-" + method, "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/upload");
                object w = Window(up);
                List<string[]> errors = Events(w);
                up.SetProperty("UploadManager", "EnablePutMode", true);
                Task<string> request = null;
                if (method == "PUT")
                {
                    // The server reads the file and closes the connection without an answer.
                    request = TakeRequest(listener, "hello", null);
                    RunUpload(w);
                }
                else
                {
                    // The connection is refused. Nothing asks for a GET yet: the method that sends it,
                    // with its own answer handler.
                    listener.Stop();
                    // SendFileRequest is called with "GET" and the single listed item, going to a
                    // port that no longer listens.
                    w.GetType().GetMethod("SendFileRequest", Any).Invoke(w, new object[] { "GET", ((IEnumerable)Member(w, "gartefenDataUploadItem")).Cast<object>().Single() });
                }
                page.WaitFor(() => errors.Count > 0);
                // In put mode the file name is appended to the UploadURL path.
                if (request != null) Assert.StartsWith("PUT /upload/a.txt ", request.Result);
            }
            finally { listener.Stop(); }
        }

        [Fact]
        public void UploadWithNeitherFileNorFormItemReportsNoFile()
        {
            var page = new Page("OnError");
            Plugin up = page.Start("up-nofile", "mode=manager,sessionkey=k");
            object w = Window(up);
            List<string[]> errors = Events(w);
            up.Invoke("UploadManager", "AddFormItem", "k", "1");
            // The dictionary form adds items too; its "k" entry sits beside the one added above.
            up.Invoke("UploadManager", "AddFormItem", new Dictionary<string, object> { { "k", "2" }, { "", "3" } });
            RunUpload(w); // the form items alone go by POST, to an UploadURL that is not set
            up.Invoke("UploadManager", "RemoveFormItem", "k");
            RunUpload(w);
            // The two runs raise exactly these two codes, in this order.
            Assert.Equal(new[] { "GOGOUploadStart", "No file selected" }, errors.Select(e => e[0]));
        }

        [Fact]
        public void ThePageHearsTheLicenceRefusalThroughTheFunctionItAttachedToOnError()
        {
            var page = new Page("OnError", "OnReadyTransfer", "OnCloseWindow");
            Plugin up = page.Start("up-attach", "mode=manager,sessionkey=k");
            Plugin mon = page.Start("mon-attach", "mode=basic");
            // Only calls to the page's OnError function from this manager count; the monitor's
            // calls are left out.
            Func<List<object[]>> heard = () => page.Calls.Where(c => c.Plugin == "up-attach" && c.Name == "OnError").Select(c => c.Args).ToList();
            // Links the window's OnError event to the page function OnError, so each raise becomes
            // a page call.
            up.AttachEvent("UploadManager", "OnError", "OnError");
            up.Act("DropFiles", "UploadManagerRoot", new List<string> { Page.MakeFile("a.txt", 5) });
            mon.SetProperty("UploadMonitor", "Properties", up.GetProperty("UploadManager", "Properties"));
            page.WaitFor(() => page.CallsTo("OnReadyTransfer").Count == 1);

            // Transfer from the monitor leads the manager into the licence check, which refuses
            // the session here.
            mon.Invoke("UploadMonitor", "Transfer");
            page.WaitFor(() => heard().Count == 1);
            // The page function gets the window itself as its first argument and the error args as
            // its second.
            Assert.Same(Window(up), heard()[0][0]);
            Assert.Equal("This is not a valid service authentication information.", Member(heard()[0][1], "szErrorMessage"));

            up.DetachEvent("UploadManager", "OnError", "OnError");
            // 600 is over the MaxFileCount cap of 512 and so raises OnError again; after
            // DetachEvent the page must not hear it.
            up.SetProperty("UploadManager", "MaxFileCount", 600d);
            Assert.Single(heard());
        }

        [Fact]
        public void PutModeSendsEachFileWithHeadersEventsAndProgressToTheMonitor()
        {
            string dir = Path.GetDirectoryName(Page.MakeFile("x", 0));
            // b.bin exists on the server beforehand with "old" content, so its PUT replaces a file
            // (200) while a.txt is created (201).
            File.WriteAllText(Path.Combine(Directory.CreateDirectory(Path.Combine(dir, "up")).FullName, "b.bin"), "old");
            using (Server server = Server.Start(Path.Combine(dir, "up"), Path.Combine(dir, "files")))
            {
                var page = new Page("OnError", "OnReadyTransfer", "OnCloseWindow");
                Plugin up = page.Start("up-put", "mode=manager,sessionkey=k");
                Plugin mon = page.Start("mon-put", "mode=basic");
                object w = Window(up);
                // All four event recorders are bound before the upload starts, so no raise is
                // missed.
                List<string[]> errors = Events(w), starts = Events(w, "OnStartTransferringItem"), ends = Events(w, "OnEndTransferringItem"), done = Events(w, "OnTransferComplete");
                up.SetProperty("UploadManager", "UploadURL", server.UploadUrl);
                up.SetProperty("UploadManager", "EnablePutMode", true);
                up.Invoke("UploadManager", "AddHttpHeader", "X-Test", "1");
                SetPage(up, "DocumentUri", new Uri(server.BaseUrl));
                SetPage(up, "Cookies", "sid=YWJjZA==; lang=en");
                string a = Page.MakeFile("a.txt", 5), b = Page.MakeFile("b.bin", 70000);
                up.Act("DropFiles", "UploadManagerRoot", new List<string> { a, b });
                mon.SetProperty("UploadMonitor", "Properties", up.GetProperty("UploadManager", "Properties"));
                page.WaitFor(() => page.CallsTo("OnReadyTransfer").Count == 1);

                RunUpload(w);
                page.WaitFor(() => done.Count == 1);

                Assert.Empty(errors);
                // The start and end events number the files from 1, in list order.
                Assert.Equal(new[] { "1", "2" }, starts.Select(e => e[0]));
                Assert.Equal(new[] { "1", "2" }, ends.Select(e => e[0]));
                Assert.Equal("a.txt5b.bin70000replaced b.bin\n", done[0][0]);
                // ResponseData holds the same text the complete event carried.
                Assert.Equal(done[0][0], up.GetProperty("UploadManager", "ResponseData"));
                Assert.Equal(File.ReadAllBytes(b), File.ReadAllBytes(Path.Combine(dir, "up", "b.bin")));
                // Each log line is cut before " cookie" to compare the method, path and status.
                Assert.Equal(new[] { "PUT /upload/a.txt -> 201", "PUT /upload/b.bin -> 200" }, server.Log.Select(l => l.Substring(0, l.IndexOf(" cookie"))));
                Assert.All(server.Log, l => Assert.EndsWith("X-Test=[1]", l));
                Assert.All(server.Log, l => Assert.Contains("sid=YWJjZA==", l));
                object monitor = Window(mon);
                // Every monitor row reaches 100 percent.
                Assert.All(((IEnumerable)Member(monitor, "_collection")).Cast<object>(), i => Assert.Equal(100, Member(i, "Percentage")));
                Assert.Equal("100", Text(monitor, "txtProgressBar"));
            }
        }

        [Fact]
        public void MonitorCancelStopsTheUploadMidFile()
        {
            // A server that takes the connection but reads nothing until the cancel: the upload waits mid-file.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            string big = null;
            try
            {
                var page = new Page("OnError", "OnReadyTransfer", "OnCloseWindow", "OnTransferCancel");
                Plugin up = page.Start("up-cancel", "mode=manager,sessionkey=k");
                Plugin mon = page.Start("mon-cancel", "mode=basic");
                object w = Window(up);
                List<string[]> starts = Events(w, "OnStartTransferringItem"), ends = Events(w, "OnEndTransferringItem");
                up.AttachEvent("UploadManager", "OnTransferCancel", "OnTransferCancel");
                up.SetProperty("UploadManager", "UploadURL", "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/upload");
                up.SetProperty("UploadManager", "EnablePutMode", true);
                // 32 << 20 is 33554432 bytes, far more than socket buffers hold while nobody
                // reads, so the PUT stalls mid-file.
                int size = 32 << 20;
                big = Page.MakeFile("big.bin", size);
                up.Act("DropFiles", "UploadManagerRoot", new List<string> { big });
                mon.SetProperty("UploadMonitor", "Properties", up.GetProperty("UploadManager", "Properties"));
                page.WaitFor(() => page.CallsTo("OnReadyTransfer").Count == 1);

                RunUpload(w);
                // The listener was started before RunUpload, so the manager's connection waits in
                // its backlog until this accept takes it.
                Task<TcpClient> accept = listener.AcceptTcpClientAsync();
                object row = ((IEnumerable)Member(Window(mon), "_collection")).Cast<object>().Single();
                // Reads the monitor row's "TransferMode" through its indexer, named Item.
                Func<object> state = () => row.GetType().GetProperty("Item").GetValue(row, new object[] { "TransferMode" });
                // Cancel is clicked only once the first file has started, the connection is held
                // and the monitor shows "Transferring".
                page.WaitFor(() => starts.Count == 1 && accept.IsCompleted && Equals(state(), "Transferring"));
                mon.Act("Click", "btnCancelCloseMode");
                long received = 0;
                using (TcpClient client = accept.Result)
                {
                    // Draining lets the stalled write go on so the manager can stop it; reading
                    // ends when the manager closes the connection, or on an IOException.
                    Task drain = Task.Run(() =>
                    {
                        var buffer = new byte[65536];
                        int n;
                        try { while ((n = client.GetStream().Read(buffer, 0, buffer.Length)) > 0) received += n; }
                        catch (IOException) { }
                    });
                    page.WaitFor(() => page.CallsTo("OnTransferCancel").Count == 1);
                    // The drain ends within 10 seconds only if the manager closed its connection
                    // after the cancel.
                    Assert.True(drain.Wait(10000));
                }
                // The manager tells the monitor that the cancel is done: its row is ready again.
                page.WaitFor(() => Equals(state(), "Ready"));
                // No file-end event fires for a cancelled file.
                Assert.Empty(ends);
                // At least one byte came in, but fewer than the file's size, so the upload stopped
                // mid-file; the count includes the request headers.
                Assert.InRange(received, 1, size - 1);
                Assert.False((bool)Member(w, "_isTransferringFileItem"));
            }
            finally { listener.Stop(); if (big != null) File.Delete(big); }
        }
    }
}
