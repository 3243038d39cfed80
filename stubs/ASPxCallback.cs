// Stand-in for DevExpress's ASPx controls: only the members this library calls.
using System;
using System.Web.UI;
using DevExpress.Web.ASPxClasses;

namespace DevExpress.Web.ASPxCallback
{
    public class CallbackEventArgs : EventArgs
    {
        public CallbackEventArgs(string parameter)
        {
            Parameter = parameter;
        }

        public string Parameter { get; private set; }
        public string Result { get; set; }
    }

    /// <summary>
    /// Answers an ASP.NET client callback with the Result that its Callback handler sets.
    /// </summary>
    public class ASPxCallback : ASPxWebControl, ICallbackEventHandler
    {
        private string result;

        public event EventHandler<CallbackEventArgs> Callback;

        void ICallbackEventHandler.RaiseCallbackEvent(string eventArgument)
        {
            CallbackEventArgs e = new CallbackEventArgs(eventArgument);
            if (Callback != null)
                Callback(this, e);
            result = e.Result;
        }

        string ICallbackEventHandler.GetCallbackResult()
        {
            return result;
        }
    }
}
