/*
 * Pairs one web request with one file item; both start null.
 */
using System.Net;


namespace TeldaLin.GARTEFENClasses
{
    public class PutUploadBox
    {
        public HttpWebRequest Request = null;
        public GARTEFENFileItem UploadItem = null;
    }
}
