/*
 * Tests the shared helper classes directly, without a plug-in page. A pair of local messengers
 * carries a packet from one to the other, and a send with no listener ends in an error. Other
 * helpers turn colour text into a brush, sort a dictionary by value, format a time, strip tags and
 * read a file row back through its converter.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Messaging;
using TeldaLin.GARTEFENClasses;
using Xunit;

namespace TeldaLin.Tests
{
    public class SharedClassesTests
    {
        [Fact]
        public void MessengerDeliversPacketToTheOtherSideAndReportsAFailedSend()
        {
            // Each messenger takes its own receiver name first and its peer's second, so these two
            // point at each other.
            var manager = new GARTEFENLocalMessenger("mgr-recv-1", "mon-recv-1");
            var monitor = new GARTEFENLocalMessenger("mon-recv-1", "mgr-recv-1");
            var received = new List<string>();
            monitor.MsgReceiver.MessageReceived += (s, e) => received.Add(e.Message);

            manager.SendMessagePacket(manager.CreateMessagePacket(MESSAGE_TYPE.START_UPLOAD_FILE, "{\"x\":1}"));
            // Delivery is queued; the message shows up in the list only after RunPending runs it.
            PluginHost.RunPending();

            GARTEFENMessagePacket packet = GARTEFENConfigUtil.StringToObject<GARTEFENMessagePacket>(Assert.Single(received));
            Assert.Equal(MESSAGE_TYPE.START_UPLOAD_FILE, packet.MsgType);
            Assert.Equal("{\"x\":1}", packet.MsgData);

            // No messenger listens on "nobody-1", so the send completes with an error in
            // SendCompleted.
            var lonely = new GARTEFENLocalMessenger("lonely-recv-1", "nobody-1");
            Exception error = null;
            lonely.MsgSender.SendCompleted += (s, e) => error = e.Error;
            lonely.SendMessagePacket(lonely.CreateMessagePacket(MESSAGE_TYPE.CLEAR_LIST_ITEM, ""));
            PluginHost.RunPending();
            Assert.NotNull(error);
        }

        /// <summary>
        /// "#RRGGBB" gets alpha 255. Unknown, empty or two-number text gives opaque black. Three
        /// numbers are R, G, B with alpha 255, and four are A, R, G, B with spaces allowed.
        /// </summary>
        [Theory]
        [InlineData("#FF0000", 255, 255, 0, 0)]
        [InlineData("#80102030", 0x80, 0x10, 0x20, 0x30)]
        [InlineData("white", 255, 255, 255, 255)]
        [InlineData("no such colour", 255, 0, 0, 0)]
        [InlineData("", 255, 0, 0, 0)]
        [InlineData("10,20", 255, 0, 0, 0)]
        [InlineData("255,0,0", 255, 255, 0, 0)]
        [InlineData("128, 16, 32, 48", 128, 16, 32, 48)]
        public void ColourTextBecomesABrush(string text, byte a, byte r, byte g, byte b)
        {
            Color c = GARTEFENConfigUtil.ConvertStringToSolidColorBrush(text).Color;
            Assert.Equal(new[] { a, r, g, b }, new[] { c.A, c.R, c.G, c.B });
        }

        [Fact]
        public void SortByValuePutsTheLargestValueFirst()
        {
            var sorted = GARTEFENConfigUtil.SortByValue(new Dictionary<string, string> { { "a", "1" }, { "b", "3" }, { "c", "2" } });
            // Values 3, 2, 1 give key order b, c, a.
            Assert.Equal(new[] { "b", "c", "a" }, sorted.Keys);
        }

        [Fact]
        public void TimeLeftShowsWholeMinutesAndSeconds()
        {
            // 3599 seconds is 59 minutes 59 seconds; the result has no hour digits before the
            // first colon.
            Assert.Equal(":59:59", new GARTEFENTimeConverter().Convert(3599.0, typeof(string), null, null));
        }

        [Fact]
        public void TagsAreRemovedFromServerText()
        {
            Assert.Equal("Error: denied", GARTEFENConfigUtil.RemoveTags("<b>Error:</b> <i>denied</i>"));
        }

        [Fact]
        public void ConverterWritesBackIntoTheRowAndReadsItAgain()
        {
            var item = new GARTEFENFileItem();
            var converter = new GARTEFENFileItemIndexConverter();
            // ConvertBack builds a row from the value under the "FileName" parameter, and Convert
            // reads the same name back from the item.
            item.GARTEFENFileItemRow = converter.ConvertBack("report.txt", typeof(object), "FileName", null);
            Assert.Equal("report.txt", converter.Convert(item, typeof(string), "FileName", null));
        }
    }
}
