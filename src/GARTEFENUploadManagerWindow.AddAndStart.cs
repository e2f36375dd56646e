using System;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using TeldaLin.GARTEFENClasses;
using TeldaLin.Resources;

namespace TeldaLin
{
    public partial class GARTEFENUploadManagerWindow : UserControl
    {
        #region Private Methods
        /// <summary>
        /// Both counters cover every item in gartefenDataUploadItem, whatever its FileItemType: totalFileSizeValue gets the summed
        /// FileSize and totalFileCountValue gets the item count.
        /// </summary>
        private void RefreshTotalFileCountAndSize()
        {
            double TotalFileSize = 0.0;
            foreach (GARTEFENFileItem oItem in gartefenDataUploadItem)
                TotalFileSize += oItem.FileSize;
            totalFileSizeValue.Value = TotalFileSize;
            totalFileCountValue.Value = gartefenDataUploadItem.Count;
        }

        /// <summary>
        /// Method for Button Event handler - GARTEFENUploadMulitFile(OpenFile)
        /// </summary>
        private void WhileFileAppend()
        {
            //Upload Data adding
            if (!canAddFile)
                return;

            try
            {
                // The filter string is rebuilt from the resource only while resetFilterToDefault is set, so later
                // dialogs reuse the text already in currentIncludeExtension.
                if (resetFilterToDefault)
                {
                    resetFilterToDefault = false;
                    currentIncludeExtension.Clear();
                    currentIncludeExtension.Append(LocaleResource.DEXTUPLOAD_FILEFILTER);
                }

                #region Version 1 - File open
                OpenFileDialog FileDialog = new OpenFileDialog();
                FileDialog.Multiselect = true;

                //Specify File Filter
                FileDialog.Filter = currentIncludeExtension.ToString();
                
                FileDialog.FilterIndex = 1;

                // ShowDialog returns a nullable bool, and both false and null (cancel or close)
                // count as no selection here.
                if (Convert.ToBoolean(FileDialog.ShowDialog()))
                {
                    // Files chosen here skip FilterFileItem, because the dialog filter already
                    // limits what can be picked. Only the drag-and-drop path checks extensions
                    // again.
                    foreach (FileInfo oFile in FileDialog.Files)
                    {
                        //进行限制判断
                        if (!CheckLimitAboutUploadItem(oFile))
                            return;

                        //新增更新列表
                        GARTEFENFileItem oItem = new GARTEFENFileItem();
                        oItem.FileItemType = GARTEFENConstants.TYPEKEY_FILEITEMS;
                        // The post-increment gives this item the current nextFileItemKey and moves nextFileItemKey on, so
                        // each added item gets a different Key.
                        oItem.Key = nextFileItemKey++;
                        oItem.UploadedID = string.Empty;
                        oItem.DownloadURL = string.Empty;

                        //初始化File Para
                        oItem.FileName = oFile.Name;
                        oItem.FileSize = oFile.Length;
                        oItem.UploadStream = oFile.OpenRead();
                        oItem.DownloadStream = null;
                        oItem.TransferedSize = 0;
                        oItem.FileUploadStatus = TeldaLin.GARTEFENClasses.GARTEFENConstants.FileUploadStatus.UP_READY;
                        oItem.FileDownloadStatus = TeldaLin.GARTEFENClasses.GARTEFENConstants.FileDownloadStatus.DOWN_UNCHECKEDREADY;
                        oItem.IsCheckedMultiDownloadItem = false;
                        oItem.ToolTipFileName = string.Empty;
                        oItem["FileName"] = oFile.Name;
                        // The "#,0" format adds group separators, so 1234567 is shown as
                        // "1,234,567", and 5 as "5".
                        oItem["FileSize"] = string.Format("{0:#,0}", oFile.Length);

                        // The item is added to gartefenDataUploadItem before the totals are refreshed, so the counters
                        // include it.
                        gartefenDataUploadItem.Add(oItem);

                        //Multi Upload Progress Bar refresh action
                        RefreshTotalFileCountAndSize();
                    }
                }
                #endregion
            }
            catch (Exception ex)
            {
                // Items added before the exception stay in gartefenDataUploadItem.
                FireOnErrorEvent("GARTEFENUploadManagerWindow.XAML.CS - GARTEFENSelectOpenFile()", ex.Message, ex.StackTrace);
            }
        }

        /// <summary>
        /// Check whether the file can be uploaded or not.
        /// This function check whether the extension of the selected file os in the upload file filter.
        /// If it is false, the function will call FireOnErrorEvent method with warning message.
        /// </summary>
        /// <param name="oFile">Selected file information for uploading</param>
        /// <returns>true: this file can be uploaded. false:there is a problem.</returns>
        private bool FilterFileItem(FileInfo oFile)
        {
            bool IsAddableItem = true;

            try
            {
                string sTempExtension = Path.GetExtension(oFile.Name);

                //Filtering Item with FileFilter
                if (string.IsNullOrEmpty(currentIncludeExtension.ToString()))
                    IsAddableItem = true;
                else if (currentIncludeExtension.ToString().Contains("*.*"))
                    IsAddableItem = true;
                else if (currentIncludeExtension.ToString().Contains("<unreadable>") || !currentIncludeExtension.ToString().ToLower().Contains(sTempExtension.ToLower()))
                {
                    string WarningMessage = string.Format(LocaleResource.MANAGER_ERR_FILEFILTER, sTempExtension);
                    FireOnErrorEvent(LocaleResource.MANAGER_TITLE_IMITATION, WarningMessage, string.Empty);
                    IsAddableItem = false;
                }
                else
                    IsAddableItem = true;
            }
            catch (Exception ex)
            {
                FireOnErrorEvent(LocaleResource.MANAGER_CAP_EXCEPTION, ex.Message, string.Empty);
                IsAddableItem = false;
            }

            return IsAddableItem;
        }

        /// <summary>
        /// 입력된 파일에 대해서 다음단계의 처리 진행여부를 결정하는 메소드
        /// </summary>
        /// <param name="fileInformation"></param>
        /// <returns></returns>
        private bool CheckLimitAboutUploadItem(FileInfo fileInformation)
        {
            bool IsAddableItem = true;

            try
            {
                //[CHECK 1] 업로드 갯수
                if (maxFileCount <= gartefenDataUploadItem.Count)
                {
                    IsAddableItem = false;

                    string WarningMessage = string.Format(LocaleResource.MANAGER_ERR_MAXCOUNT, maxFileCount);
                    FireOnErrorEvent(LocaleResource.MANAGER_TITLE_PROHIBITED, WarningMessage, string.Empty);
                    return IsAddableItem;
                }

                //[CHECK 2] 업로드 파일 제한
                string sTempExtension = string.Empty;
                if (fileInformation.Name.IndexOf(".") > 0 || fileInformation.Name.LastIndexOf(".") < fileInformation.Name.Length)
                {
                    try
                    {
                        // This takes the text after the last dot, lower-cased and without the dot,
                        // so "a.b.EXE" gives "exe". Entries in lstExcludeExtension must be lower case and have no
                        // dot, because Equals compares them exactly.
                        sTempExtension = fileInformation.Name.ToLower().Substring(fileInformation.Name.LastIndexOf(".") + 1, fileInformation.Name.Length - fileInformation.Name.LastIndexOf(".") - 1);
                    }
                    catch (Exception ex)
                    {
                        FireOnErrorEvent(LocaleResource.MANAGER_CAP_EXCEPTION, ex.Message, ex.StackTrace);
                        IsAddableItem = false;
                        return IsAddableItem;
                    }

                    foreach (string sTemp in lstExcludeExtension)
                    {
                        if (sTempExtension.Equals(sTemp))
                        {
                            IsAddableItem = false;

                            string WarningMessage = string.Format(LocaleResource.MANAGER_ERR_RFILTER, fileInformation.Name);
                            FireOnErrorEvent(LocaleResource.MANAGER_TITLE_PROHIBITED, WarningMessage, string.Empty);
                            return IsAddableItem;
                        }
                    }
                }

                //[CHECK 3] 개별 파일 업로드 사이즈 제한
                if (maxSingleFileSize < fileInformation.Length)
                {
                    IsAddableItem = false;

                    string WarningMessage = string.Format(LocaleResource.MANAGER_ERR_MAXSIZE, maxSingleFileSize, fileInformation.Name);
                    FireOnErrorEvent(LocaleResource.MANAGER_TITLE_EXCEEDED, WarningMessage, string.Empty);
                    return IsAddableItem;
                }

                //[CHECK 4] 총 업로드 파일 사이즈 제한
                double TotalUploadFileSize = 0.0;
                // Only upload items count towards the total, and the size is read from their open
                // UploadStream rather than FileSize.
                foreach (GARTEFENFileItem oTempItem in gartefenDataUploadItem)
                {
                    if (oTempItem.FileItemType == GARTEFENConstants.TYPEKEY_FILEITEMS)
                        TotalUploadFileSize += oTempItem.UploadStream.Length;
                }

                // The new file is added to the running total before the comparison. With maxTotalFileSize = 100
                // MB and 70 MB already queued, a 40 MB file gives 110 MB and is refused, while a
                // 30 MB file gives exactly 100 MB and passes.
                if (maxTotalFileSize < TotalUploadFileSize + fileInformation.Length)
                {
                    IsAddableItem = false;

                    string WarningMessage = string.Format(LocaleResource.MANAGER_ERR_MAXTOTALSIZE, maxTotalFileSize);
                    FireOnErrorEvent(LocaleResource.MANAGER_TITLE_EXCEEDED, WarningMessage, string.Empty);
                    return IsAddableItem;
                }
            }
            catch (Exception ex)
            {
                FireOnErrorEvent(LocaleResource.MANAGER_CAP_EXCEPTION, ex.Message, string.Empty);
                IsAddableItem = false;
            }

            return IsAddableItem;
        }

        private class OpenPacketSender
        {
            public GARTEFENUploadManagerWindow Mwin;
            public GARTEFENMessagePacket openPacket;

            public void SendOpenPacket()
            {
                Mwin.gartefenLocalMessenger.SendMessagePacket(openPacket);
            }
        }

        /// <summary>
        /// Drop
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UploadManagerRoot_Drop(object sender, System.Windows.DragEventArgs e)
        {
            if (!canAddFile)
                return;

            var data = e.Data;
            // Drops that carry no file list are ignored.
            if (data.GetDataPresent(DataFormats.FileDrop))
            {
                var files = data.GetData(DataFormats.FileDrop) as FileInfo[];
                foreach (var file in files)
                {
                    // Dropped files bypass the dialog filter, so the extension is checked here
                    // first and then the limits.
                    if (!FilterFileItem(file))
                        return;

                    if (!CheckLimitAboutUploadItem(file))
                        return;

                    TeldaLin.GARTEFENClasses.GARTEFENFileItem oItem = new TeldaLin.GARTEFENClasses.GARTEFENFileItem();
                    oItem.FileItemType = GARTEFENConstants.TYPEKEY_FILEITEMS;
                    oItem.Key = nextFileItemKey++;
                    oItem.UploadedID = string.Empty;
                    oItem.DownloadURL = string.Empty;
                    oItem.FileName = file.Name;
                    oItem.FileSize = file.Length;
                    oItem.UploadStream = file.OpenRead();
                    oItem.DownloadStream = null;
                    oItem.TransferedSize = 0;
                    oItem.FileUploadStatus = TeldaLin.GARTEFENClasses.GARTEFENConstants.FileUploadStatus.UP_READY;
                    oItem.FileDownloadStatus = TeldaLin.GARTEFENClasses.GARTEFENConstants.FileDownloadStatus.DOWN_UNCHECKEDREADY;
                    oItem.IsCheckedMultiDownloadItem = false;
                    oItem.ToolTipFileName = string.Empty;
                    oItem["FileName"] = file.Name;
                    oItem["FileSize"] = string.Format("{0:#,0}", file.Length);

                    gartefenDataUploadItem.Add(oItem);

                    //Multi Upload Progress Bar refresh action
                    RefreshTotalFileCountAndSize();
                }
            }
        }
        #endregion

        /// <summary>
        /// Clears the upload state, then marks every upload item UP_READY and sums its stream
        /// length into uploadTotalFileSize.
        /// </summary>
        private void RunUploadMethod(bool IsPutMode)
        {
            _isTransferringFileItem = true;
            responseData.Clear();
            pendingWriteBytes = null;
            transferredTotalFileSize = 0.0;
            uploadTotalFileSize = 0.0;
            currentUploadIndex = 0;
            int SelectedItemCount = 0;
            _isCanceled = false;
            // putUploadFileNames is refilled only when IsPutMode is true. Otherwise it stays empty after this
            // clear.
            putUploadFileNames.Clear();
            for (int ItemIndex = 0; ItemIndex < gartefenDataUploadItem.Count; ItemIndex++)
            {
                GARTEFENFileItem TempCheckItem = gartefenDataUploadItem.GetItemAt(ItemIndex);

                if (TempCheckItem.FileItemType != GARTEFENConstants.TYPEKEY_FILEITEMS)
                    continue;

                SelectedItemCount++;
                uploadTotalFileSize += TempCheckItem.UploadStream.Length;
                TempCheckItem.FileUploadStatus = TeldaLin.GARTEFENClasses.GARTEFENConstants.FileUploadStatus.UP_READY;

                if (IsPutMode)
                    putUploadFileNames.Add(TempCheckItem.FileName);
            }

            // The "no file" error is raised only when there is no upload item and customFormItems is also
            // empty.
            if ((SelectedItemCount == 0) && (customFormItems.Count == 0))
            {
                Dispatcher.BeginInvoke(new Action(FinishWithNoFile));

                string sMessage = LocaleResource.MANAGER_ERR_NOFILE;
                FireOnErrorEvent(LocaleResource.MANAGER_TITLE_NOSELECTION, sMessage, string.Empty);
                return;
            }

            // Outside PUT mode no open packet is built, and control passes to PostGARTEFENUpload.
            if (!IsPutMode)
            {
                PostGARTEFENUpload();
                return;
            }

            OpenPacketSender uploadOpening = new OpenPacketSender();
            uploadOpening.Mwin = this;
            OpenFileUploadPacket openUploadContentPacket = new OpenFileUploadPacket();
            openUploadContentPacket.UploadTotalFileCount = SelectedItemCount;
            openUploadContentPacket.UploadTotalFileSize = uploadTotalFileSize;
            // The packet reports the upload item count and byte total gathered in the loop above.
            uploadOpening.openPacket = gartefenLocalMessenger.CreateMessagePacket(MESSAGE_TYPE.OPEN_UPLOAD_LIST_ITEM, TeldaLin.GARTEFENClasses.GARTEFENConfigUtil.ObjectToString<OpenFileUploadPacket>(openUploadContentPacket));
            // The send goes through BeginInvoke, so it runs after this method returns, after PutNextReadyFile()
            // has been called.
            Dispatcher.BeginInvoke(new Action(uploadOpening.SendOpenPacket));
            PutNextReadyFile();
        }
    }
}
