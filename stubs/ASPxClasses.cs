// Stand-in for DevExpress's ASPx controls: only the members this library calls.
using System.Web;
using System.Web.UI.WebControls;

namespace DevExpress.Web.ASPxClasses
{
    public class ASPxWebControl : WebControl
    {
        /// <summary>
        /// Within a callback, ends the response with a result that names the page to go to.
        /// </summary>
        public static void RedirectOnCallback(string url)
        {
            HttpResponse response = HttpContext.Current.Response;
            response.Clear();
            response.Write("redirect|" + url);
            response.End();
        }
    }
}
