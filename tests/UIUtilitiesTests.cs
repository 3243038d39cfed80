/*
 * Tests UIUtilities without a server. A Dialog fake steers the Cancel and Commit answers that
 * PerformCallback relays, and plain ASPx controls and error dictionaries check the other helpers.
 */
using System;
using System.Collections.Generic;
using DevExpress.Web.ASPxCallback;
using DevExpress.Web.ASPxEditors;
using DevExpress.Web.ASPxGridView;
using Xunit;
using ZALLAFEN.DXWebForm.Engine.Interfaces;
using ZALLAFEN.DXWebForm.Engine.Utilities;

namespace ZALLAFEN.DXWebForm.Engine.Tests
{
    public class UIUtilitiesTests
    {
        private enum Color
        {
            Red,
            Green,
            Blue
        }

        private class Dialog : IBaseControl, IUserDialog
        {
            /// <summary>
            /// False by default, so Cancel refuses to close unless a test sets it.
            /// </summary>
            public bool AllowClose;
            /// <summary>
            /// When set, Cancel throws it, to reach PerformCallback's error path.
            /// </summary>
            public Exception Failure;

            public void ShowUI()
            {
            }

            public bool Cancel()
            {
                if (Failure != null)
                    throw Failure;
                return AllowClose;
            }

            public object[] CreateButtonPanel()
            {
                return null;
            }

            public void Callback(CallbackEventArgs e)
            {
            }

            public string Commit()
            {
                return "script|saved();";
            }
        }

        /// <summary>
        /// Throwing gives the exception a stack trace, which ShowError's "Stack Trace" section
        /// needs.
        /// </summary>
        private static Exception Thrown(string message, Exception inner)
        {
            try
            {
                throw new InvalidOperationException(message, inner);
            }
            catch (Exception ex)
            {
                return ex;
            }
        }

        [Fact]
        public void ShowErrorGivesErrorOrAlertWithFocus()
        {
            Exception exc = Thrown("outer", new ArgumentException("inner"));

            // Newlines come out as backslash-n, so the text stays on one line. A
            // ClientInstanceName turns the error into an alert followed by a Focus call on that
            // name.
            string error = UIUtilities.ShowError("Save failed", exc, new ASPxTextBox());
            string script = UIUtilities.ShowError("Save failed", exc, new ASPxTextBox { ClientInstanceName = "txtName" });

            Assert.StartsWith("error|Save failed - outer\\nStack Trace\\n", error);
            Assert.Contains("\\nInner Exception:\\ninner\\nStackTrace:", error);
            Assert.DoesNotContain("\n", error);
            Assert.StartsWith("script|alert('Save failed - outer\\nStack Trace\\n", script);
            Assert.EndsWith("');txtName.Focus()", script);
        }

        [Fact]
        public void FormulatedScriptsEncodeTheirValues()
        {
            // A double quote comes out as backslash-quote inside the script's string; in
            // FormulatePopupClose below, a backslash is doubled.
            Assert.Equal("function(s, e){e.processOnServer = false; cbPanel.PerformCallback('say \\\"hi\\\"');}", UIUtilities.FormulateButtonEvent("say \"hi\""));
            Assert.Equal("function(s, e){e.processOnServer = false;}", UIUtilities.FormulateReAssignEvent());
            Assert.Equal("script|window.parent.hdnField.Set('PopupResult', 'a\\\\b');window.parent.popupWin.Hide();", UIUtilities.FormulatePopupClose("a\\b"));
            // A space in the file name becomes "+" and "/" becomes "%2f", as URL encoding gives.
            Assert.Equal("script|showWindow('/att.ashx?type=downloadDirect&filename=my+file.txt&mapName=m%2f1');", UIUtilities.FormulateViewAttachEvent("/att.ashx", "my file.txt", "m/1"));
        }

        [Fact]
        public void PerformCallbackAnswersEachParameter()
        {
            Dialog dialog = new Dialog { AllowClose = true };
            CallbackEventArgs close = new CallbackEventArgs("close");
            CallbackEventArgs dialogClose = new CallbackEventArgs("dialogClose");
            CallbackEventArgs dialogSave = new CallbackEventArgs("dialogSave");
            UIUtilities.PerformCallback(dialog, close);
            UIUtilities.PerformCallback(dialog, dialogClose);
            UIUtilities.PerformCallback(dialog, dialogSave);

            Assert.Equal("script|closeWindow('close');", close.Result);
            Assert.Equal(UIUtilities.FormulatePopupClose(""), dialogClose.Result);
            Assert.Equal("script|saved();", dialogSave.Result);
        }

        [Fact]
        public void PerformCallbackKeepsWindowOpenOrReportsError()
        {
            CallbackEventArgs refused = new CallbackEventArgs("close");
            CallbackEventArgs failed = new CallbackEventArgs("close");
            // A new Dialog refuses to close, so Result stays null and the window stays open.
            UIUtilities.PerformCallback(new Dialog(), refused);
            UIUtilities.PerformCallback(new Dialog { Failure = new InvalidOperationException("busy") }, failed);

            Assert.Null(refused.Result);
            Assert.StartsWith("error|There was an error processing the update - busy", failed.Result);
        }

        [Fact]
        public void BuildComboSelectsTheInitialValue()
        {
            ASPxComboBox matched = new ASPxComboBox();
            ASPxComboBox unmatched = new ASPxComboBox();
            ASPxComboBox noInitial = new ASPxComboBox();
            UIUtilities.BuildCombo(matched, typeof(Color), Color.Green);
            UIUtilities.BuildCombo(unmatched, typeof(Color), Color.Blue);
            // An undefined enum value leaves nothing selected, even after the call before it
            // selected Blue.
            UIUtilities.BuildCombo(unmatched, typeof(Color), (Color)7);
            // A preselected item "x" is replaced; with a null initial value, the first enum name,
            // Red, is selected.
            noInitial.Items.Add(new ListEditItem("x", "x"));
            noInitial.SelectedIndex = 0;
            UIUtilities.BuildCombo(noInitial, typeof(Color), null);

            // The items are the enum names in declaration order, and Value is the name as a string
            // rather than the enum.
            Assert.Equal(new[] { "Red", "Green", "Blue" }, matched.Items.ConvertAll(i => i.Text));
            Assert.Equal("Green", matched.Value);
            Assert.Null(unmatched.Value);
            Assert.Equal("Red", noInitial.Value);
        }

        [Fact]
        public void AddGridErrorKeepsTheFirstError()
        {
            Dictionary<GridViewColumn, string> errors = new Dictionary<GridViewColumn, string>();
            GridViewColumn column = new GridViewColumn();
            // A second error for the same column is dropped, so "required" stays.
            UIUtilities.AddGridError(errors, column, "required");
            UIUtilities.AddGridError(errors, column, "too long");

            Assert.Equal("required", errors[column]);
        }
    }
}
