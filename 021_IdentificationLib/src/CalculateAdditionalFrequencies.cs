using System;
using System.Collections.Generic;
using GeneralServicesForTools;
using SelneNia;
using IdentificationLib.Properties;

namespace IdentificationLib
{
    /// <summary>
    /// Signals a failure already reported to the user, so callers end the run without showing a
    /// second dialog.
    /// </summary>
    public class CalculateAdditionalFrequencies_Exception : Exception
    {
        public CalculateAdditionalFrequencies_Exception(string message) : base(message)
        {
        }

    }

    public class CalculateAdditionalFrequencies
    {
        /// <summary>
        /// This function returns a list of frequencies to be added to the list of frequencies.
        /// It adds only frequencies of in-between gain or phase change is too high
        /// </summary>
        public List<ExcitationTableData> Calculate(List<ExcitationTableData> excitationTableDataList, GeneralSetupData generalSetupData, AutomationData automationData, List<IdentificationOutputData> identificationOutputDataList)
        {
            List<ExcitationTableData> newTableDataList = new List<ExcitationTableData>();
              try
                {
                    AmplitudeValidation av = new AmplitudeValidation();
               
              
                // Starts at 1 because each point is compared with the one before it. A null on
                // either side skips that pair, so no midpoint is added there.
                for (int i = 1; i < identificationOutputDataList.Count &&  i < excitationTableDataList.Count; i++)
                {
                    IdentificationOutputData iod = identificationOutputDataList[i];
                    if (iod == null)
                    {
                        continue;
                    }
                    IdentificationOutputData iodprevious = identificationOutputDataList[i - 1];
                    if (iodprevious == null)
                    {
                        continue; 
                    }

                    try
                    {
                        double gainDifference = Math.Abs(iod.Gain - iodprevious.Gain);
                        double phaseDifference = Math.Abs(iod.Phase - iodprevious.Phase);
                        double frequencyDifference = Math.Abs(excitationTableDataList[i].Frequency - excitationTableDataList[i - 1].Frequency);
                        // A large gain change alone is enough. A phase change counts only when the
                        // frequencies are more than 0.05 Hz apart, so repeated midpoints stop once
                        // the gap becomes tiny.
                        if (gainDifference > automationData.MaximalGainChange || (phaseDifference > automationData.MaximalPhaseChange && frequencyDifference > 0.05 /* this to prevent 0 Hz difference*/))
                        {
                            ExcitationTableData etd = new ExcitationTableData();
                            // Midpoint of the pair: 10 Hz and 20 Hz give 15 Hz.
                            etd.Frequency = (excitationTableDataList[i].Frequency + excitationTableDataList[i - 1].Frequency) / 2.0;
                            if (automationData.AutomaticExcitationAmplitude)
                            {
                                double amplitude = CalculateAmplitude(automationData.LowFrequency,automationData.HighFrequency,automationData.LowRequiredOutputAmplitude,automationData.HighRequiredOutputAmplitude,etd.Frequency,
       excitationTableDataList[i-1].Frequency, iodprevious.PositionAmplitude, excitationTableDataList[i-1].Amplitude);

                                amplitude = av.GetValidAmplitude(amplitude, excitationTableDataList[i-1], generalSetupData, automationData);
                                etd.Amplitude = amplitude;
                            }
                            else
                            {
                                etd.Amplitude = excitationTableDataList[i-1].Amplitude;
                            }
                            // The settling time comes from the upper neighbour, while the
                            // amplitude comes from the lower one.
                            etd.SettingTime = excitationTableDataList[i].SettingTime;

                            newTableDataList.Add(etd);

                        }
                    }
                    catch(Exception exp)
                    {
                        throw new CalculateAdditionalFrequencies_Exception(IdentificationLib_Strings.Default.ExceptionOnCalculatingNewFrequencies + "\r\nAt index " + i.ToString() + "\r\n"+ exp.Message + "\r\n" + SelneNia.Properties.SelneNia_Strings.Default.ConsultCynevex);

                    }
                }
                    }
                    catch (CalculateAdditionalFrequencies_Exception cafExp)
                    {
                        // Re-thrown so RunIdentification ends on error without showing a second
                        // dialog.
                        ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(16), cafExp.Message, SelneNia.EDialogTheme.ERROR);
                        throw;
                    }
              catch (Exception exp)
              {
                  ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(16), 
                      MessBoxShowData.Instance.GetDataDescriptionByCode(126) + "\r\n" + exp.Message + "\r\n" + MessBoxShowData.Instance.GetDataDescriptionByCode(23), SelneNia.EDialogTheme.ERROR);
          
                  throw;
              }

                return newTableDataList;
        }


        /// <summary>
        /// calculates the amplitude of the excitation according to the system. this is calculated by a linear interpolation between
        /// low and high frequencies and amplitudes. Then fir the current and previouse frequency we can claculate the amplitude
        /// so that the identified position is the same
        /// </summary>
        /// <param name="lowFrequency">the low frequency of the identification in Hz</param>
        /// <param name="highFrequency">the high frequency of the identification in Hz</param>
        /// <param name="lowRequiredOutputAmplitude">the low required ouput amplitude in micro</param>
        /// <param name="highRequiredOutputAmplitude">the higt required ouput amplitude in micro</param>
        /// <param name="currentFrequency">the current frequency we want to calculate the amplitude for</param>
        /// <param name="previouseFrequency">the previouse frequency </param>
        /// <param name="currentPositionAmplitude">the previouse position amplitude in pixels</param>
        /// <param name="previouseAmplitude">the previouse excitation amplitude in microne</param>
        /// <returns>the amplitude in micron</returns>
        public static double CalculateAmplitude(double lowFrequency, double highFrequency, double lowRequiredOutputAmplitude, double highRequiredOutputAmplitude, double currentFrequency,
            double previouseFrequency, double currentPositionAmplitude, double previouseAmplitude)
        {
            // A zero measured amplitude would cause division by zero below.
            if (currentPositionAmplitude == 0.0)
            {
                throw new CalculateAdditionalFrequencies_Exception("Position amplitude is 0");
            }

            double denominator = highFrequency-lowFrequency;
            double nominator = highRequiredOutputAmplitude-lowRequiredOutputAmplitude;
            double slope = 0.0;
            // When the low and high frequencies are equal, the slope is zero and the low required
            // amplitude is used throughout.
            if(denominator != 0.0)
            {
                slope = nominator/denominator;
            }
            // The required output is linear in frequency. Low 10 Hz needs 100 and high 110 Hz
            // needs 50, so 60 Hz needs 75.
            double OACurrentFrequency =  slope*(currentFrequency - lowFrequency) + lowRequiredOutputAmplitude;
            double outputAmplitudeRatio = 1.0;
            // Scales the previous excitation by required over measured output. With a previous
            // amplitude of 2, required 75 and measured 50, the result is 3. The previous frequency
            // is not used.
            double returnedAmplitude = previouseAmplitude*(OACurrentFrequency/currentPositionAmplitude)*outputAmplitudeRatio;
            return returnedAmplitude;
        }
    }
}
