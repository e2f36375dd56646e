/*
 * Defines an enumeration of message kinds whose names cover upload, download, list-item and
 * monitor steps; each member carries only its implicit integer position.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using ImageTools;
using ImageTools.IO;
using ImageTools.IO.Jpeg;
using ImageTools.IO.Bmp;
using ImageTools.IO.Gif;
namespace TeldaLin
{
    namespace GARTEFENClasses
    {
        /// <summary>
        /// No member has an explicit value, so each gets its zero-based position:
        /// ADD_UPLOAD_LIST_ITEM is 0, DELETE_LIST_ITEM is 1, and CHECK_MONITOR_STATUS is 24.
        /// </summary>
        public enum MESSAGE_TYPE
        {
            ADD_UPLOAD_LIST_ITEM,
            DELETE_LIST_ITEM,
            MONITOR_LOAD_COMPLETE,
            START_UPLOAD_TOTALFILE,
            CLEAR_LIST_ITEM,
            UPDATE_UPLOAD_LIST_ITEM,
            START_UPLOAD_FILE,
            UPDATE_UPLOAD_FILE,
            FINISH_UPLOAD_FILE,
            OPEN_UPLOAD_LIST_ITEM,
            CLOSE_FILE_UPLOAD,
            ADD_DOWNLOAD_LIST_ITEM,
            START_DOWNLOAD_TOTALFILE,
            OPEN_DOWNLOAD_LIST_ITEM,
            START_DOWNLOAD_FILE,
            UPDATE_DOWNLOAD_LIST_ITEM,
            FINISH_DOWNLOAD_FILE,
            CANCEL_UPLOAD_TOTALFILE,
            CANCEL_DOWNLOAD_TOTALFILE,
            FINISH_UPLOAD_TOTALFILE,
            FINISH_DOWNLOAD_TOTALFILE,
            COMPLETE_LOAD_TOTALFILE,
            COMPLETE_CANCEL_UPLOADFILE,
            COMPLETE_CANCEL_DOWNLOADFILE,
            /// <summary>
            /// New members added after this one leave existing numbers unchanged, while inserting
            /// or reordering earlier members shifts every later value.
            /// </summary>
            CHECK_MONITOR_STATUS
        }
    }
}
