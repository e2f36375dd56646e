/*
 * Connects a local messenger to the upload list and sets up the grid that shows that list. Each
 * incoming packet is handled by its message type: it can start an upload after an auth-key check,
 * cancel one, or resend the list to the other end. The resend queues a clear packet, then one add
 * packet per file row, then a completion call, all on the Dispatcher in that order. The handlers
 * share _isTransferringFileItem, _isCanceled and timerImageResizeConstant, and
 * gartefenDataUploadItem is both the grid's source and the list sent out. The grid handlers resize
 * the name column when the vertical scrollbar appears or the grid changes size.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Browser;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using TeldaLin.GARTEFENClasses;
using TeldaLin.Resources;
using TeldaLin.GARTEFENControls;
using System.Windows.Messaging;
using System.Windows.Threading;
using System.Runtime.CompilerServices;

namespace TeldaLin
{
    public partial class GARTEFENUploadManagerWindow : UserControl
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitializeLocalMessenger()
        {
            // A failure while building the messenger is reported through the error event and
            // leaves gartefenLocalMessenger unset, which CheckWMCompleted reports as a communication error.
            try
            {
                // The two IDs come from App.ConfigUtil, so both sides of the messenger must be
                // configured with matching values before this runs.
                gartefenLocalMessenger = new GARTEFENLocalMessenger(App.ConfigUtil.FirstLocalMessageID, App.ConfigUtil.SecondLocalMessageID);
                gartefenLocalMessenger.MsgSender.SendCompleted += new EventHandler<SendCompletedEventArgs>(OnSendCompleted);
                // Every received message goes to StartUploadDataGridList, which handles more than
                // the grid despite its name.
                gartefenLocalMessenger.MsgReceiver.MessageReceived += new EventHandler<MessageReceivedEventArgs>(StartUploadDataGridList);
            }
            catch (Exception ex)
            {
                FireOnErrorEvent("InitializeMessenger", ex.Message, ex.StackTrace);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void StartUploadDataGridList(object sender, MessageReceivedEventArgs e)
        {
            // A null or empty message is dropped before parsing, so only non-empty strings reach
            // the deserializer.
            if (string.IsNullOrEmpty(e.Message))
                return;

            // Only the branches below act on MsgType, and any other message type falls through the
            // switch with no effect.
            GARTEFENMessagePacket packet = GARTEFENConfigUtil.StringToObject<GARTEFENMessagePacket>(e.Message);

            switch (packet.MsgType)
            {
                case MESSAGE_TYPE.ADD_UPLOAD_LIST_ITEM:
                    GARTEFENConfigUtil.StringToObject<AddUploadGridItemPacket>(packet.MsgData);
                    break;

                case MESSAGE_TYPE.MONITOR_LOAD_COMPLETE:
                    GARTEFENConfigUtil.StringToObject<CompleteLoadMonitorPacket>(packet.MsgData);
                    // The monitor is filled again before timerImageResizeConstant starts.
                    CheckWMCompleted();
                    // The timer starts only after the resend has been queued, so it runs while
                    // those sends are still waiting on the Dispatcher.
                    timerImageResizeConstant.Start();
                    break;

                case MESSAGE_TYPE.START_UPLOAD_TOTALFILE:
                    // While _isTransferringFileItem is set, a repeated start request is ignored.
                    if (_isTransferringFileItem)
                        break;

                    // The key is checked locally first and is sent to the server as "START_UPLOAD"
                    // only if that check passes. On failure the auth error is queued on the
                    // Dispatcher rather than raised inside the receive handler.
                    if (LocalCheckAuthKey(App.ConfigUtil.AuthKey))
                        ServerSendAuthKey("START_UPLOAD", App.ConfigUtil.AuthKey);
                    else
                        Dispatcher.BeginInvoke(new Action(OnAuthErrorEvent));
                    break;

                case MESSAGE_TYPE.CANCEL_UPLOAD_TOTALFILE:
                    // Clearing _isTransferringFileItem lets a later START_UPLOAD_TOTALFILE request
                    // go through again.
                    _isTransferringFileItem = false;
                    _isCanceled = true;

                    // Names are written back only when isPutMode is set and putUploadFileNames holds exactly one entry
                    // per row, since entries are matched to rows by index.
                    if (!isPutMode || gartefenDataUploadItem.Count != putUploadFileNames.Count)
                        break;

                    // Example: with three rows and three stored names, row 0 gets
                    // putUploadFileNames[0], row 1 gets [1] and row 2 gets [2]. With three rows
                    // and two names the loop is skipped entirely.
                    for (int index = 0; index < gartefenDataUploadItem.Count; index++)
                    {
                        GARTEFENFileItem item = gartefenDataUploadItem.GetItemAt(index);
                        item.FileName = putUploadFileNames[index];
                    }
                    break;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CheckWMCompleted()
        {
            // Without a messenger nothing can be sent, so the error event is raised and no packets
            // are queued.
            if (gartefenLocalMessenger == null)
            {
                FireOnErrorEvent("CheckWMCompleted", LocaleResource.MANAGER_ERR_COMMUNICATION, string.Empty);
                return;
            }

            var clearPacket = gartefenLocalMessenger.CreateMessagePacket(MESSAGE_TYPE.CLEAR_LIST_ITEM, string.Empty);
            // BeginInvoke calls at the same priority run in the order they are queued, so the
            // clear packet reaches the other side before any add packet.
            Dispatcher.BeginInvoke(() => gartefenLocalMessenger.SendMessagePacket(clearPacket));

            foreach (GARTEFENFileItem fileItem in gartefenDataUploadItem)
            {
                // Only rows whose FileItemType equals TYPEKEY_FILEITEMS are sent; other rows stay
                // in the grid but are not mirrored.
                if (fileItem.FileItemType != GARTEFENConstants.TYPEKEY_FILEITEMS)
                    continue;

                // The six fields are copied into a separate packet, so the serialized data holds
                // the values as they were when this loop ran.
                AddUploadGridItemPacket itemPacket = new AddUploadGridItemPacket();
                itemPacket.FileItemType = fileItem.FileItemType;
                itemPacket.Key = fileItem.Key;
                itemPacket.FileName = fileItem.FileName;
                itemPacket.FileSize = fileItem.FileSize;
                itemPacket.TransferedSize = fileItem.TransferedSize;
                itemPacket.FileUploadStatus = fileItem.FileUploadStatus;

                var sendPacket = gartefenLocalMessenger.CreateMessagePacket(MESSAGE_TYPE.ADD_UPLOAD_LIST_ITEM, GARTEFENConfigUtil.ObjectToString<AddUploadGridItemPacket>(itemPacket));
                // sendPacket is declared inside the loop body, so each queued lambda captures its
                // own packet rather than the last one.
                Dispatcher.BeginInvoke(() => gartefenLocalMessenger.SendMessagePacket(sendPacket));
            }

            // Queued after every add packet, so the completion message follows the full list.
            Dispatcher.BeginInvoke(new Action(SendCompleteLoadTotalFile));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnSendCompleted(object sender, SendCompletedEventArgs e)
        {
            // Any failed send stops the upload state and timerImageResizeConstant, because the monitor can no longer be
            // trusted to be in sync.
            if (e.Error == null)
                return;

            _isCanceled = true;
            _isTransferringFileItem = false;
            timerImageResizeConstant.Stop();
            BeginEditUploadDataGrid();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitializeDataGrid()
        {
            // The row style is looked up by key in the application resources, and the as cast
            // gives null if that key is not a Style.
            GARTEFENUploadDataGrid.GartefenDataGrid.RowStyle = Application.Current.Resources["DataGridRowStyle"] as Style;
            GARTEFENUploadDataGrid.GartefenDataGrid.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
            GARTEFENUploadDataGrid.GartefenDataGrid.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            GARTEFENUploadDataGrid.GartefenDataGrid.AutoGenerateColumns = false;
            GARTEFENUploadDataGrid.GartefenDataGrid.IsReadOnly = true;
            // Clearing first leaves exactly two columns, name at index 0 and size at index 1.
            // Index 0 is what the row and layout handlers below rely on.
            GARTEFENUploadDataGrid.GartefenDataGrid.Columns.Clear();
            GARTEFENUploadDataGrid.GartefenDataGrid.FontFamily = FontFamily;

            GARTEFENUploadDataGrid.GartefenDataGrid.Columns.Add(GARTEFENDataGrid.CreateTextColumn(LocaleResource.DATAGRID_HDR_NAME, "FileName", GARTEFENConstants.DATAGRID_BINDING_ITEMTYPE, true, 75d, HorizontalAlignment.Left, HorizontalAlignment.Left, FontFamily.ToString(), true));
            GARTEFENUploadDataGrid.GartefenDataGrid.Columns.Add(GARTEFENDataGrid.CreateTextColumn(LocaleResource.DATAGRID_HDR_SIZE, "FileSize", GARTEFENConstants.DATAGRID_BINDING_ITEMTYPE, true, 25d, HorizontalAlignment.Right, HorizontalAlignment.Right, FontFamily.ToString(), true));

            GARTEFENUploadDataGrid.GartefenDataGrid.SizeChanged += new SizeChangedEventHandler(OnEvent_SizeChanged);
            GARTEFENUploadDataGrid.GartefenDataGrid.LayoutUpdated += new EventHandler(OnEvent_LayoutUpdated);
            // Passing true makes the handler run even for clicks and key presses the DataGrid has
            // already marked as handled.
            GARTEFENUploadDataGrid.GartefenDataGrid.AddHandler(UIElement.MouseLeftButtonDownEvent, new MouseButtonEventHandler(GARTEFENUploadDataGrid_MouseLeftButtonDown), true);
            GARTEFENUploadDataGrid.GartefenDataGrid.AddHandler(UIElement.KeyDownEvent, new KeyEventHandler(GARTEFENUploadDataGrid_KeyDown), true);
            GARTEFENUploadDataGrid.GartefenDataGrid.LoadingRow += new EventHandler<DataGridRowEventArgs>(GartefenDataGrid_LoadingRow);
            GARTEFENUploadDataGrid.GartefenDataGrid.MouseRightButtonDown += new MouseButtonEventHandler(GARTEFENUploadDataGrid_MouseRightButtonDown);
            GARTEFENUploadDataGrid.GartefenDataGrid.ItemsSource = gartefenDataUploadItem;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void GartefenDataGrid_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            // A recycled row is loaded again: its handler is taken off first, so it runs once per click.
            e.Row.MouseRightButtonDown -= new MouseButtonEventHandler(DataGridRow_MouseRightButtonDown);
            e.Row.MouseRightButtonDown += new MouseButtonEventHandler(DataGridRow_MouseRightButtonDown);

            // GetCellContent can return null, or something other than a TextBlock, for a row whose
            // cell is not built yet. In that case the tooltip is skipped.
            TextBlock textBlock = GARTEFENUploadDataGrid.GartefenDataGrid.Columns[0].GetCellContent(e.Row) as TextBlock;
            if (textBlock == null)
                return;

            textBlock.UseLayoutRounding = true;

            // The cast assumes every row is bound to a GARTEFENFileItem, and the tooltip shows the
            // full name, which the column may cut short.
            string fileName = (e.Row.DataContext as GARTEFENFileItem).FileName;
            if (string.IsNullOrEmpty(fileName))
                return;

            textBlock.SetValue(ToolTipService.ToolTipProperty, fileName);
        }

        /// <summary>
        /// Right-clicking a row selects it first, so anything acting on SelectedItem uses the row
        /// under the pointer.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DataGridRow_MouseRightButtonDown(object sender, MouseButtonEventArgs e) { GARTEFENUploadDataGrid.GartefenDataGrid.SelectedItem = (sender as DataGridRow).DataContext; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnEvent_LayoutUpdated(object sender, EventArgs e)
        {
            // The scrollbar is searched for by name on every layout pass, because it can appear or
            // disappear whenever the rows change.
            _scrollBarElement = GARTEFENConfigUtil.FindScrollBarInVisualTree(GARTEFENUploadDataGrid.GartefenDataGrid, "VerticalScrollbar");
            if (_scrollBarElement == null)
                return;

            if (_scrollBarElement.Visibility == Visibility.Visible)
            {
                // is_show_vertical_scrollbar records that the 17 px has already been taken off, so the repeated
                // LayoutUpdated calls shrink the column only once per time the scrollbar appears.
                if (is_show_vertical_scrollbar)
                    return;

                DataGridColumn column = GARTEFENUploadDataGrid.GartefenDataGrid.Columns[0];
                double width = GARTEFENUploadDataGrid.GartefenDataGrid.Columns[0].ActualWidth;
                // If the column is 17 px wide or less, the flag stays false, so a later layout
                // pass tries again once the column is wider.
                if (!(width > 17d))
                    return;

                // Example: a 300 px name column becomes 283 px while the scrollbar is shown.
                column.Width = new DataGridLength(width - 17d);
                is_show_vertical_scrollbar = true;
            }
            else
            {
                if (!is_show_vertical_scrollbar)
                    return;

                DataGridColumn column = GARTEFENUploadDataGrid.GartefenDataGrid.Columns[0];
                // The width is restored from the current ActualWidth plus 17, not from a saved
                // value. Example: 283 px goes back to 300 px, unless something else resized the
                // column in between.
                column.Width = new DataGridLength(GARTEFENUploadDataGrid.GartefenDataGrid.Columns[0].ActualWidth + 17d);
                is_show_vertical_scrollbar = false;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnEvent_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            DataGrid dataGrid = (DataGrid)sender;

            foreach (DataGridColumn column in dataGrid.Columns)
            {
                // Columns with no positive MinWidth are left at the width they already have.
                if (!(column.MinWidth > 0d))
                    continue;

                // A column that has not been measured yet (ActualWidth 0) is skipped until a later
                // resize.
                if (column.ActualWidth > 0d)
                {
                    // With a grid MinWidth, each column keeps its share of that minimum. Example:
                    // 300 of 400, with the grid at 800 px, gives 600 px. With no grid MinWidth,
                    // the column MinWidth is read as a percentage: 75 at 800 px gives 600 px.
                    column.Width = dataGrid.MinWidth > 0d
                        ? new DataGridLength(column.MinWidth / dataGrid.MinWidth * dataGrid.ActualWidth)
                        : new DataGridLength(column.MinWidth * dataGrid.ActualWidth / 100d);
                }
            }
        }
    }
}
