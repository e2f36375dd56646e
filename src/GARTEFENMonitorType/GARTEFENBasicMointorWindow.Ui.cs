/*
 * Stores the auto-close checkbox in isolated storage, builds the file list grid and drives the
 * two-state cancel/close button. The checkbox value is kept as the text "True" or "False" under
 * one application-settings key. It is read back at load and rewritten by the Checked and Unchecked
 * handlers. CancelOrCloseTransfer uses _isCloseMode to choose between sending a cancel request and
 * raising the close event; StartTransfer clears that flag and a finished run sets it.
 */
using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using TeldaLin.Resources;
using TeldaLin.GARTEFENClasses;
using TeldaLin.GARTEFENControls;

namespace TeldaLin.GARTEFENMonitorType
{
    public partial class GARTEFENBasicMointorWindow : UserControl
    {
        #region UI

        private void LoadIsAutoCloseWindow()
        {
            IsolatedStorageSettings setting;
            string value;
            bool bParse;

            setting = IsolatedStorageSettings.ApplicationSettings;
            // With no stored key, the checkbox is left as it is.
            if (!setting.Contains(GARTEFENConstants.TELDALIN_ISOLATED_STORAGE_ID))
            {
                return;
            }

            value = setting[GARTEFENConstants.TELDALIN_ISOLATED_STORAGE_ID].ToString();
            bParse = false;
            // Values that don't parse as a boolean are ignored. bool.TryParse accepts the
            // "True"/"False" text that OnChecked and OnUnchecked write. Setting IsChecked raises
            // those handlers, which Control_Loaded attached earlier, so _isAutoClose follows a
            // change.
            if (bool.TryParse(value, out bParse))
            {
                if (chkAutoCloseWindow != null)
                {
                    chkAutoCloseWindow.IsChecked = bParse;
                }
            }
        }

        /// <summary>
        /// 작업 완료후 창닫기 해제
        /// </summary>
        private void OnUnchecked(object sender, RoutedEventArgs e)
        {
            _isAutoClose = false;

            IsolatedStorageSettings setting = IsolatedStorageSettings.ApplicationSettings;
            if (!setting.Contains(GARTEFENConstants.TELDALIN_ISOLATED_STORAGE_ID))               //Key가 없을 경우
            {
                // The key is created first so that the indexer assignment below writes to an
                // existing entry.
                setting.Add(GARTEFENConstants.TELDALIN_ISOLATED_STORAGE_ID, string.Empty);
            }

            try
            {
                // Stored as text, in the same form that LoadIsAutoCloseWindow parses.
                setting[GARTEFENConstants.TELDALIN_ISOLATED_STORAGE_ID] = false.ToString();
            }
            catch (KeyNotFoundException)
            {
            }
        }

        /// <summary>
        /// 작업 완료후 창닫기 설정
        /// </summary>
        private void OnChecked(object sender, RoutedEventArgs e)
        {
            _isAutoClose = true;

            IsolatedStorageSettings setting = IsolatedStorageSettings.ApplicationSettings;
            if (!setting.Contains(GARTEFENConstants.TELDALIN_ISOLATED_STORAGE_ID))               //Key가 없을 경우
            {
                setting.Add(GARTEFENConstants.TELDALIN_ISOLATED_STORAGE_ID, string.Empty);
            }

            try
            {
                setting[GARTEFENConstants.TELDALIN_ISOLATED_STORAGE_ID] = true.ToString();
            }
            catch (KeyNotFoundException)
            {
            }
        }

        /// <summary>
        /// 파일 목록 DataGrid 초기화 메서드
        /// </summary>
        private void InitialUI()
        {
            int padding;
            // Cultures other than the one in CURRENT_CULTURE_ENG move 5 units from the status
            // column to the name column. The widths become 60, 25 and 15 instead of 55, 25 and 20,
            // and the total is 100 either way.
            if (!GARTEFENConstants.CURRENT_CULTURE_ENG.Equals(Thread.CurrentThread.CurrentCulture.Name.ToUpper()))
            {
                padding = 5;
            }
            else
            {
                padding = 0;
            }

            GARTEFENDataGridPanel.GartefenDataGrid.RowStyle = Application.Current.Resources[GARTEFENConstants.TELDALIN_RESOURCES_MONITOR_DGROW_STYLE] as Style;
            GARTEFENDataGridPanel.GartefenDataGrid.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
            GARTEFENDataGridPanel.GartefenDataGrid.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            GARTEFENDataGridPanel.GartefenDataGrid.AutoGenerateColumns = false;
            GARTEFENDataGridPanel.GartefenDataGrid.IsReadOnly = true;

            // Columns are cleared before being added, so the grid ends up with exactly these
            // three.
            GARTEFENDataGridPanel.GartefenDataGrid.Columns.Clear();
            GARTEFENDataGridPanel.GartefenDataGrid.FontFamily = this.FontFamily;

            GARTEFENDataGridPanel.GartefenDataGrid.Columns.Add(GARTEFENDataGrid.CreateTextColumn(LocaleResource.DATAGRID_HDR_NAME, GARTEFENConstants.DATAGRID_COLUMN_FILENAME, GARTEFENConstants.DATAGRID_BINDING_ITEMTYPE, false, 55 + padding, HorizontalAlignment.Left, HorizontalAlignment.Left, FontFamily.ToString(), false));    //파일명
            GARTEFENDataGridPanel.GartefenDataGrid.Columns.Add(GARTEFENDataGrid.CreateProgressBarColumn(LocaleResource.DATAGRID_HDR_SIZE, 25, FontFamily.ToString()));
            GARTEFENDataGridPanel.GartefenDataGrid.Columns.Add(GARTEFENDataGrid.CreateTextColumn(LocaleResource.DATAGRID_HDR_STATUS, GARTEFENConstants.DATAGRID_COLUMN_TRANSFERMODE, GARTEFENConstants.DATAGRID_BINDING_ITEMTYPE, false, 20 - padding, HorizontalAlignment.Center, HorizontalAlignment.Center, FontFamily.ToString(), false));       //상태

            // Each of these handlers is detached again in MonitorClose.
            GARTEFENDataGridPanel.GartefenDataGrid.LoadingRow += new EventHandler<DataGridRowEventArgs>(DGColumnToolTip_Handler);
            GARTEFENDataGridPanel.GartefenDataGrid.SizeChanged += new SizeChangedEventHandler(HeaderColumn_Handler);
            GARTEFENDataGridPanel.GartefenDataGrid.LayoutUpdated += new EventHandler(DataGrid_LayoutUpdated);

            // The grid shows _collection, the same list that the message handler adds to, updates
            // and empties.
            GARTEFENDataGridPanel.GartefenDataGrid.ItemsSource = _collection;
        }
        #endregion UI


        /// <summary>
        /// 전송중이면 취소 요청을 보내고, 닫기 상태이면 창 닫기 이벤트를 발생시킨다.
        /// </summary>
        private void CancelOrCloseTransfer()
        {
            // Example: during a transfer, the first press sends a cancel request and switches to
            // close mode. A second press raises the close event and clears the flag, so a press
            // after that would send a cancel again.
            if (_isCloseMode)
            {
                FireOnCloseCancelWindowEvent();
                _isCloseMode = false;
            }
            else
            {
                if (_localMessenger == null)
                {
                    // Without a messenger nothing changes here, including the button label and
                    // _isTransferring.
                    return;
                }

                GARTEFENMessagePacket cancelPacket;
                if (_isUploadMode)
                {
                    cancelPacket = _localMessenger.CreateMessagePacket(MESSAGE_TYPE.CANCEL_UPLOAD_TOTALFILE, string.Empty);
                }
                else
                {
                    cancelPacket = _localMessenger.CreateMessagePacket(MESSAGE_TYPE.CANCEL_DOWNLOAD_TOTALFILE, string.Empty);
                }
                // The cancel request is only queued on the dispatcher; the flag and the buttons
                // below change before it is sent.
                this.Dispatcher.BeginInvoke(() => _localMessenger.SendMessagePacket(cancelPacket));

                _isCloseMode = true;
            }

            _isTransferring = false;

            // The transfer button comes back only if the page has not disabled it through
            // EnableTransferButton.
            if (_isEnableTransferButton)
            {
                btnTransfer.IsEnabled = true;
                btnTransfer.Foreground = GARTEFENConfigUtil.ConvertStringToSolidColorBrush(GARTEFENConstants.BUTTON_FOREGROUND_NORMAL);
            }

            // The label reads Close after either branch.
            btnCancelCloseMode.Content = LocaleResource.MONITOR_BTN_CLOSE;
        }

        private void btnCancelClose_Click(object sender, RoutedEventArgs e)
        {
            CancelOrCloseTransfer();
        }
    }
}
