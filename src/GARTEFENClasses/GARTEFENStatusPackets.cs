/*
 * Holds progress and completion status for file uploads and downloads, plus two single-flag
 * messages, as plain property bags. Each class wraps private fields in get/set properties with no
 * validation, conversion or change events. Each class's parameterless constructor sets nothing, so
 * new instances start with zeros, false, and the zero value of the status enum. The upload and
 * download progress classes mirror each other field for field, while the finish classes keep only
 * the item index and the status.
 */
namespace TeldaLin.GARTEFENClasses
{
    /// <summary>
    /// Progress snapshot for an upload. Every value is stored exactly as given, so units, ranges
    /// and consistency between current and total figures depend on whatever code fills it in.
    /// </summary>
    public class UpdateUploadFilePacket
    {
        /// <summary>
        /// No bounds check is made here, so a negative or out-of-range index is kept unchanged and
        /// only fails where a reader uses it.
        /// </summary>
        long selectedItemIndex;
        public long SelectedItemIndex
        {
            get { return selectedItemIndex; }
            set { selectedItemIndex = value; }
        }

        /// <summary>
        /// These sizes, the rate, the speed and the remaining times are doubles with no limits
        /// enforced. Each stays 0.0 until set, so a reader cannot tell an unset value from a real
        /// zero.
        /// </summary>
        double transfedUploadCurFileSize;
        public double TransfedUploadCurFileSize
        {
            get { return transfedUploadCurFileSize; }
            set { transfedUploadCurFileSize = value; }
        }

        double transfedUploadTotalFileSize;
        public double TransfedUploadTotalFileSize
        {
            get { return transfedUploadTotalFileSize; }
            set { transfedUploadTotalFileSize = value; }
        }

        double transfedUploadTotalFileRate;
        public double TransfedUploadTotalFileRate
        {
            get { return transfedUploadTotalFileRate; }
            set { transfedUploadTotalFileRate = value; }
        }

        double transfedUploadCurFileSpeed;
        public double TransfedUploadCurFileSpeed
        {
            get { return transfedUploadCurFileSpeed; }
            set { transfedUploadCurFileSpeed = value; }
        }

        double remainTimeUploadCurFile;
        public double RemainTimeUploadCurFile
        {
            get { return remainTimeUploadCurFile; }
            set { remainTimeUploadCurFile = value; }
        }

        double remainTimeUploadTotalFile;
        public double RemainTimeUploadTotalFile
        {
            get { return remainTimeUploadTotalFile; }
            set { remainTimeUploadTotalFile = value; }
        }

        /// <summary>
        /// Defaults to the enum's zero value until assigned, whatever member that turns out to be.
        /// </summary>
        GARTEFENConstants.FileUploadStatus fileUploadStatus;
        public GARTEFENConstants.FileUploadStatus FileUploadStatus
        {
            get { return fileUploadStatus; }
            set { fileUploadStatus = value; }
        }

        /// <summary>
        /// Leaves every field at its language default, so a caller must set each value it wants a
        /// reader to see.
        /// </summary>
        public UpdateUploadFilePacket()
        {
        }
    }

    /// <summary>
    /// Download twin of the upload progress class with the same layout. It shares no state with it,
    /// so each direction must be filled separately.
    /// </summary>
    public class UpdateDownloadFilePacket
    {
        long selectedItemIndex;
        public long SelectedItemIndex
        {
            get { return selectedItemIndex; }
            set { selectedItemIndex = value; }
        }

        double transfedDownloadCurFileSize;
        public double TransfedDownloadCurFileSize
        {
            get { return transfedDownloadCurFileSize; }
            set { transfedDownloadCurFileSize = value; }
        }

        double transfedDownloadTotalFileSize;
        public double TransfedDownloadTotalFileSize
        {
            get { return transfedDownloadTotalFileSize; }
            set { transfedDownloadTotalFileSize = value; }
        }

        double transfedDownloadTotalFileRate;
        public double TransfedDownloadTotalFileRate
        {
            get { return transfedDownloadTotalFileRate; }
            set { transfedDownloadTotalFileRate = value; }
        }

        double transfedDownloadCurFileSpeed;
        public double TransfedDownloadCurFileSpeed
        {
            get { return transfedDownloadCurFileSpeed; }
            set { transfedDownloadCurFileSpeed = value; }
        }

        double remainTimeDownloadCurFile;
        public double RemainTimeDownloadCurFile
        {
            get { return remainTimeDownloadCurFile; }
            set { remainTimeDownloadCurFile = value; }
        }

        double remainTimeDownloadTotalFile;
        public double RemainTimeDownloadTotalFile
        {
            get { return remainTimeDownloadTotalFile; }
            set { remainTimeDownloadTotalFile = value; }
        }

        /// <summary>
        /// Typed by the download status enum, not the upload one, so the two status kinds cannot be
        /// swapped by mistake.
        /// </summary>
        GARTEFENConstants.FileDownloadStatus fileDownloadStatus;
        public GARTEFENConstants.FileDownloadStatus FileDownloadStatus
        {
            get { return fileDownloadStatus; }
            set { fileDownloadStatus = value; }
        }

        public UpdateDownloadFilePacket()
        {
        }
    }

    /// <summary>
    /// Marks the end of an upload with only an index and a status. The final size and time figures
    /// are not carried here, so a reader needing them has to keep the last progress snapshot.
    /// </summary>
    public class FinishUploadFilePacket
    {
        long selectedItemIndex;
        public long SelectedItemIndex
        {
            get { return selectedItemIndex; }
            set { selectedItemIndex = value; }
        }

        GARTEFENConstants.FileUploadStatus fileUploadStatus;
        public GARTEFENConstants.FileUploadStatus FileUploadStatus
        {
            get { return fileUploadStatus; }
            set { fileUploadStatus = value; }
        }

        public FinishUploadFilePacket()
        {
        }
    }

    /// <summary>
    /// Same end-of-transfer shape as the upload finish class, but for downloads.
    /// </summary>
    public class FinishDownloadFilePacket
    {
        long selectedItemIndex;
        public long SelectedItemIndex
        {
            get { return selectedItemIndex; }
            set { selectedItemIndex = value; }
        }

        GARTEFENConstants.FileDownloadStatus fileDownloadStatus;
        public GARTEFENConstants.FileDownloadStatus FileDownloadStatus
        {
            get { return fileDownloadStatus; }
            set { fileDownloadStatus = value; }
        }

        public FinishDownloadFilePacket()
        {
        }
    }

    public class CompleteLoadMonitorPacket
    {
        /// <summary>
        /// A single flag that stays false unless a caller sets it, so an unset instance reads as no
        /// request.
        /// </summary>
        bool requestCompleteLoadTotalFilePacket;
        public bool isRequestCompleteLoadTotalFilePacket
        {
            get { return requestCompleteLoadTotalFilePacket; }
            set { requestCompleteLoadTotalFilePacket = value; }
        }

        public CompleteLoadMonitorPacket()
        {
        }
    }

    public class FinishTotalFilePacket
    {
        /// <summary>
        /// A single result flag that defaults to false, so an instance nobody filled in reads as a
        /// negative result.
        /// </summary>
        bool responseResult;
        public bool isResponseResult
        {
            get { return responseResult; }
            set { responseResult = value; }
        }

        public FinishTotalFilePacket()
        {
        }
    }
}
