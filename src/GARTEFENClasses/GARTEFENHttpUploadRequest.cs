using System.Windows;

namespace TeldaLin.GARTEFENClasses
{
    /// <summary>
    /// 서버에 업로드 하기 위한 요청 객체 (http post,put)
    /// </summary>
    public class GARTEFENHttpUploadRequest
    {
    }
}
