/*
 * Reads the current writable, flash-saved parameters from the connected controller and writes them
 * to a .par file next to the given .agf path. Start checks for a connection, registers with
 * DalvaTroCommunicator, builds the list of query strings from the controller message metadata, and
 * sends the first query. Each reply comes back through DalvaTroCommunicatorEvent, where an integer
 * reply is written to the file and triggers the next send, so only one query is outstanding at a
 * time. When the index passes the end of the list, the writer is closed and
 * UploadParametersEndedEvent reports the file path and the count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Communication;
using UIDataControlsInteractionWithController;
using GeneralServicesForTools;
using ParametersHandling;
using Microsoft.Win32;
using Charter;
using IxveDor;


namespace Charter
{
    public class UploadParameters
    {
        // *******************************
        // Classs Data Members
        // *******************************
        public event SimpleEvent UploadParametersEndedEvent;
        public event SimpleEvent ErrorEvent;
        /// <summary>
        /// Query strings in send order, each made of an axis letter, a mnemonic and, for arrays, a
        /// 1-based index in brackets.
        /// </summary>
        private List<String> m_ParametersToHandleList;
        /// <summary>
        /// Position of the query awaiting a reply; it advances only after an integer reply has been
        /// recorded.
        /// </summary>
        private int m_ParametersToHandleIndex;
        ParametersFileWriter m_ParametersFileWriter;
        /// <summary>
        /// Set by Register in Start and passed to every Send, so that replies are routed back to
        /// this instance.
        /// </summary>
        private UInt64 m_CommunicatorId;
        private string m_FilePath;

        public void Start(string filePath, int numberOfAxes)
        {
            // Without a connection, the ended event is raised with default arguments and nothing
            // is registered, read or written, so listeners get no path or count.
            int ci = ConnHandlerList.Instance.CurrentConnectionIndex;
            CommHandler ch = ConnHandlerList.Instance.GetConnection(ci);
            if (ch == null)
            {
                if (this.UploadParametersEndedEvent != null)
                {
                        SimpleEvent_EventArgs es = new SimpleEvent_EventArgs();
                        this.UploadParametersEndedEvent(this, es);
                }
                return;
            }
            // Registration comes before the first Send so that the first reply already reaches the
            // handler.
            DalvaTroCommunicator.Instance.Register(DalvaTroCommunicatorEvent, ref m_CommunicatorId);

            // For example, "job.agf" becomes "job.par". A path without ".agf" makes IndexOf return
            // -1, and Remove then throws.
            int indexInFilePath = filePath.IndexOf(".agf");
            filePath = filePath.Remove(indexInFilePath, ".agf".Length);
            m_FilePath = filePath + ".par";
            ReadParametersFile(m_FilePath, numberOfAxes);
            m_ParametersToHandleIndex = 0;
            SendNextParameter();
        }

        private void ReadParametersFile(string filePath, int numberOfAxes)
        {
            double firmwareVersion = ControllerIdentityContainer.Instance.FirmwareVersion;
            // A stored value of 2150 becomes 2.15, which is handed to the writer as text.
            firmwareVersion /= 1000;
            m_ParametersFileWriter = new ParametersFileWriter(filePath,
                ProductsContainer.Instance.ProductIdToName[ControllerIdentityContainer.Instance.ProductType]
                , firmwareVersion.ToString());
            m_ParametersToHandleList = new List<string>();
            List<ControllerMessagesData> controllerMessagesList = ControllerMessagesDataContainer.Instance.ControllerMessagesList;
            for (byte axisIndex = 0; axisIndex < numberOfAxes; axisIndex++)
            {
                foreach (ControllerMessagesData cmD in controllerMessagesList)
                {
                    if ((cmD.IsParameter == ControllerMessagesData.BoolData.True) &&
                        (cmD.IsSaveToFlash == ControllerMessagesData.BoolData.True) &&
                        (cmD.ReadOnly != ControllerMessagesData.BoolData.True))
                    {
                        // Axis index 0 takes every qualifying entry, while later axes skip entries
                        // marked not axis-related, so those entries are queried only once, with
                        // the prefix 'A'.
                        if ((axisIndex <= 0) || (cmD.IsAxisRelated != ControllerMessagesData.BoolData.False))
                        {
                            // Axis letters follow 'A' by index, so index 1 gives 'B'.
                            byte axisAsIndex = (byte)(Convert.ToByte('A') + axisIndex);
                            char axisAsChar = Convert.ToChar(axisAsIndex);
                            if (cmD.IsArray == ControllerMessagesData.BoolData.True)
                            {
                                // With MaxArrayIndex 3, axis B and a mnemonic "PM", this adds
                                // "BPM[1]", "BPM[2]" and "BPM[3]"; a MaxArrayIndex of 0 adds
                                // nothing.
                                for (int arrayIndex = 0; arrayIndex < cmD.MaxArrayIndex; arrayIndex++)
                                {
                                    m_ParametersToHandleList.Add(axisAsChar + cmD.Mnemonic + "[" + (arrayIndex + 1) + "]");
                                }
                            }
                            else
                            {
                                m_ParametersToHandleList.Add(axisAsChar + cmD.Mnemonic);
                            }
                        }
                    }
                }
            }
            // An empty list is reported only if ErrorEvent has a subscriber. Start still calls
            // SendNextParameter, which closes the writer and ends with a count of 0.
            if ((this.m_ParametersToHandleList.Count == 0) && (this.ErrorEvent != null))
            {
                SimpleEvent_EventArgs se = new SimpleEvent_EventArgs("No parameters");
                this.ErrorEvent(this, se);
            }

        }

        private void SendNextParameter()
        {
            if (m_ParametersToHandleIndex >= m_ParametersToHandleList.Count)
            {
                m_ParametersFileWriter.Close();
                if (this.UploadParametersEndedEvent != null)
                {
                    // The argument text is the path and the count joined by ';', for example
                    // "job.par;42".
                    SimpleEvent_EventArgs es = new SimpleEvent_EventArgs(this.m_FilePath + ";"+ m_ParametersToHandleList.Count);
                    this.UploadParametersEndedEvent(this, es);
                }
                return;
            }
            int ci = ConnHandlerList.Instance.CurrentConnectionIndex;
            CommHandler ch = ConnHandlerList.Instance.GetConnection(ci);
            // If the connection has gone mid-upload, the method returns without raising any event,
            // and no further reply arrives to continue the chain.
            if (ch == null)
            {

                return;
            }
            DalvaTroCommunicator.Instance.Send(m_CommunicatorId, (m_ParametersToHandleList[m_ParametersToHandleIndex] + "\r"), ch, 3500);
        }

        private void MsgReceivEvent(DalvaTroCommunicatorEventArgs e)
        {
            // Removes the prompt '>' and carriage returns from both ends before the reply is
            // checked or parsed.
            char[] trimArr = new char[] { '>', '\r' };
            String renode = e.MessageFromController.Trim(trimArr);
            // The check ignores case. The index is not advanced and nothing more is sent, so the
            // upload stops at this parameter.
            if (renode.ToUpper().Contains("ERR"))
            {
                GeneralServicesForTools.Log4NetWrapper.Instance.LogError("UploadParameters", "MsgReceivEvent()", renode);
                HandlerErrorFromController(e);
                if (this.ErrorEvent != null)
                {
                    SimpleEvent_EventArgs es = new SimpleEvent_EventArgs();
                    this.ErrorEvent(this, es);
                }
                return;
            }
            int intVal;
            // A reply that does not parse as an integer stops the upload as an error reply does.
            if (!int.TryParse(renode, out intVal))
            {
                GeneralServicesForTools.Log4NetWrapper.Instance.LogError("UploadParameters", "MsgReceivEvent()", renode);
                if (this.ErrorEvent != null)
                {
                    SimpleEvent_EventArgs es = new SimpleEvent_EventArgs();
                    this.ErrorEvent(this, es);
                }
                return;
            }
            // The value is stored under the current query string before the index moves on;
            // swapping these steps would pair each value with the next name.
            m_ParametersFileWriter.AddParameter(m_ParametersToHandleList[m_ParametersToHandleIndex], intVal);
            m_ParametersToHandleIndex++;
            SendNextParameter();
        }



        // Kept apart, so the reply handling loads where the WPF control type in its signature can't.
        private void HandlerErrorFromController(DalvaTroCommunicatorEventArgs e)
        {
            UIDataControlsInteractionWithController.Services temServices = new UIDataControlsInteractionWithController.Services();
            temServices.HandlerErrorFromController(e, null);
        }

        /// <summary>
        /// Timeouts and other event types are ignored, so a query that never gets a reply leaves
        /// the upload waiting with no event raised.
        /// </summary>
        private void DalvaTroCommunicatorEvent(object sender, DalvaTroCommunicatorEventArgs e)
        {
            switch (e.TheEventType)
            {
                case DalvaTroCommunicatorEventArgs.EventType.MessageReceived:
                    MsgReceivEvent(e);
                    break;

                case DalvaTroCommunicatorEventArgs.EventType.Timeout:
                    break;

                default:
                    break;
            }
        }
    }
}
