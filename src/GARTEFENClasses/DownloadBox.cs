/*
 * Bundles a web request with one file item and its index; defaults are 0 and null.
 */
using System.Net;

namespace TeldaLin.GARTEFENClasses
{
    public class DownloadBox
    {
        public int DownloadFileItemIndex = 0;  
        public HttpWebRequest Request = null;
        public GARTEFENFileItem DownloadItem = null;
    }
}
