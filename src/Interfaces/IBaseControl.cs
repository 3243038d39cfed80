/*
 * Declares the contracts that callback-driven controls implement: showing UI, cancelling, building
 * button panels and handling callbacks, plus object setup, dialog commit and wizard validation
 * hooks.
 */
using DevExpress.Web.ASPxCallback;

namespace ZALLAFEN.DXWebForm.Engine.Interfaces
{
    public interface IBaseControl
    {
        void ShowUI();
        bool Cancel();
        object[] CreateButtonPanel();
        void Callback(CallbackEventArgs e);
    }

    public interface IConstructor
    {
        void SetupObject(object[] args);
        void ReSetupObject(object[] args);
    }

    public interface IUserDialog
    {
        string Commit();
    }

    public interface IWizardDialog
    {
        string ServerValidate();
        bool IsValid(string returnString);
    }
}
