/*
 * Holds the state of one file in an upload or download list as an object views can bind to. Each
 * property setter stores its value and then raises PropertyChanged with that property's name, so
 * bound views refresh. Progress is derived instead of set directly. Writing TransferedSize
 * recomputes Percentage from FileSize, and moving either status to its finish value forces
 * Percentage to 100. Extra per-row values live in a string-keyed dictionary, reached through the
 * indexer or the GARTEFENFileItemRow setter. ScriptableType and the ScriptableMember aliases
 * expose part of the item to page script.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows.Browser;
using TeldaLin.GARTEFENClasses;

namespace TeldaLin.GARTEFENClasses
{
    [ScriptableType]
    public class GARTEFENFileItem : INotifyPropertyChanged
    {

        /// <summary>
        /// Backing store for the indexer and GARTEFENFileItemRow. Keys are column names, compared
        /// case-sensitively by the default string comparer.
        /// </summary>
        private Dictionary<string,object> _columnValues = new Dictionary<string,object>();
        private long _key;
        private bool _isCheckedMulti;
        private string strFileName;
        private String _UploadedID; 
        private String _toolTipFileName;
        private GARTEFENConstants.FileUploadStatus _FileUploadStatus;
        private GARTEFENConstants.FileDownloadStatus _FileDownloadStatus;
        private FileStream _stream;
        private Stream _downloadStream;
        private string _downloadURL;

        /// <summary>
        /// The total and transferred byte counts are doubles, so the progress division in
        /// TransferedSize happens in floating point before it is truncated.
        /// </summary>
        private double _FileSize;
        private double _TransferedSize;
        private int _Percentage;
        private string _FileItemType;

        
        #region Properties
        /// <summary>
        /// ScriptableMember with a ScriptAlias makes the property reachable from page script under
        /// the given name. Key, the status properties and the stream properties have no such
        /// attribute and are not exposed this way.
        /// </summary>
        [ScriptableMember(ScriptAlias="FileItemType")]
        public String FileItemType
        {
            get {
                return _FileItemType;
            }

            set {
                _FileItemType = value;
                FirePropertyChanged("FileItemType");
            }
        }

        [ScriptableMember(ScriptAlias="FileName")]
        public String FileName
        {
            get {
                return strFileName;
            }

            set {
                strFileName = value;
                FirePropertyChanged("FileName");
            }
        }

        [ScriptableMember(ScriptAlias="FileSize")]
        public double FileSize
        {
            get
            {
                return _FileSize;
            }

            set
            {

                _FileSize = value;
                FirePropertyChanged("FileSize");
            }
        }

        public long Key
        {
            get {
                return _key;
            }
            set
            {
                _key = value;
                FirePropertyChanged("Key");
            }
        }


        public bool IsCheckedMultiDownloadItem
        {
            get
            {
                return _isCheckedMulti;
            }

            set
            {
                _isCheckedMulti = value;
                FirePropertyChanged("IsCheckedMultiDownloadItem");
            }

        } 

        public string UploadedID
        {
            get { return _UploadedID; }
            set {
                _UploadedID = value; 
                FirePropertyChanged("UploadedID");
            }
        }

        public GARTEFENConstants.FileUploadStatus FileUploadStatus
        {
            get
            {
                return this._FileUploadStatus;
            }

            // Only UP_FINISH touches Percentage; any other status keeps the last computed value.
            // The Percentage notification follows the FileUploadStatus one.
            set
            {
                this._FileUploadStatus = value;

                FirePropertyChanged("FileUploadStatus");

                if (GARTEFENConstants.FileUploadStatus.UP_FINISH == value)
                {
                    Percentage = 100;
                }
            }
        }


        public GARTEFENConstants.FileDownloadStatus FileDownloadStatus
        {
            get
            {
                return this._FileDownloadStatus;
            }

            // Mirrors FileUploadStatus: reaching DOWN_FINISH forces Percentage to 100, whatever
            // TransferedSize last produced.
            set
            {

                this._FileDownloadStatus = value;

                FirePropertyChanged("FileDownloadStatus");

                if (GARTEFENConstants.FileDownloadStatus.DOWN_FINISH == value)
                {
                    Percentage = 100;
                }


            }
        }


        /// <summary>
        /// 실제로 전송된 바이트값이다.
        /// </summary>
        [ScriptableMember(ScriptAlias="TransferedSize")]
        public double TransferedSize
        {
            get
            {
                return _TransferedSize;
            }

            set
            {
                _TransferedSize = value;

                FirePropertyChanged("TransferedSize");

                // A FileSize of zero would make the division below meaningless, so progress is
                // pinned to 0 instead. As a result, a TransferedSize set before FileSize always
                // reports 0%.
                if (0.00 == _FileSize)
                {
                    Percentage = 0;
                    return;
                }

                // Uses the FileSize current at this moment and truncates toward zero: 1023 of 2048
                // bytes gives 1023*100/2048 = 49.95, stored as 49. Nothing clamps the result, so a
                // transferred count above FileSize yields more than 100. A later change to
                // FileSize does not recompute Percentage.
                Percentage = (int)(value * 100d / _FileSize);
            }

        }


        [ScriptableMember(ScriptAlias="Percentage")]
        public int Percentage
        {
            get
            {
                return _Percentage;
            }

            set
            {
                _Percentage = value;
                FirePropertyChanged("Percentage");
            }
        }

        public FileStream UploadStream
        {
            get
            {
                return _stream;
            }

            set
            {
                // Setting the stream only replaces the reference and notifies; the item neither
                // opens nor closes it.
                _stream = value;
                FirePropertyChanged("UploadStream");
            }
        }

        public Stream DownloadStream
        {
            get
            {
                return _downloadStream;
            }

            set
            {
                _downloadStream = value;
                this.FirePropertyChanged("DownloadStream");
            }
        }

        [ScriptableMember(ScriptAlias="DownloadURL")]
        public string DownloadURL
        {
            get { return this._downloadURL; }
            set
            {
                _downloadURL = value;
                FirePropertyChanged("DownloadURL");
            }
        }

        [ScriptableMember(ScriptAlias="ToolTipFileName")]
        public string ToolTipFileName
        {
            get { return this._toolTipFileName; }
            set
            {
                _toolTipFileName = value;
                FirePropertyChanged("ToolTipFileName");
            }
        }


        public ICollection<string> ColumnNames
        {
            // Returns the dictionary's live key collection, so it reflects later additions made
            // through the indexer or GARTEFENFileItemRow.
            get { return _columnValues.Keys; }
        }

        /// <summary>
        /// Writes raise the "GARTEFENFileItemRow" notification rather than the column name, so
        /// bindings refresh through the row property.
        /// </summary>
        public object this[string index]
        {
            // Reading a name that was never written throws KeyNotFoundException, as Dictionary
            // does; writing adds the entry or overwrites it.
            get { return _columnValues[index]; }
            set { _columnValues[index] = value; FirePropertyChanged("GARTEFENFileItemRow"); }
        }

        public object GARTEFENFileItemRow
        {
            // Returns the item itself so a binding can take the whole row as its source.
            get { return this; }
            set
            {
                // The value must be a PropertyValueChange: anything else makes pvc null and the
                // next line throws. Unlike the indexer, this path stores the value without raising
                // any PropertyChanged event.
                PropertyValueChange pvc = value as PropertyValueChange;
                _columnValues[pvc.PropertyName] = pvc.Value;
            }
        }

        #endregion


        #region "PropertyChangedEventHandler"
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region Helper Method

        /// <summary>
        /// Handlers run synchronously on whatever thread called the setter. With no subscribers,
        /// the change is stored without notice.
        /// </summary>
        private void FirePropertyChanged(string propertyname)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyname));
            }
        }

        #endregion



        #region reflection
        /// <summary>
        /// Name/value carrier for the GARTEFENFileItemRow setter.
        /// </summary>
        public class PropertyValueChange
        {
            /// <summary>
            /// Both fields are set only in this constructor and exposed read-only, so an instance
            /// never changes after creation.
            /// </summary>
            public PropertyValueChange(string propertyName, object value) { _propertyName = propertyName; _value = value; }
            public object Value { get { return _value; } }
            public string PropertyName { get { return _propertyName; } }
            string _propertyName; object _value;
        }
        #endregion

    }

}
