/*
 * Builds the upload grid's right-click menu, reads text and form values from the hosting HTML
 * page, and switches the add, remove and transfer controls on and off. Menu items and the bottom
 * and right buttons lead to the same three methods: WhileFileAppend, WhileFileRemove and
 * WhileFileTransfer. So both entry points follow one path. SetCanAppend, SetCanRemove and
 * SetCanUpload reach the menu items by position in rightMouseClickMenu, so InitializeContextMenu
 * must run before any of them. GetTriggerElements walks the page DOM through
 * IterativeElementsGetMethod and GetTermElements, which append name and value pairs to one list
 * passed down the calls.
 */
#pragma warning disable 1591

namespace TeldaLin
{
    using ImageTools;
    using ImageTools.IO;
    using ImageTools.IO.Bmp;
    using ImageTools.IO.Gif;
    using ImageTools.IO.Jpeg;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net.Browser;
    using System.Runtime.CompilerServices;
    using System.Text;
    using System.Windows;
    using System.Windows.Browser;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using System.Windows.Media.Imaging;
    using global::TeldaLin.GARTEFENClasses;
    using global::TeldaLin.GARTEFENControls;
    using global::TeldaLin.Resources;

    public partial class GARTEFENUploadManagerWindow : UserControl
    {
        /// <summary>
        /// Builds three icon items and a separator, stores the menu in rightMouseClickMenu for
        /// later enable and disable calls, and attaches it to the data grid.
        /// </summary>
        private void InitializeContextMenu()
        {
            MenuItem mnuAdd = new MenuItem();
            MenuItem mnuDelete = new MenuItem();
            MenuItem mnuTransfer = new MenuItem();
            Separator separator = new Separator();
            String header = LocaleResource.MANAGER_BTN_ADD;
            // The same header format wraps each of the three localized labels, but only the add
            // label is trimmed first.
            mnuAdd.Header = string.Format(GARTEFENConstants.CONTEXT_MENU_HEADER_FORMAT, header.Trim()); ;
            mnuDelete.Header = string.Format(GARTEFENConstants.CONTEXT_MENU_HEADER_FORMAT, LocaleResource.MANAGER_BTN_REMOVE);
            mnuTransfer.Header = string.Format(GARTEFENConstants.CONTEXT_MENU_HEADER_FORMAT, LocaleResource.MANAGER_BTN_TRANSFER);
            Image imgAdd = new Image();
            Image imgDel = new Image();
            Image imgTransfer = new Image();
            imgAdd.Width = 14;
            imgDel.Width = 14;
            imgTransfer.Width = 14;
            imgAdd.Source = new BitmapImage(new Uri(GARTEFENConstants.IMAGE_PATH_ADDBUTTON_NORMAL, UriKind.Relative));
            // The delete item starts with the disabled image. SetCanRemove changes its IsEnabled
            // and visual state but never reassigns this Icon.
            imgDel.Source = new BitmapImage(new Uri(GARTEFENConstants.IMAGE_PATH_DELETEBUTTON_DISABLED, UriKind.Relative));
            imgTransfer.Source = new BitmapImage(new Uri(GARTEFENConstants.IMAGE_PATH_EXECUTEBUTTON_NORMAL, UriKind.Relative));
            mnuAdd.Icon = imgAdd;
            mnuDelete.Icon = imgDel;
            mnuTransfer.Icon = imgTransfer;
            // Each item carries its action as a GARTEFENDel in Tag, so all three items can share
            // the single RightMenu_OnClick handler.
            mnuAdd.Tag = new GARTEFENDel(WhileFileAppend);
            mnuDelete.Tag = new GARTEFENDel(WhileFileRemove);
            mnuTransfer.Tag = new GARTEFENDel(WhileFileTransfer);

            mnuAdd.Click += new RoutedEventHandler(RightMenu_OnClick);
            mnuDelete.Click += new RoutedEventHandler(RightMenu_OnClick);
            mnuTransfer.Click += new RoutedEventHandler(RightMenu_OnClick);

            // Width and font size are fixed here, while the font family follows the window's own.
            rightMouseClickMenu = new ContextMenu();
            rightMouseClickMenu.Width = 110;
            rightMouseClickMenu.FontFamily = this.FontFamily;
            rightMouseClickMenu.FontSize = 11;

            rightMouseClickMenu.VerticalContentAlignment = VerticalAlignment.Center;

            // The order of these four adds fixes the indexes that SetCanAppend, SetCanRemove and
            // SetCanUpload use: 0 is add, 1 is remove, 2 is the separator and 3 is transfer.
            // Inserting or reordering items here means changing those indexes too, or the casts to
            // MenuItem will hit the Separator.
            rightMouseClickMenu.Items.Add(mnuAdd);
            rightMouseClickMenu.Items.Add(mnuDelete);
            rightMouseClickMenu.Items.Add(separator);
            rightMouseClickMenu.Items.Add(mnuTransfer);

            // The menu is attached to the inner data grid, so right-clicks on other parts of the
            // window do not open it.
            ContextMenuService.SetContextMenu(GARTEFENUploadDataGrid.GartefenDataGrid, rightMouseClickMenu);
            
        }

        #region ContextMenuItemClick
        /// <summary>
        /// Runs whichever action InitializeContextMenu stored in the clicked item's Tag.
        /// </summary>
        private void RightMenu_OnClick(object sender, RoutedEventArgs e)
        {
            var contextMenuItem = sender as MenuItem;
            // Clicks on an item that SetCanAppend, SetCanRemove or SetCanUpload has disabled are
            // ignored here.
            if (contextMenuItem.IsEnabled)
            {
                // Tag must hold a GARTEFENDel; only the items built in initRightClickContextMenu
                // have this handler attached.
                GARTEFENDel contextMenuDel = (GARTEFENDel)contextMenuItem.Tag;
                contextMenuDel();
            }
        }
        #endregion


      #region HTMLElementReadMethod
        /// <summary>
        /// Fetches text from path synchronously and joins its non-blank lines with a blank line
        /// between them. For example, "a\n\nb" splits into three parts: "a" gets two newlines, the
        /// empty part is skipped, and "b" is the last part, so it is added bare, giving "a", a
        /// blank line, then "b". On any failure the text built so far is returned, which is empty
        /// if the fetch itself threw.
        /// </summary>
        private string GetHtmlRawText(string path)
        {
            StringBuilder returnValue = new StringBuilder();
            try
            {
                path = path.Trim();
                string htmlRaw = GARTEFENConfigUtil.getTextWithSynchronousWebClient(path);

                // Both Replace calls act on the whole text, so every occurrence of the closing
                // quote-and-bracket pair is removed, not only the one in the meta tag.
                htmlRaw = htmlRaw.Replace("<meta name=\"download filename\" content=\"", "").Replace("\">", "");

                string[] splited = htmlRaw.Split('\n');

                int index = 0;
                foreach (var item in splited)
                {
                    index++;

                    if (string.Empty == item.Trim())
                        continue;


                    // index counts blank lines too, so this test compares against the raw split
                    // length. If the text ends with "\n", the final part is blank and skipped, and
                    // the last real line keeps its two trailing newlines, e.g. "a\n" gives "a"
                    // plus two newlines.
                    if (index == splited.Length)
                    {
                        returnValue.Append(item);
                        continue;
                    }
                    returnValue.Append(item + System.Environment.NewLine + System.Environment.NewLine);

                }

            }
            catch (Exception e)
            {

                // The error is not reported here directly. It is queued with BeginInvoke so that
                // FireOnErrorEvent runs on the UI thread.
                GARTEFENCustomEventArgs arg = new GARTEFENCustomEventArgs();
                arg.Ex = e;
                arg.Mwin = this;
                Dispatcher.BeginInvoke(arg.UploadFailedMethod);
            }

            return returnValue.ToString();

        }

        /// <summary>
        /// Carries a failure of GetHtmlRawText to the UI thread, where it is reported through the
        /// window's error event.
        /// </summary>
        private class GARTEFENCustomEventArgs
        {
            public Exception Ex;
            public GARTEFENUploadManagerWindow Mwin;

            /// <summary>
            /// Reports the failure under the method name "GetHtmlRawText" with the caught
            /// exception's message and stack trace.
            /// </summary>
            public void UploadFailedMethod()
            {
                Mwin.FireOnErrorEvent("GetHtmlRawText", Ex.Message, Ex.StackTrace);
            }
        }

        /// <summary>
        /// Takes the host content height, or the plugin element's offsetHeight when that height is
        /// still 0, and subtracts the button panel allowance. For example, a height of 600 gives
        /// 547 when the panel is at the bottom and 578 otherwise. The result goes into
        /// leftPanelWidth.
        /// </summary>
        private void CalculateScreenSize()
        {
            double currentWindowHeight;

            // ActualHeight can be 0 before layout has run, so the browser's own measurement of the
            // plugin element is read instead.
            if (Application.Current.Host.Content.ActualHeight == 0)
            {
                var element = HtmlPage.Document.GetElementById(HtmlPage.Plugin.Id);
                currentWindowHeight = (double)element.GetProperty("offsetHeight");
            }
            else
            {
                currentWindowHeight = Application.Current.Host.Content.ActualHeight;

            }


            // The bottom panel takes 53 from the height, and any other position takes 22.
            if (buttonPanelPosition.Equals(GARTEFENConstants.UPLOAD_MANAGER_BUTTON_PANEL_BOTTOM))
            {
                leftPanelWidth = currentWindowHeight - 53;
            }
            else
            {
                leftPanelWidth = currentWindowHeight - 22;
            }




        }


        /// <summary>
        /// Collects name and value pairs from the hosting page. When enableAutoIncludeFormItem is set, every input, select
        /// and textarea on the page is read. Otherwise only the elements inside buttons whose id is
        /// listed in formIDList are read.
        /// </summary>
        private List<CustomFormItem> GetTriggerElements()
        {
            List<CustomFormItem> returnvalue = new List<CustomFormItem>();
            #region init variable

            HtmlElement targetElement;
            #endregion

            // In auto mode every input, select and textarea on the page is read, whether or not it
            // sits in a form or button. The returned list is grouped by tag in that order.
            if (enableAutoIncludeFormItem)
            {
                ScriptObjectCollection coll = HtmlPage.Document.GetElementsByTagName("input".ToLower());
                if ((coll != null) && (coll.Count > 0))
                {
                    //inputをループする
                    for (int i = 0; i < coll.Count; i++)
                    {
                        targetElement = (HtmlElement)coll[i];
                        GetTermElements(targetElement, returnvalue);
                    }
                }

                coll = HtmlPage.Document.GetElementsByTagName("select".ToLower());
                if ((coll != null) && (coll.Count > 0))
                {
                    //selectループする
                    for (int i = 0; i < coll.Count; i++)
                    {
                        targetElement = (HtmlElement)coll[i];
                        GetTermElements(targetElement, returnvalue);
                    }
                }

                coll = HtmlPage.Document.GetElementsByTagName("textarea".ToLower());
                if ((coll != null) && (coll.Count > 0))
                {
                    //textareaループする
                    for (int i = 0; i < coll.Count; i++)
                    {
                        targetElement = (HtmlElement)coll[i];
                        GetTermElements(targetElement, returnvalue);
                    }
                }
            }
            else
            {
                // A button whose id appears twice in formIDList is walked twice, and its values are added
                // twice.
                for (int i = 0; i < formIDList.Count; i++)
                {

                    // The page's button collection is fetched again for each id in formIDList.
                    var collection = HtmlPage.Document.GetElementsByTagName("button");
                    if ((collection != null) && (collection.Count > 0))
                    {
                        for (int j = 0; j < collection.Count; j++)
                        {
                            HtmlElement TriggerElement = (HtmlElement)collection[j];
                            // The id comparison is an exact, case-sensitive string match. Every
                            // button that matches is walked, not just the first.
                            if (formIDList[i].Equals(((ScriptObject)TriggerElement).GetProperty("id").ToString()))
                            {
                                // Descends through the matching button to its leaf elements,
                                // adding their values to the same returnvalue list.
                                IterativeElementsGetMethod(TriggerElement, returnvalue);
                            }
                        }
                    }

                }




            }

            return returnvalue;


        }

        /// <summary>
        /// Recursively sends leaf elements, those with no children, to GetTermElements. A SELECT
        /// with children is handed over whole, so its OPTION children are never visited as leaves.
        /// An element whose Children is null adds nothing.
        /// </summary>
        private void IterativeElementsGetMethod(HtmlElement targetElement, IList<CustomFormItem> Collection)
        {
            var children = targetElement.Children;
            if (children != null)
            {
                if (children.Count > 0)
                {
                    if (targetElement.TagName.ToUpper().Equals("SELECT"))
                    {
                        GetTermElements(targetElement, Collection);
                        return;
                    }

                    for (int i = 0; i < children.Count; i++)
                    {
                        HtmlElement ChildElement = (HtmlElement)children[i];
                        IterativeElementsGetMethod(ChildElement, Collection);
                    }

                }
                else
                {
                    GetTermElements(targetElement, Collection);
                }
            }
        }

        /// <summary>
        /// Turns one element into zero or more CustomFormItem entries keyed by its name. Checked
        /// checkboxes and radios add one entry. Other inputs and textareas add one when their value
        /// is non-empty. A select adds one entry per selected option. Any other tag adds nothing.
        /// </summary>
        private void GetTermElements(HtmlElement term, IList<CustomFormItem> Collection)
        {
            string TagName = term.TagName.ToUpper();
            if (TagName.Equals("INPUT"))
            {
                #region GetInputValues
                // The type is upper-cased, so "checkbox" and "CheckBox" both match.
                string inputType = ((ScriptObject)term).GetProperty("type").ToString().ToUpper();


                if (inputType.Equals("CHECKBOX"))
                {
                    // The checked property is read as a string and parsed with Convert.ToBoolean,
                    // which accepts "true" and "True".
                    if (Convert.ToBoolean(((ScriptObject)term).GetProperty("checked").ToString()))
                    {
                        CustomFormItem checkContent = new CustomFormItem();
                        checkContent.FormKey = ((ScriptObject)term).GetProperty("name").ToString();
                        checkContent.FormValue = ((ScriptObject)term).GetProperty("value").ToString();
                        Collection.Add(checkContent);
                    }

                }
                else if (inputType.Equals("RADIO"))
                {
                    if (Convert.ToBoolean(((ScriptObject)term).GetProperty("checked").ToString()))
                    {
                        CustomFormItem radioContent = new CustomFormItem();
                        radioContent.FormKey = ((ScriptObject)term).GetProperty("name").ToString();
                        radioContent.FormValue = ((ScriptObject)term).GetProperty("value").ToString();
                        Collection.Add(radioContent);
                    }
                }
                else
                {
                    // Any input type other than checkbox and radio, such as text, hidden or
                    // submit, is included whenever its value is non-empty.
                    if (!string.IsNullOrEmpty(((ScriptObject)term).GetProperty("value").ToString()))
                    {
                        CustomFormItem txtContent = new CustomFormItem();
                        txtContent.FormKey = ((ScriptObject)term).GetProperty("name").ToString();
                        txtContent.FormValue = ((ScriptObject)term).GetProperty("value").ToString();
                        Collection.Add(txtContent);
                    }
                }
                #endregion


            }

            // The three tag checks are separate ifs, but a tag name matches at most one of them,
            // so only one branch runs.
            if (TagName.Equals("SELECT"))
            {
                var children = term.Children;
                // One item is added for each selected option, with the select's name as key and
                // the option's value.
                foreach (HtmlElement item in children)
                {
                    if (item.TagName.Equals("OPTION") && Convert.ToBoolean(((ScriptObject)item).GetProperty("selected").ToString()))
                    {
                        CustomFormItem selectContent = new CustomFormItem();
                        selectContent.FormKey = ((ScriptObject)term).GetProperty("name").ToString();
                        selectContent.FormValue = ((ScriptObject)item).GetProperty("value").ToString();
                        Collection.Add(selectContent);
                    }
                }
            }

            if (TagName.Equals("TEXTAREA"))
            {
                if (!string.IsNullOrEmpty(((ScriptObject)term).GetProperty("value").ToString()))
                {
                    CustomFormItem textAreaContent = new CustomFormItem();
                    textAreaContent.FormKey = ((ScriptObject)term).GetProperty("name").ToString();
                    textAreaContent.FormValue = ((ScriptObject)term).GetProperty("value").ToString();
                    Collection.Add(textAreaContent);
                }
            }
        }

        #endregion

        #region RemoveEvent
        /// <summary>
        /// The bottom and right add buttons take the same path as the context menu's add item.
        /// </summary>
        private void btnFileAppend_Click(object sender, RoutedEventArgs e)
        {
            WhileFileAppend();
        }

        /// <summary>
        /// The bottom and right delete buttons take the same path as the context menu's remove
        /// item.
        /// </summary>
        private void btnFileDelete_Click(object sender, RoutedEventArgs e)
        {
            WhileFileRemove();
        }

        /// <summary>
        /// Removes every selected file from gartefenDataUploadItem. Matching entries in customFormItems are not removed; their
        /// FormKey is blanked instead, which keeps customFormItems's count and order unchanged.
        /// </summary>
        private void WhileFileRemove()
        {
            var len = GARTEFENUploadDataGrid.GartefenDataGrid.SelectedItems.Count;
            // Indexes run from the end of SelectedItems, so earlier indexes stay valid if removing
            // an item from gartefenDataUploadItem also drops it from the selection.
            for (; len > 0; )
            {
                // Every selected item is assumed to be a GARTEFENFileItem, since the cast is
                // direct.
                GARTEFENFileItem dxwd = (GARTEFENFileItem)GARTEFENUploadDataGrid.GartefenDataGrid.SelectedItems[len - 1];

                for (int i = 0; i < customFormItems.Count; i++)
                {
                    // Every form item whose value equals this file's UploadedID is blanked, so one
                    // file can clear several entries.
                    if (!dxwd.UploadedID.Equals(customFormItems.ElementAt(i).FormValue))
                    {
                        continue;
                    }

                    customFormItems.ElementAt(i).FormKey = string.Empty;
                }

                gartefenDataUploadItem.Remove(dxwd);
                // Totals are recomputed after each single removal, so this runs once per selected
                // file.
                RefreshTotalFileCountAndSize();
                len = len - 1;

            }
        }
        #endregion

        #region FormControl
        /// <summary>
        /// Syncs three controls with result: menu item 1 (enabled flag and visual state), both
        /// delete buttons' IsEnabled, and their foreground brushes.
        /// </summary>
        private void SetCanRemove(bool result)
        {
            if (result)
            {
                ((MenuItem)rightMouseClickMenu.Items[1]).IsEnabled = true;
                VisualStateManager.GoToState((MenuItem)rightMouseClickMenu.Items[1], "EnableDelete", true);
            }
            else
            {
                ((MenuItem)rightMouseClickMenu.Items[1]).IsEnabled = false;
                VisualStateManager.GoToState((MenuItem)rightMouseClickMenu.Items[1], "DisableDelete", true);
            }

            // Both buttons share one flag, so the bottom and right delete buttons are never out of
            // step.
            btnBottomFileDelete.IsEnabled = result;
            btnRightFileDelete.IsEnabled = result;

            if (result)
            {
                btnRightFileDelete.Foreground = GARTEFENConfigUtil.ConvertStringToSolidColorBrush(GARTEFENConstants.BUTTON_FOREGROUND_NORMAL);
                btnBottomFileDelete.Foreground = GARTEFENConfigUtil.ConvertStringToSolidColorBrush(GARTEFENConstants.BUTTON_FOREGROUND_NORMAL);
            }
            else
            {
                btnRightFileDelete.Foreground = GARTEFENConfigUtil.ConvertStringToSolidColorBrush(GARTEFENConstants.BUTTON_FOREGROUND_DISABLED);
                btnBottomFileDelete.Foreground = GARTEFENConfigUtil.ConvertStringToSolidColorBrush(GARTEFENConstants.BUTTON_FOREGROUND_DISABLED);
            }




        }

        /// <summary>
        /// Same pattern as SetCanRemove for the transfer controls at menu index 3. The right
        /// button's IsEnabled is set in each branch, and the bottom button's afterwards from
        /// result.
        /// </summary>
        private void SetCanUpload(bool result)
        {

            if (result)
            {
                btnRightFileUpload.IsEnabled = true;
                ((MenuItem)rightMouseClickMenu.Items[3]).IsEnabled = true;
                btnRightFileUpload.Foreground = GARTEFENConfigUtil.ConvertStringToSolidColorBrush(GARTEFENConstants.BUTTON_FOREGROUND_NORMAL);
                btnBottomFileUpload.Foreground = GARTEFENConfigUtil.ConvertStringToSolidColorBrush(GARTEFENConstants.BUTTON_FOREGROUND_NORMAL);
                VisualStateManager.GoToState((MenuItem)rightMouseClickMenu.Items[3], "EnableUpload", true);
            }
            else
            {
                btnRightFileUpload.IsEnabled = false;
                ((MenuItem)rightMouseClickMenu.Items[3]).IsEnabled = false;
                btnRightFileUpload.Foreground = GARTEFENConfigUtil.ConvertStringToSolidColorBrush(GARTEFENConstants.BUTTON_FOREGROUND_DISABLED);
                btnBottomFileUpload.Foreground = GARTEFENConfigUtil.ConvertStringToSolidColorBrush(GARTEFENConstants.BUTTON_FOREGROUND_DISABLED);
                VisualStateManager.GoToState((MenuItem)rightMouseClickMenu.Items[3], "DisableUpload", true);
            }


            btnBottomFileUpload.IsEnabled = result;
        }

        /// <summary>
        /// Same pattern as SetCanRemove for the add controls at menu index 0 and both append
        /// buttons.
        /// </summary>
        private void SetCanAppend(bool result)
        {
            if (result)
            {
                ((MenuItem)rightMouseClickMenu.Items[0]).IsEnabled = true;
                VisualStateManager.GoToState((MenuItem)rightMouseClickMenu.Items[0], "EnableAdd", true);
                btnRightFileAppend.Foreground = GARTEFENConfigUtil.ConvertStringToSolidColorBrush(GARTEFENConstants.BUTTON_FOREGROUND_NORMAL);
                btnBottomFileAppend.Foreground = GARTEFENConfigUtil.ConvertStringToSolidColorBrush(GARTEFENConstants.BUTTON_FOREGROUND_NORMAL);

            }
            else
            {
                ((MenuItem)rightMouseClickMenu.Items[0]).IsEnabled = false;
                VisualStateManager.GoToState((MenuItem)rightMouseClickMenu.Items[0], "DisableAdd", true);
                btnRightFileAppend.Foreground = GARTEFENConfigUtil.ConvertStringToSolidColorBrush(GARTEFENConstants.BUTTON_FOREGROUND_DISABLED);
                btnBottomFileAppend.Foreground = GARTEFENConfigUtil.ConvertStringToSolidColorBrush(GARTEFENConstants.BUTTON_FOREGROUND_DISABLED);

            }

            btnBottomFileAppend.IsEnabled = result;
            btnRightFileAppend.IsEnabled = result;


        }
        #endregion

        #region DataGridControl
        /// <summary>
        /// The colour string is turned into a brush by ConvertStringToSolidColorBrush and applied
        /// to the data grid's background only.
        /// </summary>
        private void ManageWindowBgColor(string color)
        {
            GARTEFENUploadDataGrid.GartefenDataGrid.Background = GARTEFENConfigUtil.ConvertStringToSolidColorBrush(color);
        }

        /// <summary>
        /// Sets the data grid's text colour from the same kind of colour string as
        /// ManageWindowBgColor.
        /// </summary>
        private void ManageWindowTextColor(string color)
        {
            GARTEFENUploadDataGrid.GartefenDataGrid.Foreground = GARTEFENConfigUtil.ConvertStringToSolidColorBrush(color);
        }


        /// <summary>
        /// The transfer buttons take the same path as the context menu's transfer item.
        /// </summary>
        private void btnFileUpload_Click(object sender, RoutedEventArgs e)
        {
            WhileFileTransfer();
        }

        /// <summary>
        /// Starts no upload itself. It only raises the transfer-click event for whatever handles
        /// it.
        /// </summary>
        private void WhileFileTransfer()
        {
            FireOnClickTransferButtonEvent();
        }


        #endregion

    }
}
