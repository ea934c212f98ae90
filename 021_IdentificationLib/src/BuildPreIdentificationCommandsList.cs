/*
 * Turns one excitation-table row, plus setup, protection and automation settings, into an ordered
 * list of controller command strings, each ending in a carriage return, that arm current injection
 * and recording for one identification step. GetPreIdentificationCommandsList appends the commands
 * in a fixed sequence. It calls GetAmplitude to pick and clamp the injection amplitude,
 * GetComplexCanCodeForParameter to turn recorded mnemonics into codes, and two helpers that append
 * the recording length, gap and trigger settings. Code lookups read the
 * ControllerMessagesDataContainer and ControllerIdentityContainer singletons, so these must be
 * loaded beforehand. Any failure is rethrown as a BuildPreIdentificationCommandsList_Exception,
 * and no partial list is returned.
 */
using System;
using System.Collections.Generic;
using GeneralServicesForTools;
using SelneNia;
using DataRecordingLibrary;

namespace IdentificationLib
{
    //Class to build the list of controller commands needed for the input signal in the controller.
    public class BuildPreIdentificationCommandsList
    {
        /// <summary>
        /// Returns the full list in send order. GetAmplitude may also write the chosen amplitude
        /// back into currentExcitationTableItem, so the caller's table row can change as a side
        /// effect.
        /// </summary>
        public List<string> GetPreIdentificationCommandsList(string axis, ExcitationTableData currentExcitationTableItem,
            ExcitationTableData previouseExcitationTableItem, IdentificationOutputData previouseOutputData,
            GeneralSetupData generalSetupData, ProtectionsData protectionsData, AutomationData automationData, 
            bool isAmplitudeCalculationNeeded)
        {
            List<string> preIdentificationCommandsList = new List<string>();
            try
            {
                //Set maximal position error protection
                preIdentificationCommandsList.Add(axis + "MaxPosErr=" + ((int)protectionsData.MaximalPositionError).ToString() + "\r");

                //Input signal frequency
                int inputSignalFrequency = (int)(currentExcitationTableItem.Frequency * 100);
                // The frequency is sent in hundredths and truncated, so 12.345 becomes 1234.
                preIdentificationCommandsList.Add(axis + "InjectFreq=" + inputSignalFrequency.ToString() + "\r");

                //Get the amplitude to use
                double amplitude = GetAmplitude(currentExcitationTableItem, previouseExcitationTableItem, previouseOutputData,
                    generalSetupData, automationData, isAmplitudeCalculationNeeded);

                // Adding 0.5 before the int cast rounds a positive amplitude to the nearest whole
                // number, e.g. 7.6 gives 8 and 7.4 gives 7.
                int injectCurrAmp = (int)(amplitude + 0.5);
                preIdentificationCommandsList.Add(axis + "InjectCurrAmp=" + injectCurrAmp.ToString() + "\r");

                //Counter down
                double counterDown =
                    ((currentExcitationTableItem.SettingTime / 1000) * ControllerIdentityContainer.Instance.CurrentLoopSampleRate);
                // CounterDown element 1 is loaded with the settling time converted to current-loop
                // samples, e.g. a SettingTime of 2000 at a rate of 16000 gives 32000. The
                // recording trigger set in AddTriggerDataToCommandList reads this same element.
                preIdentificationCommandsList.Add("ACounterDown[" + "1" + "]=" + ((int)counterDown).ToString() + "\r");

                //Inject point
                preIdentificationCommandsList.Add(axis + "InjectPoint=0\r");

                //MotorOn
                preIdentificationCommandsList.Add(axis + "MotorOn=1\r");

                //Inject type
                preIdentificationCommandsList.Add(axis + "InjectType=1\r");

                //Inject first parameter
                int canCode = GetComplexCanCodeForParameter(axis, "CurrRef".ToUpper()); 
                // Recording slot 1 holds the current reference and slot 2 the position; slots 3
                // and 4 are set to 0.
                preIdentificationCommandsList.Add("ARecParam[" + "1" + "]=" + canCode.ToString() + "\r");

                //Inject second parameter
                canCode = GetComplexCanCodeForParameter(axis, "Pos".ToUpper());
                preIdentificationCommandsList.Add("ARecParam[" + "2" + "]=" + canCode.ToString() + "\r");

                //Inject third parameter
                preIdentificationCommandsList.Add("ARecParam[" + "3" + "]=" + 0.ToString() + "\r");

                //Inject fourth parameter
                preIdentificationCommandsList.Add("ARecParam[" + "4" + "]=" + 0.ToString() + "\r");
                
                //length and gap
                AddLengthAndGapToCommandList(generalSetupData, currentExcitationTableItem, ref preIdentificationCommandsList);

                //Trigger
                AddTriggerDataToCommandList(axis, ref preIdentificationCommandsList);
                
            }
            catch (Exception ex)
            {
                // Wraps every exception from the steps above, including the bare Exception thrown
                // for an unknown mnemonic, so callers see one exception type carrying the inner
                // message.
                throw new BuildPreIdentificationCommandsList_Exception(IdentificationLib.Properties.IdentificationLib_Strings.Default.ExceptionOnDataInitForIdentification
                    + "\r\n" + ex.Message + "\r\n" + SelneNia.Properties.SelneNia_Strings.Default.ConsultCynevex);
            } 
            
            return preIdentificationCommandsList;
        }

        /// <summary>
        /// Uses the row amplitude, clamped to the configured minimum and maximum, when the flag is
        /// true, when there is no previous output or when automatic amplitude is off. Otherwise it
        /// scales from the previous step's measured position amplitude through
        /// CalculateAdditionalFrequencies and validates that through GetValidAmplitude. Both paths
        /// write the result back into the current row.
        /// </summary>
        private double GetAmplitude(ExcitationTableData currentExcitationTableItem,ExcitationTableData previouseExcitationTableItem, 
            IdentificationOutputData previouseOutputData, GeneralSetupData generalSetupData, AutomationData automationData, 
            bool isAmplitudeCalculationNotNeeded)
        {
            AmplitudeValidation amplitudeService = new AmplitudeValidation();
            double amplitude;
            if (isAmplitudeCalculationNotNeeded || previouseOutputData == null
                || automationData.AutomaticExcitationAmplitude == false)
            {
                amplitude = currentExcitationTableItem.Amplitude;
                //check the amplitude that it not lower than the lowest amplitude.
                amplitude = amplitudeService.CheckMinimalExcitationAmplitude(amplitude, generalSetupData, automationData);
                amplitude = amplitudeService.CheckMaximalExcitationAmplitude(amplitude, generalSetupData, automationData);
                currentExcitationTableItem.Amplitude = amplitude;
                return amplitude;
            }

            // A zero previous position amplitude returns the row amplitude unchanged and
            // unclamped, and the row is not written.
            if (previouseOutputData.PositionAmplitude == 0)
            {
                return currentExcitationTableItem.Amplitude;
            }

            double currentAmplitude = CalculateAdditionalFrequencies.CalculateAmplitude(
                automationData.LowFrequency, automationData.HighFrequency, automationData.LowRequiredOutputAmplitude,
                automationData.HighRequiredOutputAmplitude, currentExcitationTableItem.Frequency, 
                previouseExcitationTableItem.Frequency, previouseOutputData.PositionAmplitude,
                previouseExcitationTableItem.Amplitude);

            //check the amplitude that it not lower than the lowest amplitude and no higher than the highest amplitude.
            currentAmplitude = amplitudeService.GetValidAmplitude(currentAmplitude, previouseExcitationTableItem, 
                generalSetupData, automationData);

            currentExcitationTableItem.Amplitude = currentAmplitude;
            return currentAmplitude;
        }

        /// <summary>
        /// Shows an error dialog and throws when the mnemonic is absent from the controller message
        /// table; otherwise it builds a ParameterData for the axis at index 0 and converts it to
        /// its code.
        /// </summary>
        private int GetComplexCanCodeForParameter(string axis, string mnemonic)
        {
            if (ControllerMessagesDataContainer.Instance.MnemonicToData.ContainsKey(mnemonic) == false)
            {
                ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(16),
                    "Mnemonic " + mnemonic + MessBoxShowData.Instance.GetDataDescriptionByCode(125), SelneNia.EDialogTheme.ERROR);

                throw new Exception();
            }

            ControllerMessagesData controllerData = ControllerMessagesDataContainer.Instance.MnemonicToData[mnemonic];

            ParameterData parameterData = new ParameterData() { ParameterAxis = axis, ParameterFullData = controllerData, ParameterIndex = 0 };

            int canCode = ParameterCanDescriptionHandler.CanDescriptionFromParameterData(parameterData);

            return canCode;

        }

        /// <summary>
        /// Length is the number of recorded points covering NumberOfPeriodsToAnalyze periods, and
        /// gap is the number of current-loop samples between points. Example: frequency 10, 5
        /// periods, 20 points per period and rate 16000 give length 0.5 s and gap 0.005 s, i.e. 80
        /// samples, so lengh is 0.5 / 0.005 = 100.
        /// </summary>
        private void AddLengthAndGapToCommandList(GeneralSetupData generalSetupData, ExcitationTableData currentExcitationTableItem,
            ref List<string> preIdentificationCommandsList)
        {
            double length = 1 / currentExcitationTableItem.Frequency * generalSetupData.NumberOfPeriodsToAnalyze;
            double gap = 1 / currentExcitationTableItem.Frequency / generalSetupData.NumberOfPoitsPerPeriod;
            
            gap = gap * ControllerIdentityContainer.Instance.CurrentLoopSampleRate;
            int lengh = (int)(length);

            // When gap is zero, lengh stays the truncated length in seconds. Otherwise it is the
            // span divided by the gap in seconds, using the gap before it is truncated and floored
            // below.
            if (gap!=0)
            {
                double calculatedLength = gap / ControllerIdentityContainer.Instance.CurrentLoopSampleRate;
                lengh = (int)(length / calculatedLength);
            }

            gap = (int)gap;

            // A gap under one sample becomes 1, so every sample is recorded.
            if (gap < 1)
            {
                gap = 1;
            }

            string commandString = "ARecLength=" + lengh.ToString() + "\r";
            preIdentificationCommandsList.Add(commandString);

            commandString = "ARecGap=" + gap.ToString() + "\r";
            preIdentificationCommandsList.Add(commandString);
            
        }

        /// <summary>
        /// Triggers recording from CounterDown element 1, the counter loaded by the main method.
        /// The indexer throws if CounterDown is missing, and the caller's catch wraps that. Mask,
        /// type, value and position are fixed literals.
        /// </summary>
        private void AddTriggerDataToCommandList(string axis, ref List<string> preIdentificationCommandsList)
        {
            ControllerMessagesData controllerData = ControllerMessagesDataContainer.Instance.MnemonicToData["CounterDown".ToUpper()];

            ParameterData parameterData = new ParameterData() { ParameterAxis = axis, ParameterFullData = controllerData, ParameterIndex = 1 };

            int canCodeTriggersSource = ParameterCanDescriptionHandler.CanDescriptionFromParameterData(parameterData);

            preIdentificationCommandsList.Add("ARecTrigSrc=" + canCodeTriggersSource.ToString() + "\r");

            preIdentificationCommandsList.Add("ARecTrigMask=-1\r");

            preIdentificationCommandsList.Add("ARecTrigTyp=2\r");

            preIdentificationCommandsList.Add("ARecTrigVal=0\r");

            preIdentificationCommandsList.Add("ARecTrigPos=0\r");
        }
    }
}
