/*
 * Defines plain data carriers for messages and for upload and download progress. These are an
 * envelope that pairs a MESSAGE_TYPE with a string payload, a properties packet naming two
 * LocalMessenger IDs, and packets that add grid rows, delete a row, and open, close and start
 * transfers. None of the classes hold logic. Every property reads and writes its private field
 * directly. Unset members keep their defaults (null strings, zero numbers, false, and the zero
 * value of each enum), and nothing checks ranges or consistency between fields.
 */
namespace TeldaLin.GARTEFENClasses
{
    public class GARTEFENMessagePacket
    { 
        /// <summary>
        /// 메시지 타입
        /// </summary>
        private MESSAGE_TYPE _MsgType;
        /// <summary>
        /// Nothing links MsgType to the contents of MsgData; the two are set independently and can
        /// disagree.
        /// </summary>
        public MESSAGE_TYPE MsgType
        {
            get { return _MsgType; }
            set { _MsgType = value; }
        }
        /// <summary>
        /// 메시지 데이터(Json)
        /// </summary>
        private string _MsgData;
        /// <summary>
        /// Stored exactly as given, so it may be null or empty; the setter neither parses nor
        /// validates it.
        /// </summary>
        public string MsgData
        {
            get { return _MsgData; }
            set { _MsgData = value; }
        }
    }

    /// <summary>
    /// Carries two LocalMessenger IDs and a monitor-mode flag; the IDs stay null and the flag false
    /// until set.
    /// </summary>
    public class GARTEFENPropertiesPacket
    {
        /// <summary>
        /// Receive LocalMessenger ID
        /// </summary>
        private string _RecvLocalMessengerID;
        public string RecvLocalMessengerID
        {
            get { return _RecvLocalMessengerID; }
            set { _RecvLocalMessengerID = value; }
        }
        /// <summary>
        /// Send LocalMessenger ID
        /// </summary>
        private string _SendLocalMessengerID;
        public string SendLocalMessengerID
        {
            get {return _SendLocalMessengerID;}
            set { _SendLocalMessengerID = value; }
        }

        private bool _IsSingleDownloadMonitorType;
        /// <summary>
        /// Defaults to false when never assigned, as any bool field does.
        /// </summary>
        public bool IsSingleDownloadMonitorType
        {
            get { return _IsSingleDownloadMonitorType; }
            set { _IsSingleDownloadMonitorType = value; }
        }
    }

    /// <summary>
    /// 다운로드/업로드 그리드 아이템 추가
    /// </summary>
    public class AddUploadGridItemPacket
    {
        private string _FileItemType;
        /// <summary>
        /// A free string; no fixed set of item types is enforced here, and it may be null.
        /// </summary>
        public string FileItemType
        {
            get { return _FileItemType; }
            set { _FileItemType = value; }
        }

        /// <summary>
        /// 고유 키
        /// </summary>
        private long _Key;
        /// <summary>
        /// Uniqueness is up to whoever assigns it; the setter accepts any long, including
        /// duplicates and zero.
        /// </summary>
        public long Key
        {
            get {return _Key;}
            set {_Key = value;}
        }
                
        /// <summary>
        /// 파일 이름
        /// </summary>
        private string _FileName;
        public string FileName
        {
            get {return _FileName;}
            set {_FileName = value;}
        }
        /// <summary>
        /// 파일 크기
        /// </summary>
        private double _FileSize;
        /// <summary>
        /// FileSize and TransferedSize are doubles, so whole byte counts stay exact only up to
        /// 2^53; nothing keeps TransferedSize at or below FileSize or above zero.
        /// </summary>
        public double FileSize
        {
            get {return _FileSize;}
            set {_FileSize = value;}
        }
        /// <summary>
        /// 전송 크기
        /// </summary>
        private double _TransferedSize;
        public double TransferedSize
        {
            get{return _TransferedSize;}
            set{_TransferedSize = value;}
        }
        /// <summary>
        /// 파일 업로드 상태
        /// </summary>
        private GARTEFENConstants.FileUploadStatus _FileUploadStatus;
        /// <summary>
        /// Holds the zero value of FileUploadStatus until assigned.
        /// </summary>
        public GARTEFENConstants.FileUploadStatus FileUploadStatus
        {
            get {return _FileUploadStatus;}
            set {_FileUploadStatus = value;}
        }
    }

    /// <summary>
    /// Repeats the upload packet's type, key, name and size fields. It then adds a URL, a tooltip
    /// name and running totals, and it carries a download status where the upload packet carries an
    /// upload status.
    /// </summary>
    public class AddDownloadGridItemPacket
    {
        private string _FileItemType;
        public string FileItemType
        {
            get { return _FileItemType; }
            set { _FileItemType = value; }
        }

        /// <summary>
        /// 고유 키
        /// </summary>
        private long _Key;
        public long Key
        {
            get { return _Key; }
            set { _Key = value; }
        }

        /// <summary>
        /// 파일 이름
        /// </summary>
        private string _FileName;
        public string FileName
        {
            get { return _FileName; }
            set { _FileName = value; }
        }
        /// <summary>
        /// 파일 크기
        /// </summary>
        private double _FileSize;
        public double FileSize
        {
            get { return _FileSize; }
            set { _FileSize = value; }
        }
        /// <summary>
        /// 전송 크기
        /// </summary>
        private double _TransferedSize;
        public double TransferedSize
        {
            get { return _TransferedSize; }
            set { _TransferedSize = value; }
        }

        /// <summary>
        /// Kept as a raw string; it is not parsed or checked as a URI here.
        /// </summary>
        private string _DownloadURL;
        public string DownloadURL
        {
            get { return _DownloadURL; }
            set { _DownloadURL = value; }
        }

        /// <summary>
        /// 파일 다운로드 상태
        /// </summary>
        private GARTEFENConstants.FileDownloadStatus _FileDownloadStatus;
        public GARTEFENConstants.FileDownloadStatus FileDownloadStatus
        {
            get { return _FileDownloadStatus; }
            set { _FileDownloadStatus = value; }
        }

        /// <summary>
        /// Separate from FileName, so tooltip text can differ from the listed name; the two are set
        /// independently.
        /// </summary>
        private string _szToolTipFileName;
        public string szToolTipFileName
        {
            get { return _szToolTipFileName; }
            set { _szToolTipFileName = value; }
        }

        private double _TransfedDownloadTotalFileSize;
        /// <summary>
        /// TransfedDownloadTotalFileSize and TransfedDownloadTotalFileRate are stored as given;
        /// nothing here derives the rate from the sizes or bounds either to a range.
        /// </summary>
        public double TransfedDownloadTotalFileSize
        {
            get { return _TransfedDownloadTotalFileSize; }
            set { _TransfedDownloadTotalFileSize = value; }
        }

        private double _TransfedDownloadTotalFileRate;
        public double TransfedDownloadTotalFileRate
        {
            get { return _TransfedDownloadTotalFileRate; }
            set { _TransfedDownloadTotalFileRate = value; }
        }
    }

    /// <summary>
    /// 아이템 삭제관련 패킷
    /// </summary>
    public class DeleteUploadGridItemPacket
    {
        /// <summary>
        /// 선택된 Item 인덱스
        /// </summary>
        private int _SelectedItemIndex;
        /// <summary>
        /// An int index, unlike the long SelectedItemIndex on the start packets; there is no bounds
        /// check, so -1 or a past-the-end value passes through unchanged.
        /// </summary>
        public int SelectedItemIndex
        {
            get { return _SelectedItemIndex; }
            set { _SelectedItemIndex = value; }
        }
    }
    
    /// <summary>
    /// 파일업로드관련 패킷
    /// </summary>
    public class OpenFileUploadPacket
    {
        /// <summary>
        /// 업로드 파일 갯수
        /// </summary>
        private int _UploadTotalFileCount;
        /// <summary>
        /// Count and total size are set separately; nothing checks that the size matches the files
        /// counted or that either value is non-negative.
        /// </summary>
        public int UploadTotalFileCount
        {
            get { return _UploadTotalFileCount; }
            set { _UploadTotalFileCount = value; }
        }
        /// <summary>
        /// 업로드 파일 용량
        /// </summary>
        private double _UploadTotalFileSize;
        public double UploadTotalFileSize
        {
            get { return _UploadTotalFileSize; }
            set { _UploadTotalFileSize = value; }
        }
    }

    /// <summary>
    /// Same shape as OpenFileUploadPacket, with download-named members.
    /// </summary>
    public class OpenFileDownloadPacket
    {
        /// <summary>
        /// 다운로드 파일 갯수
        /// </summary>
        private int _DownloadTotalFileCount;
        public int DownloadTotalFileCount
        {
            get { return _DownloadTotalFileCount; }
            set { _DownloadTotalFileCount = value; }
        }
        /// <summary>
        /// 다운로드 파일 용량
        /// </summary>
        private double _DownloadTotalFileSize;
        public double DownloadTotalFileSize
        {
            get { return _DownloadTotalFileSize; }
            set { _DownloadTotalFileSize = value; }
        }
    }
    /// <summary>
    /// 파일업로드관련 패킷(Close - Data없음)
    /// </summary>
    public class CloseFileUploadPacket
    {
    }

    /// <summary>
    /// 파일업로드 시작관련 패킷
    /// </summary>
    public class StartUploadFilePacket
    {
        /// <summary>
        /// 선택된 Item 인덱스
        /// </summary>
        private long _SelectedItemIndex;
        /// <summary>
        /// A long index; the setter accepts any value and bounds are not checked here.
        /// </summary>
        public long SelectedItemIndex
        {
            get { return _SelectedItemIndex; }
            set { _SelectedItemIndex = value; }
        }

        /// <summary>
        /// 업로드중인 파일이름
        /// </summary>
        private string _UploadCurFileName;
        public string UploadCurFileName
        {
            get { return _UploadCurFileName; }
            set { _UploadCurFileName = value; }
        }

        /// <summary>
        /// 업로드중인 파일크기
        /// </summary>
        private double _UploadCurFileSize;
        /// <summary>
        /// A double like the other size fields, exact for whole numbers up to 2^53.
        /// </summary>
        public double UploadCurFileSize
        {
            get { return _UploadCurFileSize; }
            set { _UploadCurFileSize = value; }
        }
    }

        /// <summary>
    /// 파일다운로드 시작관련 패킷
    /// </summary>
    public class StartDownloadFilePacket
    {
        /// <summary>
        /// 선택된 Item 인덱스
        /// </summary>
        private long _SelectedItemIndex;
        public long SelectedItemIndex
        {
            get { return _SelectedItemIndex; }
            set { _SelectedItemIndex = value; }
        }

        /// <summary>
        /// 다운로드중인 파일이름
        /// </summary>
        private string _DownloadCurFileName;
        public string DownloadCurFileName
        {
            get { return _DownloadCurFileName; }
            set { _DownloadCurFileName = value; }
        }

        /// <summary>
        /// 다운로드중인 파일크기
        /// </summary>
        private double _DownloadCurFileSize;
        public double DownloadCurFileSize
        {
            get { return _DownloadCurFileSize; }
            set { _DownloadCurFileSize = value; }
        }
        private GARTEFENConstants.FileDownloadStatus _FileDownloadStatus;
        /// <summary>
        /// Only the download start packet carries a status; the upload start packet has none.
        /// </summary>
        public GARTEFENConstants.FileDownloadStatus FileDownloadStatus
        {
            get { return _FileDownloadStatus; }
            set { _FileDownloadStatus = value; }
        }
    }
}
