/*
 * Prepares an axis for jogging by reading its state and writing profile settings one command at a
 * time through the shared DalvaTroCommunicator, then starting a MoveHandling run. Start builds
 * the settings list, registers for replies and asks for MotorOn. DalvaTroCommunicatorEvent
 * routes each reply to MessageReceived, which picks the next request from the text of the command
 * just sent. m_MessagesIndex walks the list and advances on every reply that matches no known
 * query. SendNextCommand either sends the current entry or, once the list is exhausted and the
 * axis was found stopped, starts the move.
 */
using System;
using GeneralServicesForTools;
using System.Collections.Generic;
using System.Windows.Threading;
using UIDataControlsInteractionWithController;
using IxveDor;
using Communication;
using SelneNia;



namespace MotionLib
{
    public class MotionPanel_Jogging
    {
        /// <summary>
        /// Filled by Register and passed with every Send, so that replies come back to this
        /// instance's handler.
        /// </summary>
        ulong m_CommunicatorId;
        List<string> m_MessagesList;
        /// <summary>
        /// Position of the next list entry to send. It is reset to 0 when the status checks pass
        /// and raised by one for each setting reply.
        /// </summary>
        int m_MessagesIndex;
        string m_Axis;
        /// <summary>
        /// Set from the MotionStat reply. When true, the list is still written but no move is
        /// started at its end.
        /// </summary>
        bool m_IsMoving;
        CommHandler m_CommHandler;

        public event SimpleEvent ErrorEvent;
        public event SimpleEvent BeforeErrorHandlingEvent;
        public event SimpleEvent AfterErrorHandlingEvent;

       


        /// <summary>
        /// If no current connection exists, this returns after registering without sending anything
        /// and raises no event.
        /// </summary>
        public void Start(int acceleration, int deceleration, int emergencyDeceleration, int speed, int jerk, string axis)
        {
            m_Axis = axis;

            // начальная установка некоторых параметров , обязательных к определению для любого вида перемещения
            // и занесение их в список

            m_MessagesList = new List<string>();

            // Order matters: Jerk must stay at index 3, because MessageReceived removes that index
            // when the motor is on.
            m_MessagesList.Add(axis + "Accel=" + acceleration.ToString() + "\r");
            m_MessagesList.Add(axis + "Decel=" + deceleration.ToString() + "\r");
            m_MessagesList.Add(axis + "Speed=" + speed.ToString() + "\r");
            m_MessagesList.Add(axis + "Jerk=" + jerk.ToString() + "\r");
            m_MessagesList.Add(axis + "EmrgDec=" + emergencyDeceleration.ToString() + "\r");

            // регистрация в DalvaTroCommunicator

            IxveDor.DalvaTroCommunicator.Instance.Register(DalvaTroCommunicatorEvent, ref m_CommunicatorId);

            // получение текущего соединения

            CommHandler commHandler = ConnHandlerList.Instance.GetConnection(ConnHandlerList.Instance.CurrentConnectionIndex);

            if (commHandler == null)
            {

                return;
            }
            m_CommHandler = commHandler;

            // отправка команды чтения MotorOn

            IxveDor.DalvaTroCommunicator.Instance.Send(m_CommunicatorId, axis + "MotorOn" + "\r", m_CommHandler, 3500);

        }



        /// <summary>
        /// Error replies are recognised by their own text. All other replies are classified by the
        /// command that was sent.
        /// </summary>
        private void MessageReceived(DalvaTroCommunicatorEventArgs e)
        {
            ////// если получен ответ с ошибкой

            if (e.MessageFromController.Contains("ERR"))
            {

               

                // The two handling events bracket Services.HandlerErrorFromController, and
                // ErrorEvent follows. Nothing further is sent, so the chain stops.
                if (BeforeErrorHandlingEvent != null)
                    BeforeErrorHandlingEvent(this, new SimpleEvent_EventArgs());
                Services service = new Services();
                service.HandlerErrorFromController(e, null);

                if (AfterErrorHandlingEvent != null)
                    AfterErrorHandlingEvent(this, new SimpleEvent_EventArgs());
                if (ErrorEvent != null)
                    ErrorEvent(this, new SimpleEvent_EventArgs());

            }

            else
            {

                char[] chars = new char[] { '>', '\r' };
                string messageFromController = e.MessageFromController.Trim(chars);

                // если была отправка команды чтения MotorOn

                if (e.MessageSend.Contains("MotorOn"))
                {
                    int result;
                    // A reply that is not an integer leaves result at 0, so Jerk is kept.
                    int.TryParse(messageFromController, out result);
                    
                    if (result == 1)
                    {
                        // Of the five entries Accel, Decel, Speed, Jerk and EmrgDec, index 3 is
                        // Jerk, which leaves four settings to send.
                        m_MessagesList.RemoveAt(3); // если мотор включён,то не должна отправляться комманда Jerk
                    }

                    IxveDor.DalvaTroCommunicator.Instance.Send(m_CommunicatorId, m_Axis + "MotionStat" + "\r", m_CommHandler, 3500);

                    // Returning here keeps the MotorOn reply from advancing m_MessagesIndex or
                    // sending a setting.
                    return;
                }

                else if (e.MessageSend.Contains("MotionStat"))
                {
                    int result;
                    int.TryParse(messageFromController, out result);

                    // A zero status means stopped: sending starts from the first list entry, and a
                    // move can follow the last one.
                    if (result == 0)
                    {
                        m_IsMoving = false; // указывает на то,что предыдущее перемещение окончено                        
                        m_MessagesIndex = 0;

                    }
                    else
                    {
                        


                        m_IsMoving = true;

                        // A moving axis is asked for its motion mode.
                        IxveDor.DalvaTroCommunicator.Instance.Send(m_CommunicatorId, m_Axis + "MotionMode" + "\r", m_CommHandler, 3500);

                        return;


                    }                    

                }
                else if (e.MessageSend.Contains("MotionMode\r"))
                {
                    int result;
                    int.TryParse(messageFromController, out result);

                    // A nonzero mode shows a yellow dialog built from message codes 17 and 147 and
                    // ends the chain without raising an event.
                    if (result != 0)
                    {
                        SelneNia.ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(17),
                                           MessBoxShowData.Instance.GetDataDescriptionByCode(147),
                                           SelneNia.EDialogTheme.INFO, "", "", false);

                        return;
                    }


                    // Mode 0 lets the list be written from its start. m_IsMoving stays true, so
                    // SendNextCommand will not start a move after the last entry.
                    m_MessagesIndex = 0;
                    

                }
                else
                {
                    // Any other reply answers the setting just sent, so the next entry is chosen;
                    // e.g. after the reply to Speed the index goes from 2 to 3.
                    m_MessagesIndex = m_MessagesIndex + 1;
                }


                // отправка следующей команды из списка
                SendNextCommand();

                   
         

            }



        }



        private void SendNextCommand()
        {

            // With the motor off the list has five entries, so after the EmrgDec reply the index
            // is 5 and this branch runs.
            if (m_MessagesIndex >= m_MessagesList.Count)
            {
                if (m_IsMoving)
                {
                    return;
                }

                // A new MoveHandling is created for each run and started with the axis and 0. Its
                // end event goes to an empty handler, and its errors are passed on through
                // ErrorEvent.
                MoveHandling m_MoveHandling = new MoveHandling();
                m_MoveHandling.MotiondEndedEvent += MoveHandlingEndedEventHandler; // обработчик события для данного процесса

                m_MoveHandling.ErrorEvent += ErrorEventHandler;
                m_MoveHandling.Start(m_Axis, 0); // старт перемещения на 0


            }
            else
            {

                // Each entry is sent alone, and its reply comes back through MessageReceived and
                // advances the index.
                IxveDor.DalvaTroCommunicator.Instance.Send(m_CommunicatorId, m_MessagesList[m_MessagesIndex], m_CommHandler, 3500);
            }

        }


        private void MoveHandlingEndedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
           
        }


        private void ErrorEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            

            if (ErrorEvent != null)
                ErrorEvent(this, e);

        }



        private void DalvaTroCommunicatorEvent(object sender, DalvaTroCommunicatorEventArgs e)
        {

            switch (e.TheEventType)
            {
                // Only received replies move the chain forward.
                case DalvaTroCommunicatorEventArgs.EventType.MessageReceived:

                    {

                        MessageReceived(e);

                        break;

                    }

                case DalvaTroCommunicatorEventArgs.EventType.Timeout:
                    // A timeout is ignored: nothing is sent and no event is raised.
                    break;

            }

        }





    }
}
