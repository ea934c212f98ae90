/*
 * Runs a Function-type test. It picks the comm handler from the first action's comm type, then
 * starts a download runner chosen by the test's exact name. Each run creates a fresh runner,
 * subscribes to its events, and passes error, completion and per-item events on to its own
 * subscribers, with the runner as sender.
 */
using System;
using System.Windows.Forms;

using Communication;
using GeneralServicesForTools;

namespace TesterUnit
{
    public class AutomaticFunctionTestHandler
    {

        public event SimpleEvent ErrorEvent;
        public event SimpleEvent ProcessEndedEvent;
        public event SimpleEvent SingleItemEndedEvent;

        public void RunFunction(TestData theTest, CommHandler commRs232Handler, CommHandler commCanHandler, int timeToWaitForRegularAction, string bootFile, string firmwareFile, string f86AFile)
        {
            Log4NetWrapper.Instance.LogInfo("AutomaticFunctionTestHandler", "RunFunction()", theTest.TestName);
            
            // The test's own estimate wins when it is 0 or more, so an estimate of 60000 is used
            // as 60000. The value -1, left when the XML has no estimate or an unparsable one,
            // keeps timeToWaitForRegularAction.
            int testEstimatedTimeMS = timeToWaitForRegularAction;
            if (theTest.TestEstimatedTimeMilliSec >= 0)
            {
                testEstimatedTimeMS = theTest.TestEstimatedTimeMilliSec;
            }

            // Same normalisation as for single actions: "RS-232" in any letter case, or an empty
            // value, becomes "RS_232", written back into the action.
            if (theTest.TestActions[0].CommType.ToUpper() == "RS-232" || theTest.TestActions[0].CommType == "")
            {
                theTest.TestActions[0].CommType = "RS_232"; ;
            }

            // An unknown name makes Enum.Parse throw; nothing here catches it, so the caller's
            // catch in StartTest fails the test.
            CommHandler.CommTypes commType = (CommHandler.CommTypes)Enum.Parse(typeof(CommHandler.CommTypes), theTest.TestActions[0].CommType);

            CommHandler commHandler = null;
            if (commType == CommHandler.CommTypes.CAN)
            {
                commHandler = commCanHandler;
            }
            else if (commType == CommHandler.CommTypes.RS_232)
            {
                commHandler = commRs232Handler;
            }

            // Only these two names start work; any other name starts no runner and raises no
            // event.
            if (theTest.TestName == "Download Controller Firmware")
            {
                DownloadFirmeare(commHandler, firmwareFile, testEstimatedTimeMS, timeToWaitForRegularAction);
            }
            else if (theTest.TestName == "Download Controller Parameters")
            {
                DownloadParameters(commHandler,testEstimatedTimeMS, timeToWaitForRegularAction);
            }
        }

        void DownloadFirmeare(CommHandler commHandler, string firmwareFile, int testEstimatedTime, int timeToWaitForRegularAction)
        {
            RunDownloadFirmwareTest test = new RunDownloadFirmwareTest();
            test.ErrorEvent += new SimpleEvent(HandleError);
            test.ProcessEndedEvent += new SimpleEvent(ProcessEndedEventHandler);
            // The runner's SendLineEvent is reported upward as one finished item.
            test.SendLineEvent += new SimpleEvent(SingleItemEndedHandler);
            test.Start(commHandler, firmwareFile, testEstimatedTime, timeToWaitForRegularAction);
        }

        void DownloadParameters(CommHandler commHandler, int testEstimatedTime, int timeToWaitForRegularAction)
        {
            RunDownloadParametersTest test = new RunDownloadParametersTest();
            test.ErrorEvent += new SimpleEvent(HandleError);
            // DownloadEndedEvent counts as completion, and ItemEndedEvent as one finished item.
            test.DownloadEndedEvent += new SimpleEvent(ProcessEndedEventHandler);
            test.ItemEndedEvent += new SimpleEvent(SingleItemEndedHandler);

            test.Start(commHandler,timeToWaitForRegularAction);
        }

        /// <summary>
        /// This relay, like the two below it, passes sender and args through unchanged and does
        /// nothing when nobody is subscribed.
        /// </summary>
        void HandleError(Object sender, SimpleEvent_EventArgs e)
        {

            if (ErrorEvent != null)
            {
                ErrorEvent(sender, e);
            }
          }

        void ProcessEndedEventHandler(Object sender, SimpleEvent_EventArgs e)
        {

            if (ProcessEndedEvent != null)
            {
                ProcessEndedEvent(sender, e);
            }
        }


        void SingleItemEndedHandler(Object sender, SimpleEvent_EventArgs e)
        {

            if (SingleItemEndedEvent != null)
            {
                SingleItemEndedEvent(sender, e);
            }
        }
    }
}
