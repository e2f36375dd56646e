/*
 * Bundles a web request with a file collection and a list of form items; all three start null.
 */
using System.Collections.Generic;
using System.Net;



namespace TeldaLin.GARTEFENClasses
{
    public class PostUploadBox
    {
        public HttpWebRequest Request = null;
        public GARTEFENSortableCollection FileItemCollection = null; 
        public List<CustomFormItem> FormItemCollection = null;
    }
}
