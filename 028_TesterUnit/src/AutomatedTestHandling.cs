/*
 * Runs one test either as a chain of single actions or, when its first action is a Function, by
 * handing the whole test to AutomaticFunctionTestHandler. It reports the outcome through
 * EndOfTestEventHandler. In the action chain, RunSingleAction starts the action at
 * m_CurrentActionIndex and SingleActionHndler raises ActionEndedEvent. ActionEndedEventHandler
 * then moves the index on, records GetValue results and starts the next action, until one result
 * is invalid or the list is used up. Every path ends in EndTest, including helper errors and
 * caught exceptions; EndTest raises the event with the measured-value lists and then drops them,
 * so the next test starts with none. Progress items from the function path are passed on through
 * SingleItemEndedEvent.
 */
using System;
using System.Collections.Generic;
using Communication;
using GeneralServicesForTools;
using System.IO;

namespace TesterUnit
{

    public class AutomatedTestHandling
    {
        /// <summary>
        /// Raised once per finished test with pass or fail, a description and the measured-value
        /// lists. The description is the failing GetValue command, otherwise empty. The lists are
        /// null when no GetValue action reported a value.
        /// </summary>
        public event EndOfTestEvent EndOfTestEventHandler;

        private CommHandler m_CommRs232Handler;
        private CommHandler m_CommCanHandler;

        /// <summary>
        /// Position in m_ActionsList of the action now running. Equal to Count means every action
        /// passed; above Count means Stop was called while an action ran.
        /// </summary>
        private int m_CurrentActionIndex;
        private List<TestSingleAction> m_ActionsList;

        /// <summary>
        /// Timeout handed to every single action, and to the function path as its default time.
        /// </summary>
        private int m_TimeToWaitForRegularAction;

        /// <summary>
        /// Parallel lists: entry i is the i-th GetValue result and whether it was valid. They are
        /// created on the first GetValue result and set back to null in EndTest.
        /// </summary>
        private List<string> m_TestsMeasuredValues;
        private List<bool> m_IsTestsMeasuredValuesValid;
        private string m_BootFile;
        private string m_FirmwareFile;
        private string m_FpgaFile;
        /// <summary>
        /// Passed to each single action's Start; the function path does not receive it.
        /// </summary>
        private double m_BurnInTime;

        private SingleActionHndler m_SingleActionHndler;
        private AutomaticFunctionTestHandler m_AutomaticFunctionTestHandler;
        
        public event SimpleEvent SingleItemEndedEvent;

        /// <summary>
        /// Both helpers are created and subscribed once here and are reused for every StartTest
        /// call.
        /// </summary>
        public AutomatedTestHandling(int timeToWaitForRegularAction,
                                     CommHandler commRs232Handler,
                                     CommHandler commCanHandler)
        {
            m_TimeToWaitForRegularAction = timeToWaitForRegularAction;
            m_CommRs232Handler = commRs232Handler;
            m_CommCanHandler = commCanHandler;
            m_SingleActionHndler = new SingleActionHndler();
            m_SingleActionHndler.ActionEndedEvent += new SingleActionHndler.ActionEvent(ActionEndedEventHandler);
            m_SingleActionHndler.ErrorEvent += new SimpleEvent(HandleError);

            m_AutomaticFunctionTestHandler = new AutomaticFunctionTestHandler();
            m_AutomaticFunctionTestHandler.ErrorEvent += new SimpleEvent(HandleError);
            m_AutomaticFunctionTestHandler.ProcessEndedEvent += new SimpleEvent(ProcessEndedEventHandler);
            m_AutomaticFunctionTestHandler.SingleItemEndedEvent += new SimpleEvent(HandleSingleItemEnded);
        }

        public void Stop()
        {
            if (m_ActionsList != null)
            {
                // Pushing the index to the end does not abort the running action; when it ends,
                // RunSingleAction sees the index beyond the end of the list and ends the test as failed.
                m_CurrentActionIndex = m_ActionsList.Count;
            }
        }

        public void StartTest(TestData theTest, string bootFile, string firmwareFile, string fpgaFile, double burnInTime)
        {
            Log4NetWrapper.Instance.LogInfo("AutomatedTestHandling", "StartTest()", theTest.TestName);
            try
            {
                // The paths and burn-in time are kept in fields because later steps,
                // GetFpgaVersion and RunSingleAction, read them after this call returns.
                m_BootFile = bootFile;
                m_FirmwareFile = firmwareFile;
                m_FpgaFile = fpgaFile;
                m_BurnInTime = burnInTime;
                // A test without actions passes at once.
                if (theTest.TestActions.Count == 0)
                {
                    EndTest(true, "", m_TestsMeasuredValues, m_IsTestsMeasuredValuesValid);
                }
                else
                {
                    // Only the first action's type decides the path. A Function there sends the
                    // whole test to the function handler, and this class runs none of the test's
                    // actions itself.
                    if (theTest.TestActions[0].ActionType == TestSingleAction.TestActionType.Function)
                    {
                        m_AutomaticFunctionTestHandler.RunFunction(theTest, m_CommRs232Handler, m_CommCanHandler, m_TimeToWaitForRegularAction, bootFile, firmwareFile, fpgaFile);
                    }
                    else
                    {
                        // The list is held by reference, not copied, and the index restarts at 0
                        // for each test.
                        m_ActionsList = theTest.TestActions;
                        m_CurrentActionIndex = 0;
                        RunSingleAction();
                    }
                }
            }
            catch (System.Exception error)
            {
                // An exception while starting either path fails the test; for example, an unknown
                // comm type makes Enum.Parse in RunFunction throw.
                Log4NetWrapper.Instance.LogError("AutomatedTestHandling", "StartTest()", error.Message);
                EndTest(false, "", m_TestsMeasuredValues, m_IsTestsMeasuredValuesValid);
            }
        }

        private void RunSingleAction()
        {
            Log4NetWrapper.Instance.LogInfo("AutomatedTestHandling", "RunSingleAction()", "");
            // With 3 actions, the third one ending leaves the index at 3, which equals Count, so
            // the test passes. After Stop the index ends up at 4, so the comparison is false and
            // the test fails.
            if (m_CurrentActionIndex >= m_ActionsList.Count)
            {
                EndTest(m_CurrentActionIndex == m_ActionsList.Count, "", m_TestsMeasuredValues, m_IsTestsMeasuredValuesValid);
                return;
            }
            try
            {
                TestSingleAction currAction = m_ActionsList[m_CurrentActionIndex];
                Log4NetWrapper.Instance.LogDebug("AutomatedTestHandling", "RunSingleAction()", currAction.Command);
                // Normalises the comm type so Enum.Parse can read it: "RS-232" in any letter case,
                // or an empty value, becomes "RS_232". The change is written into the action
                // object itself, so it stays in the test data.
                if ((currAction.CommType.ToUpper() == "RS-232") || (currAction.CommType == ""))
                {
                    currAction.CommType = "RS_232";
                }

                // Enum.Parse here is case-sensitive and throws on any other name, and the catch
                // below turns that into a failed test. A parsed member other than RS_232 or CAN
                // leaves commHandler null.
                CommHandler.CommTypes commType = (CommHandler.CommTypes)System.Enum.Parse(typeof(CommHandler.CommTypes), currAction.CommType);
                CommHandler commHandler = null;

                if (commType == CommHandler.CommTypes.RS_232)
                {
                    commHandler = m_CommRs232Handler;
                }
                else if (commType == CommHandler.CommTypes.CAN)
                {
                    commHandler = m_CommCanHandler;
                }

                string fpgaVersion = "";
                // The FPGA version file is read only when the action checks the "FpgaVersion"
                // parameter; otherwise an empty version is passed.
                if ((currAction.CheckTestResult != null) &&
                    (currAction.CheckTestResult.Parameter == "FpgaVersion"))
                {
                    fpgaVersion = this.GetFpgaVersion();
                }

                // The outcome of this action comes back through ActionEndedEvent or ErrorEvent,
                // which continue the chain or end it.
                m_SingleActionHndler.Start(currAction, m_TimeToWaitForRegularAction, commHandler, fpgaVersion,m_BurnInTime);
            }
            catch (System.Exception error)
            {
                Log4NetWrapper.Instance.LogError("AutomatedTestHandling", "RunSingleAction()", error.Message);
                EndTest(false, "", m_TestsMeasuredValues, m_IsTestsMeasuredValuesValid);
            }
        }

        /// <summary>
        /// Reads the first line of a .ver file beside the FPGA file: "top.bit" reads "top.ver", and
        /// "top" also reads "top.ver". A null FPGA path gives an empty version. A missing or empty
        /// .ver file throws, and RunSingleAction then fails the test.
        /// </summary>
        private string GetFpgaVersion()
        {
            Log4NetWrapper.Instance.LogDebug("AutomatedTestHandling", "GetFpgaVersion()", "");
            if(m_FpgaFile == null)
            {
                return "";
            }

            string fileName = "";
            int dotIndex = m_FpgaFile.LastIndexOf(".");
            if (dotIndex < 0)
            {
                fileName = m_FpgaFile + ".ver";
            }
            else
            {
                fileName = m_FpgaFile.Substring(0, dotIndex) + ".ver";
            }

            string[] lines = System.IO.File.ReadAllLines(fileName);
            return lines[0];
        }

        private void ActionEndedEventHandler(object sender, SingleActionHndler.SingleActionHndler_EventArgs e)
        {
            Log4NetWrapper.Instance.LogDebug("AutomatedTestHandling", "ActionEndedEvent()", "");
            try
            {
                // The index moves on first, so an action that ends after Stop pushes it past
                // Count.
                m_CurrentActionIndex++;
                string commandString = "";
                // Only GetValue actions add to the measured lists and supply the command used as
                // the failure description. Other actions that fail give an empty description.
                if ((e.TestSingleAction != null) && 
                    (e.TestSingleAction.ActionType == TestSingleAction.TestActionType.GetValue))
                {
                    if (m_TestsMeasuredValues == null)
                    {
                        m_TestsMeasuredValues = new List<string>();
                        m_IsTestsMeasuredValuesValid = new List<bool>();
                    }

                    // Both lists get exactly one entry per GetValue, so their indexes stay aligned
                    // for the report.
                    m_TestsMeasuredValues.Add(e.Value.ToString());
                    m_IsTestsMeasuredValuesValid.Add(e.IsValid);
                    commandString = e.TestSingleAction.Command;
                }
                // The first invalid result ends the test as failed, and the later actions are not
                // started.
                if (!e.IsValid)
                {
                    EndTest(e.IsValid, commandString, m_TestsMeasuredValues, m_IsTestsMeasuredValuesValid);
                }
                else
                {
                    RunSingleAction();
                }
            }
            catch (System.Exception error)
            {
                Log4NetWrapper.Instance.LogError("AutomatedTestHandling", "ActionEndedEvent()", error.Message);
                EndTest(false, "", m_TestsMeasuredValues, m_IsTestsMeasuredValuesValid);
            }
        }

        /// <summary>
        /// The event is raised before the fields are cleared, so listeners receive this run's
        /// lists. The fields then go to null, and the list objects remain only with the event args.
        /// </summary>
        private void EndTest(bool isPassed, string description,
                             List<string> testsMeasuredValues, List<bool> isTestsMeasuredValuesValid)
        {
            Log4NetWrapper.Instance.LogInfo("AutomatedTestHandling", "EndTest()", "");
            if (EndOfTestEventHandler != null)
            {
                EndOfTestEventArgs args = new EndOfTestEventArgs(isPassed, description, testsMeasuredValues, isTestsMeasuredValuesValid);
                EndOfTestEventHandler(this, args);
            }

            m_TestsMeasuredValues = null;
            m_IsTestsMeasuredValuesValid = null;
        }

        /// <summary>
        /// An error from either helper fails the test, with whatever values were collected so far.
        /// </summary>
        private void HandleError(object sender, SimpleEvent_EventArgs e)
        {
            EndTest(false, "", m_TestsMeasuredValues, m_IsTestsMeasuredValuesValid);
        }

        /// <summary>
        /// Completion of the function path counts as a pass; that path adds no measured values
        /// here.
        /// </summary>
        private void ProcessEndedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            EndTest(true, "", m_TestsMeasuredValues, m_IsTestsMeasuredValuesValid);
        }

        /// <summary>
        /// Passes on progress from the function path with the original sender unchanged.
        /// </summary>
        private void HandleSingleItemEnded(object sender, SimpleEvent_EventArgs e)
        {
            if (SingleItemEndedEvent != null)
            {
                SingleItemEndedEvent(sender, e);
            }
        }
    }
}
