/*
 * Declares contracts for UI pages and tools. Pages handle connect and disconnect and save-to-flash
 * start and end notices, and answer whether they can be left, whether data changed and which
 * shared controls to show. Sub-tools raise upload, download and error events and handle apply,
 * cancel and offline buttons. MultiSubToolsInterface picks a sub-tool by name.
 */
using GeneralServicesForTools;

namespace GeneralServices
{
    public interface CynevexPageCommunicationInterface
    {
        void Connect();
        void Disconnect(bool isCommunicationError=false);
    }

    public interface CynevexGeneralButtonsInterface
    {
        void SaveToFlashStarted();
        void SaveToFlashEnded();
    }

    public interface CynevexPageBaseInterface
    {
        bool IsCanExitPage();
        bool IsDataChanged();
        void Close();
        bool IsAllowedConnected();
        bool DoShowCommunicationCombo();
        bool DoShowGeneralButtons();
        bool DoShowAxisCombo();
        void AxisChanged(string axis);
        void ViewChanged(string newView);

        bool CynevexWindoDoHandleCommunicationError();
    }

    public interface SubToolInterface
    {
        event SimpleEvent UploadEndedEvent;
        event SimpleEvent DownloadEndedEvent;
        event SimpleEvent ErrorEvent;

        void BTN_CancelChanges_Click();
        void BTN_ApplyChanges_Click();
        void BTN_OffLine_Click();

        string Axis { get; set; }
        int MoreData { get; set; }
    }

    public interface MultiSubToolsInterface
    {
        void SetTool(string subToolName);
    }
}
