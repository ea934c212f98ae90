/*
 * A WPF user control that holds six sliders for acceleration, deceleration, speed, jerk, emergency
 * deceleration and repeat wait time, and turns each slider value into a descriptive label.
 * Construction first sets every slider's range, then puts in the starting labels for the two
 * sliders whose range starts at 0, and finally loads stored values from the SettingsHandler
 * singleton. Each ValueChanged method sorts the new value into bands and writes the matching text
 * to its label. The getters give callers the current values, and Close writes them back to the
 * settings under the same keys used for loading.
 */
namespace MotionLib
{
    using System.Windows;
    using System.Windows.Controls;

    using GeneralServicesForTools;

    /// <summary>
    /// Interaction logic for MotionPanelSliders.xaml
    /// </summary>
    public partial class MotionPanelSliders : UserControl
    {
        #region Construction and Init Functions
        /// <summary>
        /// InitializeComponent creates the named SLIDER_ and LABLE_ elements, so it has to run
        /// before InitSliders touches them.
        /// </summary>
        public MotionPanelSliders()
        {
            InitializeComponent();
            InitSliders();
        }

        /// <summary>
        /// Ranges are set first and stored values are loaded last, so every loaded value is fitted
        /// into a range that already exists.
        /// </summary>
        private void InitSliders()
        {
            //acceleration
            SLIDER_Acceleration.Maximum = 90;
            SLIDER_Acceleration.Minimum = 10;

            //deceleration
            SLIDER_Deceleration.Maximum = 90;
            SLIDER_Deceleration.Minimum = 10;

            //speed
            SLIDER_Speed.Maximum = 95;
            SLIDER_Speed.Minimum = 5;

            //jerk
            SLIDER_Jerk.Maximum = 100;
            SLIDER_Jerk.Minimum = 0;
            // A Minimum of 0 keeps the slider's default Value of 0, so setting the range causes no
            // value change here. The handler is called by hand with 0 so that the jerk label reads
            // "Kick down" from the start.
            this.SLIDER_Jerk_ValueChanged(this, new RoutedPropertyChangedEventArgs<double>(0.0, 0.0));
            
            //emergencyDeceleration
            SLIDER_EmergencyDeceleration.Maximum = 90;
            SLIDER_EmergencyDeceleration.Minimum = 10;

            //RepeatWaitTime
            SLIDER_RepeatWaitTime.Maximum = 100;
            SLIDER_RepeatWaitTime.Minimum = 0;
            // Same reason as for jerk: the range starts at 0, so nothing changes the value.
            // Calling the handler with 0 sets the label to "Don’t wait".
            this.SLIDER_RepeatWaitTime_ValueChanged(this, new RoutedPropertyChangedEventArgs<double>(0.0, 0.0));

	        // WPF keeps a slider Value between Minimum and Maximum, so a stored speed of 120 shows
	        // as 95 and a stored 2 shows as 5.
	        this.GetSlidersValueFromSettings();

            return;
        }

        /// <summary>
        /// Public, so callers can reload the stored values after construction. Each of the six
        /// reads stands alone, so one failed read does not stop the others.
        /// </summary>
        public void GetSlidersValueFromSettings()
        {
            // The fallback is the slider's Minimum. Whatever GetDoubleSettingsData throws is
            // swallowed, and the slider then starts at 10 (or 5 for speed, 0 for jerk and wait
            // time).
            double accValue = SLIDER_Acceleration.Minimum;
            try {
                // This key must match the one written in SetSlidersValueToSettings exactly,
                // character for character, or the saved value will never be read back.
                accValue = SettingsHandler.Instance.GetDoubleSettingsData("MotionPaner_Sliders_Acceleration_Value");
            } catch { }
            // Setting Value here can raise ValueChanged, which updates the label to match the
            // loaded value.
            SLIDER_Acceleration.Value = accValue;

            double decValue = SLIDER_Deceleration.Minimum;
            try {
                decValue = SettingsHandler.Instance.GetDoubleSettingsData("MotionPaner_Sliders_Deceleration_Value");
            } catch { }
            SLIDER_Deceleration.Value = decValue;

            double speedValue = SLIDER_Speed.Minimum;
            try {
                speedValue = SettingsHandler.Instance.GetDoubleSettingsData("MotionPaner_Sliders_Speed_Value");
            } catch { }
            SLIDER_Speed.Value = speedValue;

            double jerkValue = SLIDER_Jerk.Minimum;
            try {
                jerkValue = SettingsHandler.Instance.GetDoubleSettingsData("MotionPaner_Sliders_Jerk_Value");
            } catch { }
            SLIDER_Jerk.Value = jerkValue;

            double emDecValue = SLIDER_EmergencyDeceleration.Minimum;
            try {
                emDecValue = SettingsHandler.Instance.GetDoubleSettingsData("MotionPaner_Sliders_EmergencyDeceleration_Value");
            } catch { }
            SLIDER_EmergencyDeceleration.Value = emDecValue;

            double repWaitValue = SLIDER_RepeatWaitTime.Minimum;
            try {
                repWaitValue = SettingsHandler.Instance.GetDoubleSettingsData("MotionPaner_Sliders_RepeatWaitTime_Value");
            } catch { }
            SLIDER_RepeatWaitTime.Value = repWaitValue;
        }

        /// <summary>
        /// The values are stored as text from double.ToString, which formats under the current
        /// culture. GetSlidersValueFromSettings reads them back through GetDoubleSettingsData using
        /// the same six keys.
        /// </summary>
        private void SetSlidersValueToSettings()
        {
            SettingsHandler.Instance.SetSettingsData("MotionPaner_Sliders_Acceleration_Value", SLIDER_Acceleration.Value.ToString());
            SettingsHandler.Instance.SetSettingsData("MotionPaner_Sliders_Deceleration_Value", SLIDER_Deceleration.Value.ToString());
            SettingsHandler.Instance.SetSettingsData("MotionPaner_Sliders_Speed_Value", SLIDER_Speed.Value.ToString());
            SettingsHandler.Instance.SetSettingsData("MotionPaner_Sliders_Jerk_Value", SLIDER_Jerk.Value.ToString());
            SettingsHandler.Instance.SetSettingsData("MotionPaner_Sliders_EmergencyDeceleration_Value", SLIDER_EmergencyDeceleration.Value.ToString());
            SettingsHandler.Instance.SetSettingsData("MotionPaner_Sliders_RepeatWaitTime_Value", SLIDER_RepeatWaitTime.Value.ToString());
        }
        #endregion

        #region Public Functions
        /// <summary>
        /// get the maximum of the speed slider, which is the maximum allowed speed for the motor
        /// </summary>
        /// <returns></returns>
        public double GetSpeedMaximum()
        {
            // Returns 95, as set in InitSliders, no matter where the slider currently sits.
            return SLIDER_Speed.Maximum;
        }

        /// <summary>
        /// Slider changes reach the settings only when this method is called; nothing else here
        /// saves them.
        /// </summary>
        public void Close()
        {
            
            SetSlidersValueToSettings();
        }

        /// <summary>
        /// return current acceleration value
        /// </summary>
        /// <returns></returns>
        public double GetAccelerationSliderValue()
        {
            // These getters read the slider directly, so the value always lies within the range
            // set in InitSliders, for example 10 to 90 for acceleration.
            return SLIDER_Acceleration.Value;
        }

        /// <summary>
        /// return current decceleration value
        /// </summary>
        /// <returns></returns>
        public double GetDecelerationSliderValue()
        {
            return SLIDER_Deceleration.Value;
        }

        /// <summary>
        /// return current speed value
        /// </summary>
        /// <returns></returns>
        public double GetSpeedSliderValue()
        {
            return SLIDER_Speed.Value;
        }

        /// <summary>
        /// return current jerk value
        /// </summary>
        /// <returns></returns>
        public double GetJerkSliderValue()
        {
            return SLIDER_Jerk.Value;
        }

        /// <summary>
        /// return current emergencyDeceleration value
        /// </summary>
        /// <returns></returns>
        public double GetEmergencyDecelerationSliderValue()
        {
            return SLIDER_EmergencyDeceleration.Value;
        }

        /// <summary>
        /// return current repeatWaitTime value
        /// </summary>
        /// <returns></returns>
        public double GetRepeatWaitTimeSliderValue()
        {
            return SLIDER_RepeatWaitTime.Value;
        }

        #endregion
        
        #region Privage Events

        /// <summary>
        /// Each band includes its upper bound, so 40 gives "Slow" while 40.5 gives "Moderate". With
        /// a Minimum of 10, the first band covers only 10 to 20. A value above 90 matches no branch
        /// and leaves the label unchanged, but the slider's Maximum keeps values out of that range.
        /// </summary>
        private void SLIDER_Acceleration_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (e.NewValue <= 20.0)
            {
                LABLE_Acceleration.Content = "Fragile load";
            }
            else if (e.NewValue > 20.0 && e.NewValue <= 40.0)
            {
                LABLE_Acceleration.Content = "Slow";
            }
            else if (e.NewValue > 40.0 && e.NewValue <= 60.0)
            {
                LABLE_Acceleration.Content = "Moderate";
            }
            else if (e.NewValue > 60.0 && e.NewValue <= 80.0)
            {
                LABLE_Acceleration.Content = "Fast";
            }
            else if (e.NewValue > 80.0 && e.NewValue <= 90.0)
            {
                LABLE_Acceleration.Content = "Turbo";
            }
        }

        /// <summary>
        /// Uses the same bands and texts as acceleration over the same 10 to 90 range. For example,
        /// 85 gives "Turbo".
        /// </summary>
        private void SLIDER_Deceleration_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (e.NewValue <= 20.0)
            {
                LABLE_Deceleration.Content = "Fragile load";
            }
            else if (e.NewValue > 20.0 && e.NewValue <= 40.0)
            {
                LABLE_Deceleration.Content = "Slow";
            }
            else if (e.NewValue > 40.0 && e.NewValue <= 60.0)
            {
                LABLE_Deceleration.Content = "Moderate";
            }
            else if (e.NewValue > 60.0 && e.NewValue <= 80.0)
            {
                LABLE_Deceleration.Content = "Fast";
            }
            else if (e.NewValue > 80.0 && e.NewValue <= 90.0)
            {
                LABLE_Deceleration.Content = "Turbo";
            }
        }

        /// <summary>
        /// The top band ends at 95 to match this slider's Maximum. With a Minimum of 5, "Very slow"
        /// covers 5 to 20.
        /// </summary>
        private void SLIDER_Speed_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (e.NewValue <= 20.0)
            {
                LABLE_Speed.Content = "Very slow";
            }
            else if (e.NewValue > 20.0 && e.NewValue <= 40.0)
            {
                LABLE_Speed.Content = "Slow";
            }
            else if (e.NewValue > 40.0 && e.NewValue <= 60.0)
            {
                LABLE_Speed.Content = "Moderate";
            }
            else if (e.NewValue > 60.0 && e.NewValue <= 80.0)
            {
                LABLE_Speed.Content = "Fast";
            }
            else if (e.NewValue > 80.0 && e.NewValue <= 95.0)
            {
                LABLE_Speed.Content = "Very fast";
            }
        }

        /// <summary>
        /// The low bands are narrower here than on the other sliders. For example, 3 gives "Kick
        /// down", 7 gives "Stiff load" and 25 gives "Avoid oscillations".
        /// </summary>
        private void SLIDER_Jerk_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (e.NewValue <= 5.0)
            {
                LABLE_Jerk.Content = "Kick down";
            }
            else if (e.NewValue > 5.0 && e.NewValue <= 10.0)
            {
                LABLE_Jerk.Content = "Stiff load";
            }
            else if (e.NewValue > 10.0 && e.NewValue <= 40.0)
            {
                LABLE_Jerk.Content = "Avoid oscillations";
            }
            else if (e.NewValue > 40.0 && e.NewValue <= 80.0)
            {
                LABLE_Jerk.Content = "Flexible load";
            }
            else if (e.NewValue > 80.0 && e.NewValue <= 100.0)
            {
                LABLE_Jerk.Content = "Very flexible load";
            }
        }

        private void SLIDER_EmergencyDeceleration_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (e.NewValue <= 20.0)
            {
                LABLE_EmergencyDeceleration.Content = "Fragile load";
            }
            else if (e.NewValue > 20.0 && e.NewValue <= 40.0)
            {
                LABLE_EmergencyDeceleration.Content = "Slow";
            }
            else if (e.NewValue > 40.0 && e.NewValue <= 60.0)
            {
                LABLE_EmergencyDeceleration.Content = "Moderate";
            }
            else if (e.NewValue > 60.0 && e.NewValue <= 80.0)
            {
                LABLE_EmergencyDeceleration.Content = "Fast";
            }
            else if (e.NewValue > 80.0 && e.NewValue <= 90.0)
            {
                LABLE_EmergencyDeceleration.Content = "Turbo";
            }
        }

        /// <summary>
        /// The exact test for zero must come before the test for values up to 5. Otherwise 0 would
        /// read "Very short" instead of "Don’t wait". A value of 0.3 still falls into "Very short".
        /// </summary>
        private void SLIDER_RepeatWaitTime_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (e.NewValue == 0.0)
            {
                LABLE_RepeatWaitTime.Content = "Don’t wait";
            }
            else if (e.NewValue <= 5.0)
            {
                LABLE_RepeatWaitTime.Content = "Very short";
            }
            else if (e.NewValue > 5.0 && e.NewValue <= 10.0)
            {
                LABLE_RepeatWaitTime.Content = "Short";
            }
            else if (e.NewValue > 10.0 && e.NewValue <= 40.0)
            {
                LABLE_RepeatWaitTime.Content = "Moderate";
            }
            else if (e.NewValue > 40.0 && e.NewValue <= 80.0)
            {
                LABLE_RepeatWaitTime.Content = "Long";
            }
            else if (e.NewValue > 80.0 && e.NewValue <= 100.0)
            {
                // This band ends at 100, the slider's Maximum, so every value in range gets a
                // label.
                LABLE_RepeatWaitTime.Content = "Very long";
            }
        }
        #endregion
    }
}
