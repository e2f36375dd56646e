using System;
using System.Net;
using System.Collections.Generic;

namespace TeldaLin.GARTEFENClasses
{
    /// <summary>
    /// Pairs a POST request with the key/value data it sends, each value holding a JSON string.
    /// </summary>
    public class PostAuthBox
    {
        public HttpWebRequest GoGoRequest = null;
        public IDictionary<string, string> AuthItemCollection; //Post 방식으로 보낼 데이터 Key String, Value Json
    }
}
