/*
 * Drives an absolute point-to-point move on one axis as a chain of controller requests, each
 * started by the reply to the one before. Start stores the move settings and sends the first
 * write. ServiceEndedEvent then checks which command the reply answers and issues the next step:
 * absolute target, motion status check, motor state read, a batch of profile settings, motion
 * mode, motor on and Begin. The profile batch goes through CommandListSender, whose completion
 * event resumes the chain by setting the motion mode. Errors from either helper are passed on
 * through ErrorEvent, and StartMotionEndedEvent is raised once Begin has been answered.
 */
using System;
using System.Collections.Generic;
using GeneralServicesForTools;
using GeneralServicesWithCommunication;
using IxveDor;


namespace MotionLib
{
    /// <summary>
    /// The handlers read the move settings only from these fields, so Start must run before any
    /// reply is handled.
    /// </summary>
    public class Move_Ptp_Absolute
    {
        string m_Axis;
        int m_Position;
        int m_MotionMode;
        int m_Acceleration;
        int m_Deceleration;
        int m_EmergencyDeceleration;
        int m_Speed;
        int m_Jerk;
        int m_RptWait;

        public event SimpleEvent ErrorEvent;
        public event SimpleEvent StartMotionEndedEvent;

        /// <summary>
        /// Rebuilt on each MotorOn reply, and the settings are written in the order of its entries.
        /// </summary>
        List<string> m_MessagesList;
        MotionGeneralServices m_MotionGeneralServices;
        CommandListSender m_CommandListSender;

        /// <summary>
        /// Every call creates new helper objects, subscribes this instance to them and starts the
        /// chain. It returns before any reply arrives, so results come only through the events.
        /// </summary>
        public void Start(string axis, int position, int motionMode, int acceleration, int deceleration, 
                                     int emergencyDeceleration, int speed, int jerk, int rptWait)
        {
            // запись входных параметров

            m_Axis = axis;
            m_Position = position;
            m_MotionMode = motionMode;
            m_Acceleration = acceleration;
            m_Deceleration = deceleration;
            m_EmergencyDeceleration = emergencyDeceleration;
            m_Speed = speed;
            m_Jerk = jerk;
            m_RptWait = rptWait;

            m_MotionGeneralServices = new MotionGeneralServices();
            m_MotionGeneralServices.ErrorEvent += ErrorEventHandler;
            m_MotionGeneralServices.ServiceEndedEvent += ServiceEndedEvent;


            // подписка на события m_CommandListSender (отправка списка команд на контроллер)

            m_CommandListSender = new CommandListSender();
            m_CommandListSender.ErrorEvent += ErrorEventHandler;
            // Send completion is the only way the chain continues past the profile batch, through
            // SendEndedEventHandler.
            m_CommandListSender.SendEndedEvent += SendEndedEventHandler;

            // отправка TargetPosition.(шаг 1)

            m_MotionGeneralServices.SetRelTrgt(m_Axis, 0);

        }


        /// <summary>
        /// Relays helper errors with their original arguments, with this object as sender.
        /// </summary>
        private void ErrorEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            if (ErrorEvent != null)
                ErrorEvent(this, e);
        }


        //  ####### входим каждый раз при получении ответа от контроллера ###


        private void ServiceEndedEvent(object sender, DalvaTroCommunicatorEventArgs e)
        {

            // Trimming carriage returns and prompt characters from both ends leaves the bare
            // value, e.g. "0\r>" becomes "0".
            char[] chars = new char[] { '\r', '>' };
            string messageFromController = e.MessageFromController.Trim(chars);
            int result;
            // A reply that is not an integer leaves result at 0, so the MotionStat step treats it
            // as stopped and the MotorOn step as motor off.
            int.TryParse(messageFromController, out result);

            
            // запись в контроллер TargetPosition

            if (e.MessageSend.Contains("RelTrgt="))
            {
              
               
                // The step is chosen from the text of the command just sent, not from the reply,
                // so the order of these branches and their exact substrings decide the path. This
                // is reached after the relative target was set to 0, and the absolute target then
                // carries the requested position.
                m_MotionGeneralServices.SetAbsTrgt(m_Axis, m_Position); // запись AbsTarget (шаг 2)
              
            }


            // отсылка комманды MotionStat

            else 
                if (e.MessageSend.Contains("AbsTrgt=") == true)
                {
                   
                    
                    // Confirms the axis is stopped before any profile setting is written.
                    m_MotionGeneralServices.GetMotionStat(m_Axis); // шаг 3
                    

                }

                // вход при проверке остановки перемещения если MotionStat != 0 возвращается сообщение об ошибке

                else 
                    if (e.MessageSend.Contains("MotionStat\r") == true)
                    {

                        // Any nonzero status ends the chain here: the operator sees a yellow
                        // dialog built from message codes 40 and 148, ErrorEvent fires with empty
                        // arguments, and no further command is sent.
                        if (result != 0)
                        {
                           

                            SelneNia.ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(40),
                                               MessBoxShowData.Instance.GetDataDescriptionByCode(148),
                                               SelneNia.EDialogTheme.INFO, "", "", false);
                            if (ErrorEvent != null)
                                ErrorEvent(this, new SimpleEvent_EventArgs());

                            return;
                        }
                        else

                            m_MotionGeneralServices.GetMotorOn(m_Axis); // чтение состояния MotorOn

                    }

                    // после чтения MotorOn отправка комманд Accel Decel Speed Jerk EmrgDec и RptWait

                    else if (e.MessageSend.Contains("MotorOn\r") == true)
                    {
                       
                        
                 
                
                        // The match needs a carriage return right after MotorOn, so a sent message
                        // containing MotorOn=1 does not land here but in a later branch.
                        m_MessagesList = new List<string>();
                        
                               
                          // With axis "X" and acceleration 500, this adds "XAccel=500\r".
                          m_MessagesList.Add(m_Axis + "Accel=" + m_Acceleration.ToString() + '\r');
                          m_MessagesList.Add(m_Axis + "Decel="   + m_Deceleration.ToString()   + '\r');
                          m_MessagesList.Add(m_Axis + "Speed=" + m_Speed.ToString() + '\r');
                          // Jerk is written only when the MotorOn reply is 0, so the list has six
                          // entries with the motor off and five with it on.
                          if (result == 0) // значит мотор выключен
                          {
                              m_MessagesList.Add(m_Axis + "Jerk=" + m_Jerk.ToString() + '\r');
                          }
                          m_MessagesList.Add(m_Axis + "EmrgDec=" + m_EmergencyDeceleration.ToString() + '\r');
                          m_MessagesList.Add(m_Axis + "RptWait=" + m_RptWait.ToString() + '\r');
            
                        
                          // When the whole list has been sent, SendEndedEvent triggers the motion
                          // mode step.
                          m_CommandListSender.Send(m_MessagesList, true); // шаг 5
                        
                       
                        
                    }

                    // вход после отправки MotionMode

                    else if (e.MessageSend.Contains("MotionMode=") == true)
                    {
                        // включить мотор

                      


                        m_MotionGeneralServices.MotorOn(m_Axis);
                       



                    }

                    // запустить задачу

                    else if (e.MessageSend.Contains("MotorOn=1"))
                    {
                        // Reached after the MotorOn=1 write has been answered.
                        m_MotionGeneralServices.Begin(m_Axis);

                    }

                    // действие после запуска задачи - ответное сообщение не важно

                    else if (e.MessageSend.Contains("Begin"))
                    {
                        // Any reply to Begin ends the chain, and no further command is sent by
                        // this class.
                        if (StartMotionEndedEvent  != null)
                        {
                            StartMotionEndedEvent(this, new SimpleEvent_EventArgs());
                        }

                    }


        }


        /// <summary>
        /// The MotionMode= reply that follows leads to MotorOn and then Begin in ServiceEndedEvent.
        /// </summary>
        private void SendEndedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            // отправка MotionMode (потом MotorOn) (шаг 5)

            m_MotionGeneralServices.SetMotionMode(m_Axis, m_MotionMode);
          
        }

    }
}
