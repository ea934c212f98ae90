/*
 * Clamps a requested excitation amplitude in two stages: first to a band around the previous row's
 * amplitude, then to the setup's minimal and maximal limits.
 */
using System;

namespace IdentificationLib
{
    /// <summary>
    /// Keeps an excitation amplitude inside the general setup limits and, for a calculated
    /// amplitude, limits its change from the previous row's amplitude to
    /// AutomationData.MaximalAllowedAmplitudeChange (in amplitude units).
    /// </summary>
    public class AmplitudeValidation
    {
        /// <summary>
        /// Returns the setup minimum for any amplitude below it, else the amplitude unchanged.
        /// </summary>
        public double CheckMinimalExcitationAmplitude(double amplitude, GeneralSetupData generalSetupData, AutomationData automationData)
        {
            if (amplitude < generalSetupData.MinimalExcitationAmplitude)
            {
                return generalSetupData.MinimalExcitationAmplitude;
            }
            return amplitude;
        }

        public double CheckMaximalExcitationAmplitude(double amplitude, GeneralSetupData generalSetupData, AutomationData automationData)
        {
            if (amplitude > generalSetupData.MaximalExcitationAmplitude)
            {
                return generalSetupData.MaximalExcitationAmplitude;
            }
            return amplitude;
        }

        public double GetValidAmplitude(double amplitude, ExcitationTableData previouseExcitationTableItem, GeneralSetupData generalSetupData, AutomationData automationData)
        {
            // Without a previous row or automation settings, only the setup limits below apply.
            if (previouseExcitationTableItem != null && automationData != null)
            {
                // Abs makes a negative setting act as its positive size. Example: previous 200,
                // change 100, requested 450 gives 300; requested 50 gives 100.
                double maxChange = Math.Abs(automationData.MaximalAllowedAmplitudeChange);
                double previouseAmplitude = previouseExcitationTableItem.Amplitude;
                if (amplitude > previouseAmplitude + maxChange)
                {
                    amplitude = previouseAmplitude + maxChange;
                }
                else if (amplitude < previouseAmplitude - maxChange)
                {
                    amplitude = previouseAmplitude - maxChange;
                }
            }
            // Minimum is applied before maximum, so if the limits cross (minimal above maximal)
            // the maximal one wins; with defaults 1 and 1000, 0.5 becomes 1.
            amplitude = CheckMinimalExcitationAmplitude(amplitude, generalSetupData, automationData);
            amplitude = CheckMaximalExcitationAmplitude(amplitude, generalSetupData, automationData);
            return amplitude;
        }
    }
}
