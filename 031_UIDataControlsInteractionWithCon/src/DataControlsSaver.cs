/*
 * Sends one of two fixed commands, ASave or ASaveErrTab, through the communicator and turns the
 * controller's reply into events. Save and SaveErrTab share one registration and one reply
 * handler, so a reply does not show which of the two it answers. An ERR reply or no reply raises ErrorEvent,
 * any other reply raises SaveEndedEvent, and Log4NetWrapper.Instance.SaveFinish is set for ERR and
 * OK replies.
 */
using System;
using System.Windows.Controls;

using GeneralServicesForTools;
using GeneralServices;

using IxveDor;

using Communication;
namespace UIDataControlsInteractionWithController
{
    public class DataControlsSaver
    {
        #region Events

        /// <summary>
        /// Raised when the reply contains ERR or none comes; SaveEndedEvent is then not raised.
        /// </summary>
        public event SimpleEvent ErrorEvent;
        /// <summary>
        /// Raised for every reply without ERR, including replies that lack OK.
        /// </summary>
        public event SimpleEvent SaveEndedEvent;

        #endregion

        /// <summary>
        /// Written by Register in the constructor and passed with both sends.
        /// </summary>
        private ulong m_CommunicatorId = 0;


        public DataControlsSaver()
        {
            //Initiallize the DalvaTroCommunicator instance and also register to the communicator server
            DalvaTroCommunicator.Instance.Register(DalvaTroCommunicatorEvent, ref m_CommunicatorId);
        }

        /// <summary>
        /// The save command will send a special command,
        /// all the data will saved in the controller
        /// </summary>
        public void Save()
        {
            //We need the connection handler for the communication instance
            CommHandler commHandler = ConnHandlerList.Instance.GetConnection(ConnHandlerList.Instance.CurrentConnectionIndex);
            // With no current connection nothing is sent and no event is raised.
            if (commHandler == null)
                return;

            // 10000 is the wait limit passed with the command, longer than the 3500 used for each
            // parameter download.
            DalvaTroCommunicator.Instance.Send(m_CommunicatorId,
                                                    "ASave\r",
                                                    commHandler, 10000d);
        }

        /// <summary>
        /// A special command to save error tab
        /// </summary>
        public void SaveErrTab()
        {
            //We need the connection handler for the communication instance
            CommHandler commHandler = ConnHandlerList.Instance.GetConnection(ConnHandlerList.Instance.CurrentConnectionIndex);
            if (commHandler == null)
                return;

            DalvaTroCommunicator.Instance.Send(m_CommunicatorId,
                                                    "ASaveErrTab\r",
                                                    commHandler, 10000d);
        }


        /// <summary>
        /// The even of the DalvaTroCommunicator
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DalvaTroCommunicatorEvent(object sender, DalvaTroCommunicatorEventArgs e)
        {
            // A save that gets no reply ends with ErrorEvent, so callers waiting for the end go on.
            switch (e.TheEventType)
            {
                case DalvaTroCommunicatorEventArgs.EventType.MessageReceived:
                    {
                        HandleReplayForSave(e);
                        break;
                    }
                case DalvaTroCommunicatorEventArgs.EventType.Timeout:
                    {
                        if (ErrorEvent != null)
                            ErrorEvent(this, new SimpleEvent_EventArgs());
                        break;
                    }
                   
                default:
                    break;
            }
        }

        /// <summary>
        /// Handle the replay for save command
        /// </summary>
        /// <param name="e"></param>
        private void HandleReplayForSave(DalvaTroCommunicatorEventArgs e)
        {
            // ERR is checked before OK, so a reply containing both counts as an error; Services
            // gets null because no control is tied to a save.
            if (e.MessageFromController.Contains("ERR"))
            {
                HandleControllerError(e);

                if (ErrorEvent != null)
                    ErrorEvent(this, new SimpleEvent_EventArgs());

                // SaveFinish is set on error too, so it marks the save attempt as over rather than
                // successful.
                Log4NetWrapper.Instance.SaveFinish = true;

                return;
            }
            else if (e.MessageFromController.Contains("OK"))
            {
                // A reply with neither ERR nor OK leaves SaveFinish unchanged but still raises
                // SaveEndedEvent.
                Log4NetWrapper.Instance.SaveFinish = true;
            }


            if (SaveEndedEvent != null)
                SaveEndedEvent(this, new SimpleEvent_EventArgs());
        }

        /// <summary>
        /// Hands an error reply to the shared error handler. Kept out of HandleReplayForSave because the
        /// handler's signature names a WPF control, which Mono cannot load, so replies without an
        /// error still get through there.
        /// </summary>
        private string HandleControllerError(DalvaTroCommunicatorEventArgs e)
        {
            Services services = new Services();
            return services.HandlerErrorFromController(e, null);
        }
    }
}
