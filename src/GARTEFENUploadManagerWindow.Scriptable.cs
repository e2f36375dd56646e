/*
 * Exposes the upload manager control to page script through ScriptableMember aliases, so script
 * can configure it and read results back. Setters store settings in fields shared with the rest of
 * the partial class, such as the upload URL, size and count limits, PUT flags, custom form items,
 * HTTP headers and the file filter. Several setters also push the change straight into the UI
 * through OnSizeChanged, SetCanAppend, SetCanRemove, SetCanUpload or the colour helpers. Limit
 * setters clamp out-of-range input and report it through FireOnErrorEvent. AddUploadedFile
 * registers a file already on the server as a grid row plus a matching form item, then refreshes
 * the totals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Browser;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Browser;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using TeldaLin.GARTEFENClasses;
using EncryptedStrings = TeldaLin.GARTEFENClasses.EncodedStrings;
using TeldaLin.Resources;

namespace TeldaLin {
    public partial class GARTEFENUploadManagerWindow : UserControl {
        /// <summary>
        /// Write-only: script can set the target, but no getter exposes uploadURL back.
        /// </summary>
        [ScriptableMember(ScriptAlias = "UploadURL")]
        public string UploadURL {
            set {
                uploadURL = value;
            }
        }

        [ScriptableMember(ScriptAlias = "ResponseData")]
        public string ResponseData {
            get {
                // Returns the text form of responseData at the moment of the call.
                return responseData.ToString();
            }
        }

        [ScriptableMember(ScriptAlias = "EnableAutoIncludeFormItem")]
        public bool EnableAutoIncludeFormItem {
            set {
                enableAutoIncludeFormItem = value;
            }
        }

        /// <summary>
        /// Records the ID only when some element in the document collection named by
        /// EncryptedStrings.Get(12018) has a matching Get(12030) property. An empty ID or an empty
        /// collection returns early with no change. The loop does not stop at the first match, so
        /// each matching element adds the ID once more to formIDList.
        /// </summary>
        [ScriptableMember(ScriptAlias = "AddFormID")]
        public void AddFormID(string szTargetFormID) {
            if (string.IsNullOrEmpty(szTargetFormID)) {
                return;
            }

            ScriptObjectCollection formElements = HtmlPage.Document.GetElementsByTagName(EncryptedStrings.Get(12018));
            if (formElements == null || formElements.Count <= 0) {
                return;
            }

            for (int index = 0; index < formElements.Count; index++) {
                HtmlElement formElement = (HtmlElement)formElements[index];
                if (szTargetFormID.Equals(formElement.GetProperty(EncryptedStrings.Get(12030)).ToString())) {
                    formIDList.Add(szTargetFormID);
                }
            }
        }

        /// <summary>
        /// Key must be non-empty, but Value is stored as given, even if null or empty. Entries are
        /// appended without checking for an existing key, so repeated calls with one key produce
        /// several entries, and RemoveFormItem deletes them all together.
        /// </summary>
        [ScriptableMember(ScriptAlias = "AddFormItem")]
        public void AddFormItem(string Key, string Value) {
            if (string.IsNullOrEmpty(Key)) {
                return;
            }

            CustomFormItem formItem = new CustomFormItem();
            formItem.FormKey = Key;
            formItem.FormValue = Value;
            customFormItems.Add(formItem);
        }

        [ScriptableMember(ScriptAlias = "RemoveFormItem")]
        public void RemoveFormItem(string Key) {
            if (string.IsNullOrEmpty(Key)) {
                return;
            }

            // Walking backwards keeps RemoveAt from shifting entries not yet visited. For keys [a,
            // b, a] and Key a: index 3 removes position 2, index 2 keeps b, and index 1 removes
            // position 0, leaving [b].
            for (int index = customFormItems.Count; index > 0; index--) {
                CustomFormItem formItem = customFormItems.ElementAt(index - 1);
                if (formItem.FormKey.Equals(Key)) {
                    customFormItems.RemoveAt(index - 1);
                }
            }
        }

        [ScriptableMember(ScriptAlias = "AddHttpHeader")]
        public void AddHttpHeader(string reqHeader, string reqHeaderValue) {
            // Both name and value must be non-empty. The first value added for a name stays, and
            // later calls with the same name are ignored rather than replacing it.
            if (string.IsNullOrEmpty(reqHeader) || string.IsNullOrEmpty(reqHeaderValue)) {
                return;
            }

            if (!httpHeaders.ContainsKey(reqHeader)) {
                httpHeaders.Add(reqHeader, reqHeaderValue);
            }
        }

        [ScriptableMember(ScriptAlias = "MaxFileCount")]
        public long MaxFileCount {
            get {
                return maxFileCount;
            }
            set {
                // Accepts 0 to 512 inclusive. Anything else fires an error with Get(12038) and
                // falls back to 512 rather than keeping the previous value, so setting 600 or -1
                // both leave MaxFileCount at 512.
                if (0L > value || 512L < value) {
                    string errorMessage = LocaleResource.MANAGER_ERR_SETMAXCOUNT;
                    FireOnErrorEvent(EncryptedStrings.Get(12038), errorMessage, string.Empty);
                    maxFileCount = 512L;
                    return;
                }

                maxFileCount = value;
            }
        }

        [ScriptableMember(ScriptAlias = "MaxFileSize")]
        public double MaxFileSize {
            get {
                return maxSingleFileSize;
            }
            set {
                // Follows the MaxFileCount pattern with a range of 0 to 2145386496 inclusive. An
                // out-of-range value such as -5 fires the error and stores the upper bound
                // 2145386496, not the old limit.
                if (0d <= value && 2145386496d >= value) {
                    maxSingleFileSize = value;
                    return;
                }

                string errorMessage = LocaleResource.MANAGER_ERR_SETMAXSIZE;
                FireOnErrorEvent(EncryptedStrings.Get(12058), errorMessage, string.Empty);
                maxSingleFileSize = 2145386496d;
            }
        }

        [ScriptableMember(ScriptAlias = "MaxTotalFileSize")]
        public double MaxTotalFileSize {
            get {
                return maxTotalFileSize;
            }
            set {
                // Validated like MaxFileSize but stored separately, with its own error text and
                // first argument. Nothing here checks it against the single-file limit.
                if (0d <= value && 2145386496d >= value) {
                    maxTotalFileSize = value;
                    return;
                }

                string errorMessage = LocaleResource.MANAGER_ERR_SETMAXTOTALSIZE;
                FireOnErrorEvent(EncryptedStrings.Get(12078), errorMessage, string.Empty);
                maxTotalFileSize = 2145386496d;
            }
        }

        [ScriptableMember(ScriptAlias = "EnablePHPFILES")]
        public bool EnablePHPFILES {
            set {
                isPHPFILES = value;
                // isPHPFILES and uploadFileFieldName are set together so the flag and the derived string never disagree.
                if (isPHPFILES) {
                    uploadFileFieldName = EncryptedStrings.Get(12098);
                } else {
                    uploadFileFieldName = EncryptedStrings.Get(12130);
                }
            }
        }

        [ScriptableMember(ScriptAlias = "AddFormItem")]
        public void AddFormItem(Dictionary<string, string> FormItemDictionary) {
            // Entries with null or empty keys are skipped one by one while the rest are still
            // added. The string overload instead rejects the whole call on an empty key.
            foreach (KeyValuePair<string, string> pair in FormItemDictionary) {
                if (!string.IsNullOrEmpty(pair.Key)) {
                    CustomFormItem formItem = new CustomFormItem();
                    formItem.FormKey = pair.Key;
                    formItem.FormValue = pair.Value;
                    customFormItems.Add(formItem);
                }
            }
        }

        [ScriptableMember(ScriptAlias = "Properties")]
        public string Properties {
            get {
                // A fresh packet is built on each read, so the returned string reflects the
                // current App.ConfigUtil IDs. The receive ID comes from FirstLocalMessageID and
                // the send ID from SecondLocalMessageID, and IsSingleDownloadMonitorType is always
                // false from this getter.
                GARTEFENPropertiesPacket packet = new GARTEFENPropertiesPacket();
                packet.RecvLocalMessengerID = App.ConfigUtil.FirstLocalMessageID;
                packet.SendLocalMessengerID = App.ConfigUtil.SecondLocalMessageID;
                packet.IsSingleDownloadMonitorType = false;
                return GARTEFENConfigUtil.ObjectToString<GARTEFENPropertiesPacket>(packet);
            }
        }

        [ScriptableMember(ScriptAlias = "EnablePutMode")]
        public bool EnablePutMode {
            set {
                // Only stores the flag, and nothing here changes the UI or the queued items.
                isPutMode = value;
            }
        }

        [ScriptableMember(ScriptAlias = "EnableOverwriteModeForPutUpload")]
        public bool EnableOverwriteModeForPutUpload {
            set {
                isOverwriteModeForPutUpload = value;
            }
        }

        [ScriptableMember(ScriptAlias = "AddUploadedFile")]
        public void AddUploadedFile(string UploadedFileKey, string UploadedFileName, double UploadedFileSize) {
            // Registering is refused while adding is disabled, so EnableAddFileButton also gates
            // files added from script. The key and name must also be non-empty.
            if (!canAddFile) {
                return;
            }

            if (string.IsNullOrEmpty(UploadedFileKey)) {
                return;
            }

            if (string.IsNullOrEmpty(UploadedFileName) || string.IsNullOrEmpty(UploadedFileSize.ToString())) {
                return;
            }

            // Duplicates are found by comparing UploadedID against every existing row. A key
            // already present makes the call a no-op, so one server file cannot be listed twice.
            bool isAlreadyAdded = false;
            foreach (GARTEFENFileItem existingItem in gartefenDataUploadItem) {
                if (existingItem.UploadedID.Equals(UploadedFileKey)) {
                    isAlreadyAdded = true;
                }
            }

            if (isAlreadyAdded) {
                return;
            }

            GARTEFENFileItem fileItem = new GARTEFENFileItem();
            // The row starts with no streams, zero transferred bytes and ready statuses. Its
            // FileItemType is set from Get(12158).
            fileItem.FileItemType = EncryptedStrings.Get(12158);
            // nextFileItemKey is incremented after use, so each row gets a distinct key in the order rows are
            // added.
            fileItem.Key = nextFileItemKey++;
            fileItem.UploadedID = UploadedFileKey;
            fileItem.DownloadURL = string.Empty;
            fileItem.FileName = UploadedFileName;
            fileItem.FileSize = UploadedFileSize;
            fileItem.UploadStream = null;
            fileItem.DownloadStream = null;
            fileItem.TransferedSize = 0d;
            fileItem.FileUploadStatus = GARTEFENConstants.FileUploadStatus.UP_READY;
            fileItem.FileDownloadStatus = GARTEFENConstants.FileDownloadStatus.DOWN_UNCHECKEDREADY;
            fileItem.IsCheckedMultiDownloadItem = false;
            fileItem.ToolTipFileName = string.Empty;
            // The indexer entries keyed by Get(12204) and Get(12224) get the name and the size
            // formatted with the pattern from Get(12244).
            fileItem[EncryptedStrings.Get(12204)] = UploadedFileName;
            fileItem[EncryptedStrings.Get(12224)] = string.Format(EncryptedStrings.Get(12244), UploadedFileSize);
            gartefenDataUploadItem.Add(fileItem);

            // Each registered file also adds a CustomFormItem keyed by Get(12260) with the upload
            // key as value. It lands in the same customFormItems list that AddFormItem fills, so
            // RemoveFormItem with that key drops all such entries at once but leaves the grid
            // rows.
            CustomFormItem formItem = new CustomFormItem();
            formItem.FormKey = EncryptedStrings.Get(12260);
            formItem.FormValue = UploadedFileKey;
            customFormItems.Add(formItem);

            // Totals are refreshed last, once both the row and the form item are in place.
            RefreshTotalFileCountAndSize();
        }

        [ScriptableMember(ScriptAlias = "VisibleBorderLine")]
        public bool VisibleBorderLine {
            get {
                return isBorderLineVisible;
            }
            set {
                isBorderLineVisible = value;
                // A visible line uses a thickness of 1 on every side and a hidden one 0. The
                // getter returns the stored flag, not the border read back.
                if (isBorderLineVisible) {
                    UploadManagerRootLine.BorderThickness = new Thickness(1d);
                } else {
                    UploadManagerRootLine.BorderThickness = new Thickness(0d);
                }
            }
        }

        [ScriptableMember(ScriptAlias = "VisibleButtonPanel")]
        public bool VisibleButtonPanel {
            get {
                return isButtonMode;
            }
            set {
                // The flag is stored before OnSizeChanged is called, so any read of isButtonMode
                // during that call gets the new value.
                isButtonMode = value;
                OnSizeChanged();
            }
        }

        [ScriptableMember(ScriptAlias = "VisibleStatusBar")]
        public bool VisibleStatusBar {
            get {
                return showStatusBar;
            }
            set {
                // As with VisibleButtonPanel, showStatusBar is updated before the size
                // recalculation runs.
                showStatusBar = value;
                OnSizeChanged();
            }
        }

        [ScriptableMember(ScriptAlias = "EnableAddFileButton")]
        public bool EnableAddFileButton {
            get {
                return canAddFile;
            }
            set {
                // canAddFile is passed to SetCanAppend and also checked by AddUploadedFile, so
                // disabling it blocks script registration as well as the button.
                canAddFile = value;
                SetCanAppend(canAddFile);
            }
        }

        [ScriptableMember(ScriptAlias = "EnableRemoveFileButton")]
        public bool EnableRemoveFileButton {
            get {
                return canRemoveFile;
            }
            set {
                // The stored flag is returned by the getter and handed to SetCanRemove in the same
                // call.
                canRemoveFile = value;
                SetCanRemove(canRemoveFile);
            }
        }

        [ScriptableMember(ScriptAlias = "EnableTransferButton")]
        public bool EnableTransferButton {
            get {
                return canUpload;
            }
            set {
                // The stored flag is returned by the getter and handed to SetCanUpload in the same
                // call.
                canUpload = value;
                SetCanUpload(canUpload);
            }
        }

        [ScriptableMember(ScriptAlias = "VisibleContextMenu")]
        public bool VisibleContextMenu {
            get {
                return isContextMenuVisible;
            }
            set {
                isContextMenuVisible = value;
                // Hiding the menu detaches it from the grid; showing it attaches rightMouseClickMenu again.
                if (isContextMenuVisible) {
                    ContextMenuService.SetContextMenu(GARTEFENUploadDataGrid.GartefenDataGrid, rightMouseClickMenu);
                } else {
                    ContextMenuService.SetContextMenu(GARTEFENUploadDataGrid.GartefenDataGrid, null);
                }
            }
        }

        [ScriptableMember(ScriptAlias = "DataGridBkColor")]
        public string DataGridBkColor {
            get {
                return hostInformationBackColor;
            }
            set {
                // The string is stored as given and passed to ManageWindowBgColor. The getter
                // returns that stored string, not a colour read back from the UI.
                hostInformationBackColor = value;
                ManageWindowBgColor(hostInformationBackColor);
            }
        }

        [ScriptableMember(ScriptAlias = "DataGridTextColor")]
        public string DataGridTextColor {
            get {
                return hostInformationForeColor;
            }
            set {
                // Same pattern as DataGridBkColor, applied through ManageWindowTextColor.
                hostInformationForeColor = value;
                ManageWindowTextColor(hostInformationForeColor);
            }
        }

        [ScriptableMember(ScriptAlias = "TotalFileSize")]
        public double TotalFileSize {
            get {
                // Sums UploadStream.Length over rows whose FileItemType equals Get(12306). Other
                // rows add nothing, and an empty list gives 0.
                double totalSize = 0d;
                foreach (GARTEFENFileItem fileItem in gartefenDataUploadItem) {
                    if (fileItem.FileItemType == EncryptedStrings.Get(12306)) {
                        totalSize += fileItem.UploadStream.Length;
                    }
                }
                return totalSize;
            }
        }

        [ScriptableMember(ScriptAlias = "TotalFileCount")]
        public double TotalFileCount {
            get {
                // Counts rows whose FileItemType equals Get(12334) and returns the count as a
                // double. Rows of other types are not counted.
                double totalCount = 0d;
                foreach (GARTEFENFileItem fileItem in gartefenDataUploadItem) {
                    if (fileItem.FileItemType == EncryptedStrings.Get(12334)) {
                        totalCount++;
                    }
                }
                return totalCount;
            }
        }

        [ScriptableMember(ScriptAlias = "AddFilter")]
        public void AddFilter(string szAddFilterItem) {
            // The filter checks, the reset of resetFilterToDefault and the appends run under one lock so two script
            // calls cannot interleave separators into the shared filter string.
            lock (this) {
                // Returning inside the lock releases it, so the early exits need no cleanup.
                if (string.IsNullOrEmpty(szAddFilterItem)) {
                    return;
                }

                szAddFilterItem = szAddFilterItem.Trim();
                // Adding any filter clears resetFilterToDefault, the same flag ClearFilter sets, so a clear followed
                // by an add leaves the flag false.
                resetFilterToDefault = false;
                // If the item ends with the suffix from Get(12362), everything from its last '|'
                // onward is cut before comparing.
                if (szAddFilterItem.EndsWith(EncryptedStrings.Get(12362))) {
                    szAddFilterItem = szAddFilterItem.Remove(szAddFilterItem.LastIndexOf('|'));
                }

                // The duplicate test is a substring search on the whole joined text, so an item
                // that already appears anywhere inside it is not appended again.
                if (currentIncludeExtension.ToString().Contains(szAddFilterItem)) {
                    return;
                }

                // The first item goes in without a separator, and later ones get the Get(12368)
                // separator first, so the text never starts with one.
                if (string.IsNullOrEmpty(currentIncludeExtension.ToString())) {
                    currentIncludeExtension.Append(szAddFilterItem);
                    return;
                }

                currentIncludeExtension.Append(EncryptedStrings.Get(12368));
                currentIncludeExtension.Append(szAddFilterItem);
            }
        }

        [ScriptableMember(ScriptAlias = "ClearFilter")]
        public void ClearFilter() {
            // The gathered filters are dropped, and the flag has the next dialog rebuild the text.
            currentIncludeExtension.Clear();
            resetFilterToDefault = true;
        }
    }
}
