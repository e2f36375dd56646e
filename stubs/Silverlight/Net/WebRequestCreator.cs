// Stand-in for Silverlight's System.Net.Browser.WebRequestCreator: BrowserHttp (the browser's
// HTTP stack) and ClientHttp (Silverlight's own) both hand on to .NET's HttpWebRequest here, which
// does the real work.
using System.Net;

namespace System.Net.Browser
{
    public static class WebRequestCreator
    {
        static readonly IWebRequestCreate browserHttp = new HttpRequestCreator();
        static readonly IWebRequestCreate clientHttp = new HttpRequestCreator();

        public static IWebRequestCreate BrowserHttp
        {
            get { return browserHttp; }
        }

        public static IWebRequestCreate ClientHttp
        {
            get { return clientHttp; }
        }

        sealed class HttpRequestCreator : IWebRequestCreate
        {
            public WebRequest Create(Uri uri)
            {
                // CreateHttp goes to .NET's own creator for http/https, also when a
                // WebRequestCreator is registered with WebRequest.RegisterPrefix.
                return WebRequest.CreateHttp(uri);
            }
        }
    }
}
