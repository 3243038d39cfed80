/*
 * Static helpers that build the strings a client script reads from callback results, marked with
 * an "error|" or "script|" prefix, plus session and client-IP checks. ShowError assembles messages
 * with escaped newline markers. PerformCallback sends the "close", "dialogClose" and "dialogSave"
 * parameters to IBaseControl or IUserDialog and reports failures through ShowError. The Formulate
 * methods return either client event handler bodies or script results, with values passed through
 * JavaScriptStringEncode. BuildCombo and AddGridError fill DevExpress combo boxes and grid error
 * maps.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using DevExpress.Web.ASPxEditors;
using DevExpress.Web.ASPxClasses;
using DevExpress.Web.ASPxGridView;
using ZALLAFEN.DXWebForm.Engine.Interfaces;

namespace ZALLAFEN.DXWebForm.Engine.Utilities
{
    public class UIUtilities
    {

        /// <summary>
        /// Returns "error|" plus the message, or, when focusControl has a non-empty client instance
        /// name, a "script|" alert followed by a Focus call on that client object.
        /// </summary>
        public static string ShowError(string preString, Exception exc, ASPxEditBase focusControl)
        {
            string retStr = string.Empty;
            
            if (preString != null)
            {
                retStr = retStr + preString;
            }

            if (exc != null)
            {
                retStr = retStr + " - " + exc.Message + "\\nStack Trace\\n" + exc.StackTrace;
                if (exc.InnerException != null)
                {
                    retStr = retStr + "\\nInner Exception:";
                   
                    retStr = retStr + "\\n" + exc.InnerException.Message;
                    retStr = retStr + "\\nStackTrace:";
                    retStr = retStr + "\\n" + exc.InnerException.StackTrace;
                }
                // Stack traces hold real CRLF pairs; they become the two-character "\n" marker so
                // the result keeps one line break format.
                retStr = retStr.Replace("\r\n", "\\n");
            }
            string retVal = "error|" + retStr;

            if (focusControl != null && focusControl.ClientInstanceName != null && !focusControl.ClientInstanceName.Equals(string.Empty))
            {
                // For the alert, the markers are turned back into real newlines, which
                // JavaScriptStringEncode then escapes inside the quoted string.
                retVal = "script|alert('" + HttpUtility.JavaScriptStringEncode(retStr.Replace("\\n", "\n")) + "');";
                retVal = retVal + focusControl.ClientInstanceName + ".Focus()";
            }

            return retVal;
        }

        /// <summary>
        /// Returns true after starting a redirect when the session is new; during a callback the
        /// redirect goes through DevExpress's RedirectOnCallback instead of Response.Redirect.
        /// </summary>
        public static bool CheckPage(Page page, string redirectUrl)
        {
            bool isNewSession = page.Session.IsNewSession;

            if (isNewSession)
            {
                if (page.IsCallback)
                {
                    ASPxWebControl.RedirectOnCallback(redirectUrl);
                }
                else
                {
                    // Response.Redirect(string) ends the response with a ThreadAbortException, so
                    // the return below is not reached on this path.
                    page.Response.Redirect(redirectUrl);
                }
                return true;
            }
            return false;
        }

        public static string FormulateButtonEvent(string parm)
        {
            string buttonClick = "function(s, e)";
            // Setting processOnServer to false stops the postback; the click instead sends parm
            // through the client object cbPanel, e.g. "close" gives
            // cbPanel.PerformCallback('close').
            buttonClick = buttonClick + "{e.processOnServer = false; cbPanel.PerformCallback('" + HttpUtility.JavaScriptStringEncode(parm) + "');}";
            return buttonClick;
        }

        public static string FormulatePopupClose(string parm)
        {
            
            // Stores the result in the parent window's hdnField under 'PopupResult', then hides
            // popupWin; both client objects must exist on the parent page.
            string retVal = "script|window.parent.hdnField.Set('PopupResult', '"+ HttpUtility.JavaScriptStringEncode(parm) +"');";
            retVal += "window.parent.popupWin.Hide();";
            return retVal;

        }

        public static string FormulateReAssignEvent()
        {
            string buttonClick = "function(s, e)";
            buttonClick = buttonClick + "{e.processOnServer = false;}";
            return buttonClick;
        }

        public static string FormulateViewAttachEvent(string attachUrl,string fileName, string mapName)
        {
            // File and map names are URL-encoded first, then the whole URL is JavaScript-encoded
            // for the quoted argument.
            string url = attachUrl + "?type=downloadDirect&filename=" + HttpUtility.UrlEncode(fileName) + "&mapName=" + HttpUtility.UrlEncode(mapName);
            string retVal = "script|showWindow('" + HttpUtility.JavaScriptStringEncode(url) + "');";
            return retVal;
        }

        public static string FormulateNoteEvent(Page page, string noteType, string title, string subTitle, string content, bool enabled)
        {
            // The note body travels through session state, not the script; only the type, the
            // titles and the enabled flag, written as "true" or "false", go into the ShowNote
            // call.
            page.Session["NoteText"] = content;
            string retVal = "script|ShowNote('" + HttpUtility.JavaScriptStringEncode(noteType) + "', '" + HttpUtility.JavaScriptStringEncode(title) + "', '" + HttpUtility.JavaScriptStringEncode(subTitle) + "'," + enabled.ToString().ToLower() + ");";
            return retVal;
        }

        public static string GetIPAddress(HttpContext context)
        {
            // X-Forwarded-For may hold a comma-separated chain; the first entry is taken
            // untrimmed, and REMOTE_ADDR is used when the header is absent or empty.
            string ip = context.Request.ServerVariables["HTTP_X_FORWARDED_FOR"];

            if (!string.IsNullOrEmpty(ip))
            {
                string[] ipRange = ip.Split(',');
                if (ipRange.Length > 0)
                {
                    return ipRange[0];
                }
            }
            return context.Request.ServerVariables["REMOTE_ADDR"];
        }

        /// <summary>
        /// Parameters must match exactly; an unknown parameter, or a Cancel that returns false,
        /// leaves e.Result unchanged. A failed interface cast or a null parameter is caught and
        /// returned as an error string.
        /// </summary>
        public static void PerformCallback(object control, DevExpress.Web.ASPxCallback.CallbackEventArgs e)
        {
            try
            {
                if (e.Parameter.Equals("close"))
                {
                    if (((IBaseControl)control).Cancel())
                        e.Result = "script|closeWindow('close');";
                }

                if (e.Parameter.Equals("dialogClose"))
                {
                    if (((IBaseControl)control).Cancel())
                        e.Result = UIUtilities.FormulatePopupClose("");
                }

                if (e.Parameter.Equals("dialogSave"))
                {
                    e.Result = ((IUserDialog)control).Commit();
                }
            }
            catch (Exception ex)
            {
                e.Result = UIUtilities.ShowError("There was an error processing the update", ex, null);
            }
           
        }

        /// <summary>
        /// Convert.ToString on a boxed enum value gives its member name, so each item is built from
        /// the name twice.
        /// </summary>
        public static void BuildCombo(ASPxComboBox source, Type enumType, Enum initialValue)
        {
            int selIndex = -1;
            source.Items.Clear();
            Array enumValues = Enum.GetValues(enumType);
            string[] enumNames = Enum.GetNames(enumType);
            for (int i = 0; i < enumNames.Length; i++)
            {
                if (initialValue != null && initialValue.Equals(enumValues.GetValue(i)))
                    selIndex = i;
                source.Items.Add(new ListEditItem(Convert.ToString(enumValues.GetValue(i)), enumNames[i]));
            }

            // A null initialValue leaves nothing selected; a value not found among the members
            // clears the combo's Value.
            if (initialValue != null)
            {
                if (selIndex == -1)
                    source.Value = null;
                else
                    source.SelectedIndex = selIndex;
            }

        }

        /// <summary>
        /// Only the first error per column is kept; later texts for the same column are ignored.
        /// </summary>
        public static void AddGridError(Dictionary<GridViewColumn, string> errors, GridViewColumn column, string errorText)
        {
            if (errors.ContainsKey(column))
                return;
            errors[column] = errorText;
        }
    }
}
