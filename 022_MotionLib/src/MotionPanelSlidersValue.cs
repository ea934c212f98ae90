/*
 * Converts slider positions, given as percentages from 0 to 100, into integer motion values for
 * the controller. Acceleration, deceleration and speed are scaled from the maximum values typed
 * into two text boxes, which must be assigned before use. Jerk is returned as the index of the
 * closest entry in a value list loaded by Connect, and repeat wait time is scaled from 1000.
 */
using GeneralServicesForTools;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;

namespace MotionLib
{
    public class MotionPanelSlidersValue
    {
        List<double> m_JerkValuesList;
        /// <summary>
        /// Repeat wait time at slider 100; slider 50 gives 1000 × 50 / 100 = 500.
        /// </summary>
        int m_MaxRepeatWaitTime = 1000;
        public MotionPanelSlidersValue()
        { }
        public void Connect()
        {
            Communication.CommHandler communication = Communication.ConnHandlerList.Instance.GetConnection(
                Communication.ConnHandlerList.Instance.CurrentConnectionIndex);

            if (communication == null)
            {
                return;
            }
            // Without a connection the list is not loaded, and GetJerkFromSlider needs it.
            m_JerkValuesList = CynevexGeneralServices.GetJerkValuesList();
        }
        public void Disconnect(bool isCommunicationError = false)
        {
        }
        public int GetAccelerationFromSlider(double sliderValue)
        {

            // The cast truncates the result; for example, a maximum of "10,000" with slider 25
            // gives 10000 × 25 / 100 = 2500.
            int currentAcceleration = (int)(GetIntMaxAcceleration() * sliderValue / 100);
            return currentAcceleration;
        }
        public int GetDecelerationFromSlider(double sliderValue)
        {
            int currentDeceleration = (int)(GetIntMaxAcceleration() * sliderValue / 100);
            return currentDeceleration;
        }
        public int GetEmergencyDecelerationFromSlider(double sliderValue)
        {
            int currentEmergencyDeceleration = (int)(GetIntMaxAcceleration() * sliderValue / 100);
            return currentEmergencyDeceleration;
        }
        public int GetSpeedFromSlider(double sliderValue)
        {
            int currentSpeed = (int)(GetIntMaxSpeed() * sliderValue / 100); 
            return currentSpeed;
        }
        public int GetJerkFromSlider(double sliderValue)
        {
            // The target is a percentage of the last list entry. For example, with the list [0,
            // 10, 50, 100] and slider 40, the target is 40, the closest value is 50, and the
            // result is index 2. On a tie the earlier entry wins because the comparison uses <=.
            double presentag = m_JerkValuesList[m_JerkValuesList.Count - 1] * (sliderValue/100);
            double closest = m_JerkValuesList.Aggregate((x, y) => Math.Abs(x - presentag) <= Math.Abs(y - presentag) ? x : y);
            int currentJerk = m_JerkValuesList.IndexOf(closest);
            return currentJerk;
        }
        public int GetRepeatWaitTimeFromSlider(double sliderValue)
        {
            int currentRepWeaitTime = (int)(m_MaxRepeatWaitTime * sliderValue / 100);  
            return currentRepWeaitTime;
        }
        private int GetIntMaxAcceleration()
        {
            // Thousands separators are removed before parsing; text that fails to parse gives 0,
            // which makes every scaled result 0.
            string strMaxAcceleration = MaxAcceleration.Text.Replace(",", "");
            int intMaxAcceleration;
            int.TryParse(strMaxAcceleration, out intMaxAcceleration);
            return intMaxAcceleration;
        }
        private int GetIntMaxSpeed()
        {
            string strMaxSpeed = MaxSpeed.Text.Replace(",", "");
            int intMaxSpeed;
            int.TryParse(strMaxSpeed, out intMaxSpeed);
            return intMaxSpeed;
        }
       public TextBox MaxAcceleration { get; set; }
       public TextBox MaxSpeed { get; set; }
    }
}
