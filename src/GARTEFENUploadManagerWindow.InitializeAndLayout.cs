/*
 * Sets up and lays out a file-upload user control hosted in a browser plug-in: it fills in default
 * settings, wires the button, drop and timer events, turns the file commands on or off together,
 * and sizes and places the panels to fit the host. InitializeParameters writes the capability and
 * layout flags that SetButtonsEnabled and OnSizeChanged later read, so those flags decide which
 * commands can come back on and which panels get space. The right-hand and bottom button bars are
 * two copies of the same three commands, kept in step by sharing handlers and by being switched
 * together. A timer, once started, sends a status-check message through the local messenger on
 * each tick.
 */
using System;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Windows;
using System.Windows.Browser;
using System.Windows.Controls;
using System.Windows.Media;
using TeldaLin.GARTEFENClasses;
using ImageTools;
using System.Windows.Messaging;

namespace TeldaLin
{
    public partial class GARTEFENUploadManagerWindow : UserControl
    {
        /// <summary>
        /// Switches the file commands, drag-and-drop and column sorting as one unit. Enabling is
        /// gated by the capability flags, but disabling is not, so a command whose flag is false is
        /// switched off here and never switched back on.
        /// </summary>
        private void SetButtonsEnabled(bool enabled)
        {
            // Dropping is only toggled when canDropFile is set; otherwise AllowDrop keeps whatever
            // value it already had.
            if (canDropFile)
            {
                this.UploadManagerRoot.AllowDrop = enabled;
            }
            // Sorting is toggled unconditionally, so sorting is blocked whenever the commands are
            // disabled.
            GARTEFENUploadDataGrid.GartefenDataGrid.CanUserSortColumns = enabled;

            if (enabled)
            {
                // Each capability enables its right and bottom button together, gives both their
                // active foreground, and re-enables the matching context menu entry.
                if (canAddFile)
                {
                    this.btnRightFileAppend.IsEnabled = enabled;
                    this.btnBottomFileAppend.IsEnabled = enabled;
                    this.btnRightFileAppend.Foreground = GARTEFENConfigUtil.ConvertStringToSolidColorBrush(GARTEFENConstants.R_BTN_FOREGROUND_BLUE_COLOR);
                    this.btnBottomFileAppend.Foreground = GARTEFENConfigUtil.ConvertStringToSolidColorBrush(GARTEFENConstants.B_BTN_FOREGROUND_BLUE_COLOR);
                    ((MenuItem)this.rightMouseClickMenu.Items[0]).IsEnabled = enabled;
                    // The visual state is reset as well as IsEnabled, so a re-enabled entry does
                    // not keep the look it had while disabled.
                    VisualStateManager.GoToState((MenuItem)this.rightMouseClickMenu.Items[0], GARTEFENConstants.CONTEXTMENU_STATE_NORMAL, true);
                }
                if (canRemoveFile)
                {
                    this.btnRightFileDelete.IsEnabled = enabled;
                    this.btnBottomFileDelete.IsEnabled = enabled;
                    this.btnRightFileDelete.Foreground = GARTEFENConfigUtil.ConvertStringToSolidColorBrush(GARTEFENConstants.R_BTN_FOREGROUND_RED_COLOR);
                    this.btnBottomFileDelete.Foreground = GARTEFENConfigUtil.ConvertStringToSolidColorBrush(GARTEFENConstants.B_BTN_FOREGROUND_RED_COLOR);
                    ((MenuItem)this.rightMouseClickMenu.Items[1]).IsEnabled = enabled;
                    VisualStateManager.GoToState((MenuItem)this.rightMouseClickMenu.Items[1], GARTEFENConstants.CONTEXTMENU_STATE_NORMAL, true);
                }
                // The upload entry sits at context menu index 3; index 2 is not touched by this
                // method, so reordering the menu items means updating these indices.
                if (canUpload)
                {
                    this.btnRightFileUpload.IsEnabled = enabled;
                    this.btnBottomFileUpload.IsEnabled = enabled;
                    this.btnRightFileUpload.Foreground = GARTEFENConfigUtil.ConvertStringToSolidColorBrush(GARTEFENConstants.BUTTON_FOREGROUND_NORMAL);
                    this.btnBottomFileUpload.Foreground = GARTEFENConfigUtil.ConvertStringToSolidColorBrush(GARTEFENConstants.BUTTON_FOREGROUND_NORMAL);
                    ((MenuItem)this.rightMouseClickMenu.Items[3]).IsEnabled = enabled;
                    VisualStateManager.GoToState((MenuItem)this.rightMouseClickMenu.Items[3], GARTEFENConstants.CONTEXTMENU_STATE_NORMAL, true);
                }
            }
            else
            {
                // All six buttons are disabled whatever the capability flags say. The context menu
                // items are not disabled here; the whole menu is detached from the grid below
                // instead.
                this.btnRightFileAppend.IsEnabled = false;
                this.btnRightFileDelete.IsEnabled = false;
                this.btnRightFileUpload.IsEnabled = false;
                this.btnBottomFileAppend.IsEnabled = false;
                this.btnBottomFileDelete.IsEnabled = false;
                this.btnBottomFileUpload.IsEnabled = false;

                this.btnRightFileAppend.Foreground = GARTEFENConfigUtil.ConvertStringToSolidColorBrush(GARTEFENConstants.BUTTON_FOREGROUND_DISABLED);
                this.btnRightFileDelete.Foreground = GARTEFENConfigUtil.ConvertStringToSolidColorBrush(GARTEFENConstants.BUTTON_FOREGROUND_DISABLED);
                this.btnRightFileUpload.Foreground = GARTEFENConfigUtil.ConvertStringToSolidColorBrush(GARTEFENConstants.BUTTON_FOREGROUND_DISABLED);
                this.btnBottomFileAppend.Foreground = GARTEFENConfigUtil.ConvertStringToSolidColorBrush(GARTEFENConstants.BUTTON_FOREGROUND_DISABLED);
                this.btnBottomFileDelete.Foreground = GARTEFENConfigUtil.ConvertStringToSolidColorBrush(GARTEFENConstants.BUTTON_FOREGROUND_DISABLED);
                this.btnBottomFileUpload.Foreground = GARTEFENConfigUtil.ConvertStringToSolidColorBrush(GARTEFENConstants.BUTTON_FOREGROUND_DISABLED);
            }

            // When isContextMenuVisible is false the grid's context menu is left as it is, so this
            // method never attaches a menu that was not meant to be shown.
            if (isContextMenuVisible)
            {
                if (enabled)
                {
                    GARTEFENUploadDataGrid.GartefenDataGrid.SetValue(ContextMenuService.ContextMenuProperty, rightMouseClickMenu);
                }
                else
                {
                    // Clearing the attached property removes the right-click menu entirely while
                    // disabled; enabling puts the same rightMouseClickMenu instance back.
                    GARTEFENUploadDataGrid.GartefenDataGrid.SetValue(ContextMenuService.ContextMenuProperty, null);
                }
            }
        }

        /// <summary>
        /// Restores every setting to its default and clears the upload list; run it before the
        /// layout and enable logic so they read these values rather than stale ones.
        /// </summary>
        private void InitializeParameters()
        {
            // The running total size restarts at zero together with the list cleared below, so the
            // totals always describe the current list.
            this.uploadTotalFileSize = 0;
            showStatusBar = true;
            isMultiSelect = true;
            isContextMenuVisible = true;
            canAddFile = true;
            canRemoveFile = true;
            canUpload = true;
            isExcludeBMPfile = false;
            isButtonLock = false;
            isThumbnailVisible = false;
            canDropFile = true;
            isButtonMode = true;
            // Limits start at 512 files, and the single-file limit equals the total limit, so by
            // default one file may use the whole total size allowance.
            this.maxFileCount = 512L;
            this.maxTotalFileSize = 2145386496d;
            this.maxSingleFileSize = 2145386496d;
            // Encoding.GetEncoding throws if GARTEFENConstants.CharSet names an encoding the
            // runtime does not support, and that exception is not caught here.
            this.systemDefaultEncoding = Encoding.GetEncoding(GARTEFENConstants.CharSet);
            this.resetFilterToDefault = true;
            gartefenDataUploadItem.Clear();
            // The status bar text blocks take their counters as DataContext, so their bindings
            // follow those objects rather than this control.
            this.txtStatusTotalNumber.DataContext = totalFileCountValue;
            this.txtStatusTotalBytes.DataContext = totalFileSizeValue;
            // Only the interval is set to half a second; nothing here starts the timer, so ticks
            // begin only once it is started somewhere else.
            timerImageResizeConstant.Interval = TimeSpan.FromSeconds(0.5);
        }
        /// <summary>
        /// Attaches the event handlers. Because += adds a handler each time, calling this method
        /// twice would run every click, drop and tick handler twice.
        /// </summary>
        private void InitializeControls()
        {
            // The right and bottom buttons share one handler per command, so both bars behave the
            // same and a change to a handler affects both.
            this.btnRightFileUpload.Click += new RoutedEventHandler(btnFileUpload_Click);
            this.btnRightFileAppend.Click += new RoutedEventHandler(btnFileAppend_Click);
            this.btnRightFileDelete.Click += new RoutedEventHandler(btnFileDelete_Click);
            this.btnBottomFileUpload.Click += new RoutedEventHandler(btnFileUpload_Click);
            this.btnBottomFileAppend.Click += new RoutedEventHandler(btnFileAppend_Click);
            this.btnBottomFileDelete.Click += new RoutedEventHandler(btnFileDelete_Click);

            this.UploadManagerRoot.Drop += new DragEventHandler(UploadManagerRoot_Drop);
            timerImageResizeConstant.Tick +=new EventHandler(OnTimerIntervalMonitor);
        }

        /// <summary>
        /// On each tick, builds a CHECK_MONITOR_STATUS packet with an empty payload and queues the
        /// send on the control's dispatcher. BeginInvoke returns at once, so the tick handler
        /// finishes before the packet is actually sent.
        /// </summary>
        private void OnTimerIntervalMonitor(object sender, EventArgs e)
        {
            GARTEFENMessagePacket checkPacket = gartefenLocalMessenger.CreateMessagePacket(MESSAGE_TYPE.CHECK_MONITOR_STATUS, String.Empty);
            Dispatcher.BeginInvoke(() => gartefenLocalMessenger.SendMessagePacket(checkPacket));
        }

        /// <summary>
        /// Recomputes which panels are shown, which grid cells they occupy and their pixel sizes,
        /// from the host size and the flags isThumbnailVisible, buttonPanelPosition, isButtonMode
        /// and showStatusBar. In the final result, 91 comes off the center width only when
        /// RightPanel stays visible, leftPanelWidth only when LeftPanel is shown, 31 comes off the
        /// heights only when HorizontalButtonBarPanel is shown, and 21 only when the status bar is
        /// shown.
        /// </summary>
        private void OnSizeChanged()
        {
            try
            {
                double actualHeight = 0;
                double actualWidth = 0;

                // When the host reports zero for both dimensions, the size is read instead from
                // the plug-in's HTML element through the browser DOM. A zero in just one dimension
                // still uses the host values.
                if (Application.Current.Host.Content.ActualHeight == 0 && Application.Current.Host.Content.ActualWidth == 0)
                {
                    HtmlElement parameters = HtmlPage.Document.GetElementById(HtmlPage.Plugin.Id);
                    // The unbox to double throws if the property does not come back as a boxed
                    // double; the catch at the end then swallows it and leaves the layout
                    // unchanged.
                    actualHeight = (double)((ScriptObject)parameters).GetProperty(GARTEFENConstants.HTMLTAG_PROPERTY_OFFSETHEIGHT);
                    actualWidth = (double)((ScriptObject)parameters).GetProperty(GARTEFENConstants.HTMLTAG_PROPERTY_OFFSETWIDTH);
                }
                else
                {
                    actualHeight = Application.Current.Host.Content.ActualHeight;
                    actualWidth = Application.Current.Host.Content.ActualWidth;
                }

                if (isThumbnailVisible)
                {
                    this.LeftPanel.Visibility = Visibility.Visible;
                    // This width assumes the right panel is visible; both branches below set the
                    // width again once that is decided.
                    this.CenterPanel.Width = actualWidth - 22 - leftPanelWidth - 91;
                    Grid.SetColumn(this.LeftPanel, 0);
                    Grid.SetColumn(this.CenterPanel, 1);
                    Grid.SetColumn(this.RightPanel, 2);

                    // Only this exact value of buttonPanelPosition puts the buttons in the right
                    // column; any other value, including an unknown one, takes the bottom-bar
                    // branch.
                    if (this.buttonPanelPosition.Equals(GARTEFENConstants.UPLOAD_MANAGER_BUTTON_PANEL_RIGHT))
                    {
                        this.HorizontalButtonBarPanel.Visibility = Visibility.Collapsed;
                        // With the buttons on the right there is no bottom bar, so the main panel
                        // spans both rows and loses only 22 from the host height.
                        this.MainControlPanel.Height = actualHeight - 22;
                        Grid.SetRow(this.MainControlPanel, 0);
                        Grid.SetRowSpan(this.MainControlPanel, 2);

                        if (isButtonMode)
                        {
                            this.RightPanel.Visibility = Visibility.Visible;
                            // Example: actualWidth 800 and leftPanelWidth 150 give 800 - 22 - 150
                            // - 91 = 537 for the center panel.
                            this.CenterPanel.Width = actualWidth - 22 - leftPanelWidth - 91;
                            Grid.SetColumn(this.LeftPanel, 0);
                            Grid.SetColumn(this.CenterPanel, 1);
                            Grid.SetColumn(this.RightPanel, 2);
                        }
                        else
                        {
                            this.RightPanel.Visibility = Visibility.Collapsed;
                            // Without button mode the right column is empty, so the center panel
                            // spans columns 1 and 2 and gets the 91 back.
                            this.CenterPanel.Width = actualWidth - 22 - leftPanelWidth;
                            Grid.SetColumn(this.LeftPanel, 0);
                            Grid.SetColumn(this.CenterPanel, 1);
                            Grid.SetColumnSpan(this.CenterPanel, 2);
                        }

                        if (!showStatusBar)
                        {
                            this.CenterStatusBarPanel.Visibility = Visibility.Collapsed;
                            this.CenterDataGridPanel.Height = actualHeight - 22 - 2;
                            Grid.SetRow(this.CenterDataGridPanel, 0);
                            Grid.SetRowSpan(this.CenterDataGridPanel, 2);
                        }
                        else
                        {
                            this.CenterStatusBarPanel.Visibility = Visibility.Visible;
                            // Example: actualHeight 600 with the status bar shown gives 600 - 22 -
                            // 21 - 2 = 555 for the data grid, with the status bar in row 1.
                            this.CenterDataGridPanel.Height = actualHeight - 22 - 21 - 2;
                            Grid.SetRow(this.CenterDataGridPanel, 0);
                            Grid.SetRow(this.CenterStatusBarPanel, 1);
                        }
                    }
                    else
                    {
                        // The bottom-bar layout never shows the right panel, so the center panel
                        // takes the right column as well.
                        this.RightPanel.Visibility = Visibility.Collapsed;
                        this.CenterPanel.Width = actualWidth - 22 - leftPanelWidth;
                        Grid.SetColumn(this.LeftPanel, 0);
                        Grid.SetColumn(this.CenterPanel, 1);
                        Grid.SetColumnSpan(this.CenterPanel, 2);

                        if (isButtonMode)
                        {
                            this.HorizontalButtonBarPanel.Visibility = Visibility.Visible;
                            // Example: actualHeight 600 gives 600 - (22 + 31) = 547 for the main
                            // panel, leaving room for the bar in row 1.
                            this.MainControlPanel.Height = actualHeight - (22 + 31);
                            Grid.SetRow(this.MainControlPanel, 0);
                            Grid.SetRow(this.HorizontalButtonBarPanel, 1);
                            // EmptySpace is made visible only in this thumbnail-plus-bottom-bar
                            // case. With thumbnails shown, the other branches leave it as it
                            // already was, and without thumbnails the bottom-bar branch collapses
                            // it.
                            this.EmptySpace.Visibility = Visibility.Visible;

                            if (!showStatusBar)
                            {
                                this.CenterStatusBarPanel.Visibility = Visibility.Collapsed;
                                this.CenterDataGridPanel.Height = actualHeight - 22 - 31 - 2;
                                Grid.SetRow(this.CenterDataGridPanel, 0);
                                Grid.SetRowSpan(this.CenterDataGridPanel, 2);
                            }
                            else
                            {
                                this.CenterStatusBarPanel.Visibility = Visibility.Visible;
                                // Both the status bar and the button bar are shown here, so 600 -
                                // 22 - 21 - 31 - 2 = 524 is left for the data grid.
                                this.CenterDataGridPanel.Height = actualHeight - 22 - 21 - 31 - 2;
                                Grid.SetRow(this.CenterDataGridPanel, 0);
                                Grid.SetRow(this.CenterStatusBarPanel, 1);
                            }
                        }
                        else
                        {
                            this.HorizontalButtonBarPanel.Visibility = Visibility.Collapsed;
                            this.MainControlPanel.Height = actualHeight - 22;
                            Grid.SetRow(this.MainControlPanel, 0);
                            Grid.SetRowSpan(this.MainControlPanel, 2);

                            if (!showStatusBar)
                            {
                                this.CenterStatusBarPanel.Visibility = Visibility.Collapsed;
                                this.CenterDataGridPanel.Height = actualHeight - 22 - 2;
                                Grid.SetRow(this.CenterDataGridPanel, 0);
                                Grid.SetRowSpan(this.CenterDataGridPanel, 2);
                            }
                            else
                            {
                                this.CenterStatusBarPanel.Visibility = Visibility.Visible;
                                this.CenterDataGridPanel.Height = actualHeight - 22 - 21 - 2;
                                Grid.SetRow(this.CenterDataGridPanel, 0);
                                Grid.SetRow(this.CenterStatusBarPanel, 1);
                            }
                        }
                    }
                }
                else
                {
                    // Without thumbnails, column 0 no longer holds the left panel and becomes the
                    // start of the center panel.
                    this.LeftPanel.Visibility = Visibility.Collapsed;
                    this.CenterPanel.Width = actualWidth - 22 - 91;
                    Grid.SetColumn(this.CenterPanel, 0);
                    Grid.SetColumnSpan(this.CenterPanel, 2);
                    Grid.SetColumn(this.RightPanel, 2);

                    if (this.buttonPanelPosition.Equals(GARTEFENConstants.UPLOAD_MANAGER_BUTTON_PANEL_RIGHT))
                    {
                        this.HorizontalButtonBarPanel.Visibility = Visibility.Collapsed;
                        this.MainControlPanel.Height = actualHeight - 22;
                        Grid.SetRow(this.MainControlPanel, 0);
                        Grid.SetRowSpan(this.MainControlPanel, 2);

                        if (isButtonMode)
                        {
                            this.RightPanel.Visibility = Visibility.Visible;
                            this.CenterPanel.Width = actualWidth - 22 - 91;
                            // The center panel is moved to column 0 but its earlier span of 2 is
                            // kept, leaving column 2 to the right panel.
                            Grid.SetColumn(this.CenterPanel, 0);
                            Grid.SetColumn(this.RightPanel, 2);
                        }
                        else
                        {
                            this.RightPanel.Visibility = Visibility.Collapsed;
                            this.CenterPanel.Width = actualWidth - 22;
                            Grid.SetColumn(this.CenterPanel, 0);
                            // Spanning all three columns gives the center panel the full width of
                            // 800 - 22 = 778 in the 800-pixel example.
                            Grid.SetColumnSpan(this.CenterPanel, 3);
                        }

                        if (!showStatusBar)
                        {
                            this.CenterStatusBarPanel.Visibility = Visibility.Collapsed;
                            this.CenterDataGridPanel.Height = actualHeight - 22 - 2;
                            Grid.SetRow(this.CenterDataGridPanel, 0);
                            Grid.SetRowSpan(this.CenterDataGridPanel, 2);
                        }
                        else
                        {
                            this.CenterStatusBarPanel.Visibility = Visibility.Visible;
                            this.CenterDataGridPanel.Height = actualHeight - 22 - 21 - 2;
                            Grid.SetRow(this.CenterDataGridPanel, 0);
                            Grid.SetRow(this.CenterStatusBarPanel, 1);
                        }
                    }
                    else
                    {
                        this.RightPanel.Visibility = Visibility.Collapsed;
                        this.CenterPanel.Width = actualWidth - 22;
                        Grid.SetColumn(this.CenterPanel, 0);
                        Grid.SetColumnSpan(this.CenterPanel, 3);

                        // EmptySpace is collapsed before the button-mode check, so it stays hidden
                        // in this layout whether or not the bottom bar is shown.
                        this.EmptySpace.Visibility = Visibility.Collapsed;
                        if (isButtonMode)
                        {
                            this.HorizontalButtonBarPanel.Visibility = Visibility.Visible;
                            this.MainControlPanel.Height = actualHeight - 22 - 31;
                            Grid.SetRow(this.MainControlPanel, 0);
                            Grid.SetRow(this.HorizontalButtonBarPanel, 1);
                        }
                        else
                        {
                            this.HorizontalButtonBarPanel.Visibility = Visibility.Collapsed;
                            this.MainControlPanel.Height = actualHeight - 22;
                            Grid.SetRow(this.MainControlPanel, 0);
                            Grid.SetRowSpan(this.MainControlPanel, 2);
                        }

                        if (!showStatusBar)
                        {
                            this.CenterStatusBarPanel.Visibility = Visibility.Collapsed;
                            // Unlike the thumbnail branch, the 31 is subtracted inline: with
                            // button mode on and no status bar, 600 - 22 - 31 - 2 = 545, and with
                            // it off, 600 - 22 - 2 = 576.
                            this.CenterDataGridPanel.Height = actualHeight - 22 - (isButtonMode ? 31 : 0) - 2;
                            Grid.SetRow(this.CenterDataGridPanel, 0);
                            Grid.SetRowSpan(this.CenterDataGridPanel, 2);
                        }
                        else
                        {
                            this.CenterStatusBarPanel.Visibility = Visibility.Visible;
                            // With the status bar shown and button mode on, 600 - 22 - 21 - 31 - 2
                            // = 524; with button mode off the result is 555.
                            this.CenterDataGridPanel.Height = actualHeight - 22 - 21 - (isButtonMode ? 31 : 0) - 2;
                            Grid.SetRow(this.CenterDataGridPanel, 0);
                            Grid.SetRow(this.CenterStatusBarPanel, 1);
                        }
                    }
                }
            }
            catch (Exception) { }
        }
    }
}
