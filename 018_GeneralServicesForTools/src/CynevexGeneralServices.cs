/*
 * Static helpers for number entry: a list of selectable jerk times and per-character checks for
 * four kinds of numeric text field. GetJerkValuesList reads the JERK definition and the loop
 * sample rate from the shared singleton containers and turns each power-of-two step into
 * milliseconds.
 */
using System;
using System.Collections.Generic;

namespace GeneralServicesForTools
{
    public class CynevexGeneralServices
    {
        /// <summary>
        /// MotionMode numbers that the motion pages send before Begin.
        /// </summary>
        public enum PostionMovment
        {
            ECAM_Start = 4,
        }

        public static List<double> GetJerkValuesList()
        {
            ControllerMessagesData jerkData = ControllerMessagesDataContainer.Instance.GetDataFromMnemonic("Jerk".ToUpper());
            
            // No JERK entry falls back to a cap of 16 steps.
            if (jerkData == null)
            {
                jerkData = new ControllerMessagesData();
                jerkData.MaxValue = 16;
            }

            List<double> ret_list = new List<double>();
            double maxVal = jerkData.MaxValue;
            
            if (jerkData.MaxValue > 16)
                maxVal = 16;

            // With no known sample rate the list holds the plain step numbers 0 to maxVal-1
            // instead of times.
            if (ControllerIdentityContainer.Instance.CurrentLoopSampleRate == 0)
            {
                //not known
                for (int i = 0; i < maxVal; i++)
                {
                    ret_list.Add(i);
                }
                return ret_list;
            }

            for (int i = 0; i <= maxVal; i++)
            {
                double timeBetweenSamples = 1d / ControllerIdentityContainer.Instance.CurrentLoopSampleRate;
                // Step i lasts 2^i samples: at 1000 samples per second, i = 3 gives 8 * 0.001 s,
                // stored as 8 ms.
                double JerkTimeUnits = Math.Pow(2, i) * timeBetweenSamples;
                // Step 0 is forced to 0 ms, so the list always starts at zero.
                if (i == 0)
                    JerkTimeUnits = 0;

                ret_list.Add(JerkTimeUnits * 1000);
            }
            return ret_list;
        }

        /// <summary>
        /// Each check judges one character alone; the count and placement of '-' or '.' across the
        /// whole text are not checked here.
        /// </summary>
        public static bool IsThisCharValidForUInt(char charToCheck)
        {
            if (charToCheck >= '0' && charToCheck <= '9')
                return true;
            return false;
        }

        public static bool IsThisCharValidForInt(char charToCheck)
        {
            if (charToCheck >= '0' && charToCheck <= '9' || charToCheck == '-')
                return true;
            return false;
        }

        public static bool IsThisCharValidForUDouble(char charToCheck)
        {
            if (charToCheck >= '0' && charToCheck <= '9' || charToCheck == '.')
                return true;
            return false;
        }

        public static bool IsThisCharValidForDouble(char charToCheck)
        {
            if (charToCheck >= '0' && charToCheck <= '9' || charToCheck == '-' || charToCheck == '.')
                return true;
            return false;
        }

    }
}
