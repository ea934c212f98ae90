/*
 * Drives a single motion axis from a WPF panel. Connect enables the panel only when a current
 * connection exists and builds the helper that turns slider positions into integer acceleration,
 * deceleration, emergency deceleration, speed, jerk and repeat wait time. It then starts a chain
 * of controller queries. Each reply arrives through ServiceEndedEvent, fills text boxes via the
 * dispatcher and issues the next query: relative target, then max acceleration, then max velocity.
 * Button handlers read the sliders and text boxes and start jogging, relative point-to-point or
 * absolute moves for the axis named by Axis. Targets are loaded from settings at construction and
 * written back in Close.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using GeneralServicesForTools;  
using GeneralServices;
using SelneNia;

namespace MotionLib
{
    public partial class MotionPanelControl : UserControl, CynevexPageCommunicationInterface
    {
        /// <summary>
        /// Null until the first Connect. Connect creates a new one whenever m_IsConnected is false,
        /// so each Connect after a Disconnect replaces it. Every Get* helper below dereferences it,
        /// so moves depend on Connect having run.
        /// </summary>
        private MotionPanelSlidersValue m_MotionPanelSlidersValue;
        /// <summary>
        /// Set at the end of Connect and cleared by Disconnect. It keeps a repeated Connect from
        /// rebuilding the slider helper while the panel is still marked connected.
        /// </summary>
        private bool m_IsConnected;
        /// <summary>
        /// Sends axis commands. Its ServiceEndedEvent reports each finished command, which drives
        /// the query chain in the ServiceEndedEvent handler.
        /// </summary>
        private MotionGeneralServices m_MotionGeneralServices;

        /// <summary>
        /// The handler recognises replies by comparing the sent message to Axis followed by the
        /// command text and a carriage return. Axis must therefore be set before Connect starts the
        /// query chain.
        /// </summary>
        public string Axis {get; set;}
        
        /// <summary>
        /// The constructor also registers for service errors and finished commands before any
        /// command can be sent through m_MotionGeneralServices.
        /// </summary>
        public MotionPanelControl()
        {
            InitializeComponent();
           
            // A disabled UserControl disables its child buttons too. No move can run before
            // Connect has created m_MotionPanelSlidersValue.
            this.IsEnabled = false;
            m_IsConnected = false;
            

            m_MotionGeneralServices = new MotionGeneralServices();
            // Moves created later by the buttons route their errors to this same handler.
            m_MotionGeneralServices.ErrorEvent += new SimpleEvent(ErrorEventHandler);
            m_MotionGeneralServices.ServiceEndedEvent += new IxveDor.DalvaTroCommunicatorEvent(ServiceEndedEvent);
           
            // Every construction resets this key to "0" and saves the settings at once.
            SettingsHandler.Instance.SetSettingsData("StatusesForMotionPanel", "0"); 
            SettingsHandler.Instance.Save();

            // Runs after InitializeComponent so the three target text boxes already exist when
            // they are filled.
            GetTergetsFromSettings();
        }

        public void Connect()
        {
            // Uses whichever connection the shared list currently marks as selected. If there is
            // none, Connect returns with the panel still disabled and m_IsConnected unchanged.
            Communication.CommHandler selectedConnection = Communication.ConnHandlerList.Instance.GetConnection(Communication.ConnHandlerList.Instance.CurrentConnectionIndex);
            if (selectedConnection == null)
            {
                return;
            }


            this.IsEnabled = true;


            if (!m_IsConnected)
            {
                // Built only on the first Connect after construction or Disconnect. It receives
                // the two limit text boxes that the reply chain later fills with the controller's
                // maximum acceleration and velocity.
                m_MotionPanelSlidersValue = new MotionPanelSlidersValue();

                m_MotionPanelSlidersValue.MaxAcceleration = TBOX_MaxAcceleration;
                m_MotionPanelSlidersValue.MaxSpeed = TBOX_MaxVelocity;

                m_MotionPanelSlidersValue.Connect();
            }


            // für TargetZur Anzeige des gesamten entsprechenden Wertes
            m_MotionGeneralServices.GetRelativeTarget(Axis);

            // Restores the slider positions from settings. This runs on every Connect, including
            // repeated ones while connected.
            MOTION_Sliders.GetSlidersValueFromSettings();

            // Set last, so an early return for a missing connection leaves the flag unchanged.
            m_IsConnected = true;
        }

        /// <summary>
        /// Disables the panel and clears the connection flag so the next Connect builds a fresh
        /// slider helper. The null check covers a Disconnect before any successful Connect.
        /// </summary>
        public void Disconnect(bool isCommunicationError = false)
        {
            this.IsEnabled = false;
            m_IsConnected = false;            

            if (m_MotionPanelSlidersValue != null)
            {
                m_MotionPanelSlidersValue.Disconnect(false);
            }
        }

        /// <summary>
        /// Each of the three reads is guarded separately. If a settings read throws, only that box
        /// falls back to "100" and the others keep their stored values.
        /// </summary>
        private void GetTergetsFromSettings()
        {
            try
            {
                TBOX_RelativeDistance.Text = SettingsHandler.Instance.GetSettingsData("MotionPanel_RelativeTarget");
            }
            catch
            {
                TBOX_RelativeDistance.Text = "100";
            }

            try
            {
                TBOX_TargetPosition1.Text = SettingsHandler.Instance.GetSettingsData("MotionPanel_AbsolutTarget1");
            }
            catch
            {
                TBOX_TargetPosition1.Text = "100";
            }

            try
            {
                TBOX_TargetPosition2.Text = SettingsHandler.Instance.GetSettingsData("MotionPanel_AbsolutTarget2");
            }
            catch
            {
                TBOX_TargetPosition2.Text = "100";
            }            
        }

        /// <summary>
        /// Writes the three box texts as they stand, without validation, under the same keys
        /// GetTergetsFromSettings reads. Close calls it.
        /// </summary>
        private void SetTergetsFromSettings()
        {
            SettingsHandler.Instance.SetSettingsData("MotionPanel_RelativeTarget", TBOX_RelativeDistance.Text);        
            SettingsHandler.Instance.SetSettingsData("MotionPanel_AbsolutTarget1", TBOX_TargetPosition1.Text);        
            SettingsHandler.Instance.SetSettingsData("MotionPanel_AbsolutTarget2", TBOX_TargetPosition2.Text);        
        }

        #region Eventhandling
        private void ErrorEventHandler(object sender, SimpleEvent_EventArgs e)
        {
        }



        /// <summary>
        /// Steps the query chain that Connect starts with GetRelativeTarget. Each text-box write
        /// goes through Dispatcher.Invoke because the event may be raised off the UI thread.
        /// Replies to any other command are ignored.
        /// </summary>
        private void ServiceEndedEvent(object sender, IxveDor.DalvaTroCommunicatorEventArgs e)
        {
            // On the relative-target reply, both absolute target boxes are reloaded from the
            // "Motion_Panel_TargetPosition" keys that Close writes, not from the
            // "MotionPanel_AbsolutTarget" keys. A failed read shows "0".
            if (e.MessageSend == Axis + "RelTrgt\r")
            {
                TBOX_TargetPosition1.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                {
                    try
                    {
                        this.TBOX_TargetPosition1.Text = GeneralServicesForTools.SettingsHandler.Instance.GetSettingsData("Motion_Panel_TargetPosition1");
                    }
                    catch
                    {
                        TBOX_TargetPosition1.Text = "0";
                    }
                }));

                TBOX_TargetPosition2.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                {
                    try
                    {
                        this.TBOX_TargetPosition2.Text = GeneralServicesForTools.SettingsHandler.Instance.GetSettingsData("Motion_Panel_TargetPosition2");
                    }
                    catch
                    {
                        TBOX_TargetPosition2.Text = "0";
                    }
                }));

                // Next link in the chain: its reply lands in the MaxAcc branch below.
                m_MotionGeneralServices.GetMaxAcc(Axis);
            }
            else if (e.MessageSend == Axis + "MaxAcc\r")
            {
                // Strips only leading and trailing carriage returns and prompt characters. For
                // example, a reply "1200\r>" becomes "1200" before it is shown.
                char[] charsToTrim = { '\r', '>' };
                string message = e.MessageFromController.Trim(charsToTrim);

                TBOX_MaxAcceleration.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                {
                    TBOX_MaxAcceleration.Text = message;
                }));


                // Last query of the chain. Its reply is handled by the MaxVel branch, which issues
                // nothing further.
                m_MotionGeneralServices.GetMaxVel(Axis);
            }
            else if (e.MessageSend == Axis + "MaxVel\r")
            {
                // Same trimming as for acceleration. The resulting text is what the fast jog
                // buttons later parse as their speed limit.
                char[] charsToTrim = { '\r', '>' };
                string message = e.MessageFromController.Trim(charsToTrim);

                TBOX_MaxVelocity.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                {
                    TBOX_MaxVelocity.Text = message;
                }));
            }
        }

        #endregion

        #region GetSlidersValues
        /// <summary>
        /// Each getter in this region reads one slider's position as a double and has
        /// m_MotionPanelSlidersValue convert it to an Int32 command value. All of them throw if
        /// Connect has never created that helper.
        /// </summary>
        private Int32 GetAcceleration()
        {           
            System.Double sliderValue = MOTION_Sliders.GetAccelerationSliderValue();
            Int32 returnValue = m_MotionPanelSlidersValue.GetAccelerationFromSlider(sliderValue);
            return returnValue;            
        }

        private Int32 GetDeceleration()
        {            
            System.Double sliderValue = MOTION_Sliders.GetDecelerationSliderValue();
            Int32 returnValue = m_MotionPanelSlidersValue.GetDecelerationFromSlider(sliderValue);
            return returnValue;
        }

        private Int32 GetEmergencyDeceleration()
        {
            System.Double sliderValue = MOTION_Sliders.GetEmergencyDecelerationSliderValue();
            Int32 returnValue = m_MotionPanelSlidersValue.GetEmergencyDecelerationFromSlider(sliderValue);
            return returnValue;           
        }

        /// <summary>
        /// The converted speed is always taken from the slider as set. Direction and doubling are
        /// applied afterwards by the button handlers.
        /// </summary>
        private Int32 GetSpeed()
        {            
            System.Double sliderValue = MOTION_Sliders.GetSpeedSliderValue();
            Int32 returnValue = m_MotionPanelSlidersValue.GetSpeedFromSlider(sliderValue);
            return returnValue;            
        }

        private Int32 GetJerk()
        {            
            System.Double sliderValue = MOTION_Sliders.GetJerkSliderValue();
            Int32 returnValue = m_MotionPanelSlidersValue.GetJerkFromSlider(sliderValue);
            return returnValue;            
        }

        /// <summary>
        /// Only the point-to-point and absolute moves pass this value on; the jog handlers never
        /// read it.
        /// </summary>
        private Int32 GetRepeatWaitTime()
        {            
            System.Double sliderValue = MOTION_Sliders.GetRepeatWaitTimeSliderValue();
            Int32 returnValue = m_MotionPanelSlidersValue.GetRepeatWaitTimeFromSlider(sliderValue);
            return returnValue;
        }

       
        #endregion
        

        #region Buttons
        /// <summary>
        /// The motor buttons and the stop and abort buttons send one command for Axis and take no
        /// slider values.
        /// </summary>
        private void BTN_EnableMotor_Click(object sender, RoutedEventArgs e)
        {
            m_MotionGeneralServices.MotorOn(Axis);            
        }

        private void BTN_DisableMotor_Click(object sender, RoutedEventArgs e)
        {
            m_MotionGeneralServices.MotorOff(Axis);            
        }

        private void BTN_Stop_Click(object sender, RoutedEventArgs e)
        {
            m_MotionGeneralServices.Stop(Axis);
        }

        private void BTN_StopRepetitive_Click(object sender, RoutedEventArgs e)
        {
            m_MotionGeneralServices.StopRepetitive(Axis);
        }

        private void BTN_Abort_Click(object sender, RoutedEventArgs e)
        {
            m_MotionGeneralServices.Abort(Axis);   
        }

        /// <summary>
        /// Direction is carried by the sign of speed. For example, a slider speed of 500 is sent as
        /// -500.
        /// </summary>
        private void BTN_JoggingBackwards_Click_1(object sender, RoutedEventArgs e)
        {
            Int32 acceleration = GetAcceleration();
            Int32 deceleration = GetDeceleration();
            Int32 emergencyDeceleration = GetEmergencyDeceleration();
            Int32 speed = GetSpeed();
            Int32 jerk = GetJerk();
            speed *= -1;

            // Each click creates a new jogging object, wired to the same error handler, and starts
            // it immediately.
            MotionPanel_Jogging motionPanel_Jogging = new MotionPanel_Jogging();
            motionPanel_Jogging.ErrorEvent += new SimpleEvent(ErrorEventHandler);
            motionPanel_Jogging.Start(acceleration, deceleration, emergencyDeceleration, speed, jerk, Axis);
        }

        private void BTN_JoggingForwards_Click(object sender, RoutedEventArgs e)
        {
            Int32 acceleration = GetAcceleration();
            Int32 deceleration = GetDeceleration();
            Int32 emergencyDeceleration = GetEmergencyDeceleration();
            Int32 speed = GetSpeed();
            Int32 jerk = GetJerk();

            MotionPanel_Jogging motionPanel_Jogging = new MotionPanel_Jogging();
            motionPanel_Jogging.ErrorEvent += new SimpleEvent(ErrorEventHandler);
            motionPanel_Jogging.Start(acceleration, deceleration, emergencyDeceleration, speed, jerk, Axis); 
        }

        private void BTN_JoggingFastBackwards_Click(object sender, RoutedEventArgs e)
        {
            Int32 acceleration = GetAcceleration();
            Int32 deceleration = GetDeceleration();
            Int32 emergencyDeceleration = GetEmergencyDeceleration();
            Int32 speed = GetSpeed();
            Int32 jerk = GetJerk();

            // A fast jog doubles the slider speed and caps it at the velocity limit from the
            // controller's MaxVel reply.
            speed *= 2;

            Int32 speedMax;
            // If the box is empty or not a number, TryParse leaves speedMax at 0. Any positive
            // doubled speed then counts as too fast.
            Int32.TryParse(TBOX_MaxVelocity.Text, out speedMax);

            // Example: slider speed 800 doubles to 1600. With a box value of 1200, the speed is
            // replaced by the converted value of the speed slider's maximum position.
            if (speed > speedMax)
            {
                speed = m_MotionPanelSlidersValue.GetSpeedFromSlider(MOTION_Sliders.GetSpeedMaximum());
            }

            // Negated only after the cap, so the comparison above uses the positive magnitude.
            speed *= -1;

            MotionPanel_Jogging motionPanel_Jogging = new MotionPanel_Jogging();
            motionPanel_Jogging.ErrorEvent += new SimpleEvent(ErrorEventHandler);
            motionPanel_Jogging.Start(acceleration, deceleration, emergencyDeceleration, speed, jerk, Axis);
        }

        private void BTN_JoggingFastForwards_Click(object sender, RoutedEventArgs e)
        {
            Int32 acceleration = GetAcceleration();
            Int32 deceleration = GetDeceleration();
            Int32 emergencyDeceleration = GetEmergencyDeceleration();
            Int32 speed = GetSpeed();
            Int32 jerk = GetJerk();

            // Same doubling and cap as the fast backward jog, but the result stays positive.
            speed *= 2;

            Int32 speedMax;
            Int32.TryParse(TBOX_MaxVelocity.Text, out speedMax);

            if (speed > speedMax)
            {
                speed = m_MotionPanelSlidersValue.GetSpeedFromSlider(MOTION_Sliders.GetSpeedMaximum());
            }

            MotionPanel_Jogging motionPanel_Jogging = new MotionPanel_Jogging();
            motionPanel_Jogging.ErrorEvent += new SimpleEvent(ErrorEventHandler);
            motionPanel_Jogging.Start(acceleration, deceleration, emergencyDeceleration, speed, jerk, Axis);
        }

        /// <summary>
        /// Returns true only when the relative distance text is non-empty and parses to a positive
        /// integer. Text that fails to parse yields 0 and therefore false.
        /// </summary>
        private bool IsRelativeDistanceValid()
        {
            Boolean isRelativeDistanceValid = true;

            // Dispatcher.Invoke runs the check synchronously, so the flag is final by the time it
            // is returned.
            TBOX_RelativeDistance.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
            {

                if (TBOX_RelativeDistance.Text == "")
                {
                    isRelativeDistanceValid = false;
                    return;
                }

                Int32 relativeTarget = 0;
                Int32.TryParse(TBOX_RelativeDistance.Text, out relativeTarget);

                if (relativeTarget == 0 || relativeTarget < 0)
                {
                    isRelativeDistanceValid = false;
                    return;
                }

            }));

            return isRelativeDistanceValid;

        }

        /// <summary>
        /// Shared by all eight relative point-to-point handlers. relativeTarget is already signed
        /// and scaled by the caller, and isRepetitive selects a single or repeating move with the
        /// slider-derived wait time.
        /// </summary>
        private void PTPMove(Int32 relativeTarget, Boolean isRepetitive)
        {
            Int32 acceleration = GetAcceleration();
            Int32 deceleration = GetDeceleration();
            Int32 emergencyDeceleration = GetEmergencyDeceleration();
            Int32 speed = GetSpeed();
            Int32 jerk = GetJerk();
            Int32 repeatWaittime = GetRepeatWaitTime();

            MotionPanel_PTP_Relative motionPanel_PTP_Relative = new MotionPanel_PTP_Relative();
            motionPanel_PTP_Relative.ErrorEvent += new SimpleEvent(ErrorEventHandler);
            motionPanel_PTP_Relative.Start(acceleration, deceleration, emergencyDeceleration, speed, jerk, relativeTarget , repeatWaittime, isRepetitive, Axis);
        }

        private void BTN_PTPForwards_Click(object sender, RoutedEventArgs e)
        {
            PTPForwards(false);
        }
        private void BTN_PTPForwardsRep_Click(object sender, RoutedEventArgs e)
        {
            PTPForwards(true);
        }
        /// <summary>
        /// An empty, unparsable, zero or negative distance shows the error dialog and starts no
        /// move. Otherwise the distance is sent unchanged as a positive step.
        /// </summary>
        private void PTPForwards(Boolean isRepetitive)
        {
            Int32 relativeTarget = 0;
            TBOX_RelativeDistance.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
            {
                Int32.TryParse(TBOX_RelativeDistance.Text, out relativeTarget);
            }));

            // The three variants below run this same check before scaling, so the sign and factor
            // are always applied to a positive number.
            if (relativeTarget <= 0)
            {
                ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(41),
                                                            MessBoxShowData.Instance.GetDataDescriptionByCode(149), SelneNia.EDialogTheme.ERROR);
                return;
            }

            PTPMove(relativeTarget, isRepetitive);
        }

        private void BTN_PTPFastForwards_Click(object sender, RoutedEventArgs e)
        {
            PTPFastForwards(false);
        }
        private void BTN_PTPFastForwardsRep_Click(object sender, RoutedEventArgs e)
        {
            PTPFastForwards(true);
        }
        private void PTPFastForwards(Boolean isRepetitive)
        {
            Int32 relativeTarget = 0;
            TBOX_RelativeDistance.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
            {
                Int32.TryParse(TBOX_RelativeDistance.Text, out relativeTarget);
            }));


            if (relativeTarget <= 0)
            {
                ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(41),
                                                            MessBoxShowData.Instance.GetDataDescriptionByCode(149), SelneNia.EDialogTheme.ERROR);
                return;
            }

            // A fast forward move covers twice the distance; for example, 100 becomes 200.
            relativeTarget *= 2;
            PTPMove(relativeTarget, isRepetitive);
        }

        private void BTN_PTPBackwards_Click(object sender, RoutedEventArgs e)
        {
            PTPBackwards(false);
        }
        private void BTN_PTPBackwardsRep_Click(object sender, RoutedEventArgs e)
        {
            PTPBackwards(true);
        }
        private void PTPBackwards(Boolean isRepetitive)
        {
            Int32 relativeTarget = 0;
            TBOX_RelativeDistance.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
            {
                Int32.TryParse(TBOX_RelativeDistance.Text, out relativeTarget);
            }));

            if (relativeTarget <= 0)
            {
                ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(41),
                                                            MessBoxShowData.Instance.GetDataDescriptionByCode(149), SelneNia.EDialogTheme.ERROR);
                return;
            }

            // A backward move sends the negated distance; for example, 100 becomes -100.
            relativeTarget *= -1;
            PTPMove(relativeTarget, isRepetitive);
        }

        private void BTN_PTPFastBackwards_Click(object sender, RoutedEventArgs e)
        {
            PTPFastBackwards(false);
        }
        private void BTN_PTPFastBackwardsRep_Click(object sender, RoutedEventArgs e)
        {
            PTPFastBackwards(true);
        }
        private void PTPFastBackwards(Boolean isRepetitive)
        {
           
            Int32 relativeTarget = 0;

            TBOX_RelativeDistance.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
            {
                Int32.TryParse(TBOX_RelativeDistance.Text, out relativeTarget);
            }));

            if (relativeTarget <= 0)
            {
                ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(41),
                                                            MessBoxShowData.Instance.GetDataDescriptionByCode(149), SelneNia.EDialogTheme.ERROR);
                return;
            }

            // A fast backward move combines doubling and negation; for example, 100 becomes -200.
            relativeTarget *= -2;
            PTPMove(relativeTarget, isRepetitive); 

        }

        private void BTN_MoveToTarget1_Click(object sender, RoutedEventArgs e)
        {
            MoveToAbsolute1(false);
        }

        private void BTN_MoveToTarget1Rep_Click(object sender, RoutedEventArgs e)
        {
            MoveToAbsolute1(true);
        }

        /// <summary>
        /// Unlike the relative moves, the absolute target is not checked. Empty or unparsable text
        /// leaves absolutTarget at 0, and a move to position 0 is started.
        /// </summary>
        private void MoveToAbsolute1(Boolean isRepetitive)
        {
            Int32 acceleration = GetAcceleration();
            Int32 deceleration = GetDeceleration();
            Int32 emergencyDeceleration = GetEmergencyDeceleration();
            Int32 speed = GetSpeed();
            Int32 jerk = GetJerk();
            Int32 repeatWaittime = GetRepeatWaitTime();

            Int32 absolutTarget = 0;
            TBOX_TargetPosition1.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
            {
                Int32.TryParse(TBOX_TargetPosition1.Text, out absolutTarget);
            }));

            MotionPanel_PTP_Absolute motionPanel_PTP_Absolute = new MotionPanel_PTP_Absolute();
            motionPanel_PTP_Absolute.ErrorEvent += new SimpleEvent(ErrorEventHandler);
            motionPanel_PTP_Absolute.Start(acceleration, deceleration, emergencyDeceleration, speed, jerk, absolutTarget, repeatWaittime, isRepetitive, Axis);
        }

        private void BTN_MoveToTarget2_Click(object sender, RoutedEventArgs e)
        {
            MoveToAbsolute2(false);
        }

        private void BTN_MoveToTarget2Rep_Click(object sender, RoutedEventArgs e)
        {
            MoveToAbsolute2(true);
        }

        /// <summary>
        /// Same as MoveToAbsolute1, but it reads the second target box.
        /// </summary>
        private void MoveToAbsolute2(Boolean isRepetitive)
        {
            Int32 acceleration = GetAcceleration();
            Int32 deceleration = GetDeceleration();
            Int32 emergencyDeceleration = GetEmergencyDeceleration();
            Int32 speed = GetSpeed();
            Int32 jerk = GetJerk();
            Int32 repeatWaittime = GetRepeatWaitTime();
            

            Int32 absoutTarget = 0;

            TBOX_TargetPosition2.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
            {
                Int32.TryParse(TBOX_TargetPosition2.Text, out absoutTarget);
            }));

            MotionPanel_PTP_Absolute motionPanel_PTP_Absolute = new MotionPanel_PTP_Absolute();
            motionPanel_PTP_Absolute.ErrorEvent += new SimpleEvent(ErrorEventHandler);
            motionPanel_PTP_Absolute.Start(acceleration, deceleration, emergencyDeceleration, speed, jerk, absoutTarget, repeatWaittime, isRepetitive, Axis);
        }

        #endregion        

        /// <summary>
        /// Persists targets under two sets of keys. SetTergetsFromSettings writes the
        /// "MotionPanel_" keys read at construction. The two absolute boxes also go to the
        /// "Motion_Panel_TargetPosition" keys that the relative-target reply reloads, but only when
        /// a box is non-empty, so an empty box leaves the earlier stored value in place.
        /// </summary>
        public void Close()
        {
            SetTergetsFromSettings();

            // Closes the slider control before the target positions are stored.
            MOTION_Sliders.Close();
            TBOX_TargetPosition1.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
            {
                if (TBOX_TargetPosition1.Text != "")
                {
                    GeneralServicesForTools.SettingsHandler.Instance.SetSettingsData("Motion_Panel_TargetPosition1", TBOX_TargetPosition1.Text);
                }
            }));
            TBOX_TargetPosition2.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
            {
                if  (TBOX_TargetPosition2.Text != "") 
                {
                    GeneralServicesForTools.SettingsHandler.Instance.SetSettingsData("Motion_Panel_TargetPosition2", TBOX_TargetPosition2.Text);
                }
            }));
        }

        #region CynevexPageCommunicationInterface Members

        public void BTN_CancelChanges_Click()
        {
        }

        public void BTN_ApplyChanges_Click()
        {
        }

        public void BTN_OffLine_Click()
        {
        }

        public int MoreData
        {
            get;
            set;
        }     
        #endregion        
    }
}
