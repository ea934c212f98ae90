/*
 * Runs an identification as a chain of measurement cycles driven by events from a
 * RunIdentification_Cycle runner. Start stores the setup, puts a copy of the first excitation row
 * at the head of the master table, wires the runner's and the file writer's events, and starts
 * cycle 0. Each time the runner reports a cycle end, EndCycle trims and cleans that cycle's rows,
 * merges them into the master lists and asks CalculateAdditionalFrequencies for midpoint
 * frequencies; it then either starts another cycle on those or calls End. End rebuilds the phases
 * with BuildPhaseVector and writes the file, whose ARFFilEvent is passed on as
 * IdentificationEndedEvent, while failures go through EndOnError. Progress events from the runner
 * are raised again with this object as sender.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GeneralServicesForTools;
using System.Windows;
using StatusesLibrary;
using SelneNia;
using System.IO;
using DataRecordingLibrary;
using IdentificationLib.Properties;

namespace IdentificationLib
{
    public class RunIdentification
    {
        /// <summary>
        /// Backing delegate; the explicit add and remove accessors only forward to it.
        /// StartOneFrequencyHandlingEventHandler raises it with the runner's arguments unchanged.
        /// </summary>
        event SimpleEvent m_StartOneFrequencyHandlingEvent;
        public event SimpleEvent StartOneFrequencyHandlingEvent
        {
            add
            {
                m_StartOneFrequencyHandlingEvent += value;
            }
            remove
            {
                m_StartOneFrequencyHandlingEvent -= value;
            }
        }
        /// <summary>
        /// Raised with empty arguments each time the runner reports one frequency as handled.
        /// </summary>
        event SimpleEvent m_OneFrequencyHandledEvent;
        public event SimpleEvent OneFrequencyHandledEvent
        {
            add
            {
                m_OneFrequencyHandledEvent += value;
            }
            remove
            {
                m_OneFrequencyHandledEvent -= value;
            }
        }
        /// <summary>
        /// Raised in EndCycle after the cycle's rows are trimmed and cleaned, before deciding
        /// whether another cycle runs.
        /// </summary>
        event SimpleEvent m_CycleHandledEvent;
        public event SimpleEvent CycleHandledEvent
        {
            add
            {
                m_CycleHandledEvent += value;
            }
            remove
            {
                m_CycleHandledEvent -= value;
            }
        }
        /// <summary>
        /// Raised by StartCycle with the number of rows in the cycle table as its message, e.g. "5"
        /// for five frequencies.
        /// </summary>
        event SimpleEvent m_StartNewCycleEvent;
        public event SimpleEvent StartNewCycleEvent
        {
            add
            {
                m_StartNewCycleEvent += value;
            }
            remove
            {
                m_StartNewCycleEvent -= value;
            }
        }
        /// <summary>
        /// Raised with empty conclusion arguments by EndOnError, and with the master table and the
        /// file writer's message by ARFFilEventHandler.
        /// </summary>
        event IdentificationConclusionEvent m_IdentificationEndedEvent;
        public event IdentificationConclusionEvent IdentificationEndedEvent
        {
            add
            {
                m_IdentificationEndedEvent += value;
            }
            remove
            {
                m_IdentificationEndedEvent -= value;
            }
        }
        /// <summary>
        /// Raised by End when the run was stopped, in place of writing the file, and by
        /// StopEventHandler when the file writer raises StopEvent.
        /// </summary>
        event SimpleEvent m_StoppedEvent;
        public event SimpleEvent StoppedEvent
        {
            add
            {
                m_StoppedEvent += value;
            }
            remove
            {
                m_StoppedEvent -= value;
            }
        }

        GeneralSetupData m_GeneralSetupData;
       
        ProtectionsData m_ProtectionsData;
        AutomationData m_AutomationData;
        /// <summary>
        /// The master lists hold the whole merged frequency grid and its results; output i belongs
        /// to excitation row i, a pairing that CalculateAdditionalFrequencies relies on.
        /// </summary>
        List<ExcitationTableData> m_MasterExcitationTableDataList;
        List<IdentificationOutputData> m_MasterIdentificationOutputDataList;
       
        string m_Axis;
        bool m_IsAppendToOldARFFile;
        string m_FilePathForReUse;
        int m_FileReUsesCounter;

        /// <summary>
        /// Rows and results of the current cycle only; in later cycles these hold just the added
        /// midpoint frequencies.
        /// </summary>
        List<ExcitationTableData> m_CycleExcitationTableDataList;
        List<IdentificationOutputData> m_CycleIdentificationOutputDataList;

        /// <summary>
        /// 0 for the first pass over the given grid, raised by one for each refinement cycle and
        /// compared with AutomationData.AdditionalCycle.
        /// </summary>
        int m_CycleCounter;

        WriteToIdentificationFile m_WriteToIdentificationFile;
        RunIdentification_Cycle m_RunIdentification_Cycle;
        /// <summary>
        /// Set by StopIdentification and read when a cycle ends and in End, where it skips writing
        /// the file.
        /// </summary>
        bool m_IsStopped;
        LogIdentificationForDebug m_LogIdentificationForDebug;
        /// <summary>
        /// Set to true only by EndOnError and reset to false by Start.
        /// </summary>
        public bool IsEndedWithError
        {
            get;
            set;
        }
        
        public void Start(string axis, GeneralSetupData generalSetupData, 
            ProtectionsData protectionsData, List<ExcitationTableData> excitationTableDataList, AutomationData automationData, 
            
      bool isAppendToOldARFFile,  string filePathForReUse, int fileReUsesCounter)
        {
            m_Axis = axis;
            m_IsAppendToOldARFFile = isAppendToOldARFFile;
            m_FilePathForReUse = filePathForReUse;
            m_FileReUsesCounter = fileReUsesCounter;
            
            m_GeneralSetupData = generalSetupData;

            m_ProtectionsData = protectionsData;
            m_MasterExcitationTableDataList = excitationTableDataList;
            m_AutomationData = automationData;
            IsEndedWithError = false;
            
            // The first row is duplicated so the first frequency is measured twice; EndCycle
            // removes the first row and first output of cycle 0. The list must hold at least one
            // row, and since it is stored by reference the caller's list is changed too.
            ExcitationTableData ftd = new ExcitationTableData(m_MasterExcitationTableDataList[0]);
            m_MasterExcitationTableDataList.Insert(0, ftd);
           
            // At start the cycle list is the same list object as the master list, not a copy.
            m_CycleExcitationTableDataList = m_MasterExcitationTableDataList;
            m_CycleCounter = 0;
            m_IsStopped = false;
            // A new runner is created on each Start and all of its events are routed to the
            // handlers below.
            m_RunIdentification_Cycle = new RunIdentification_Cycle();
            m_RunIdentification_Cycle.ErrorEvent += new SimpleEvent(ErrorEventHandler);

            m_RunIdentification_Cycle.OneFrequencyHandledEvent += new SimpleEvent(OneFrequencyHandledEventHandler);
            m_RunIdentification_Cycle.StartOneFrequencyHandlingEvent += new SimpleEvent(StartOneFrequencyHandlingEventHandler);
            m_RunIdentification_Cycle.StopUponConFltEvent += new SimpleEvent(StopUponConFltEventHandler);
            m_RunIdentification_Cycle.CycleEndedEvent += new SimpleEvent(CycleEndedEventHandler);


            // debug 

            try
            {
                 // A logger that fails to construct leaves the field null; End, EndOnError and
                 // EndCycle check for null before using it.
                 m_LogIdentificationForDebug = new LogIdentificationForDebug();
            }
            catch
            {
            }

            //debug 


            m_WriteToIdentificationFile = new WriteToIdentificationFile();
            m_WriteToIdentificationFile.ARFFilEvent += new SimpleEvent(ARFFilEventHandler);
            m_WriteToIdentificationFile.StopEvent += new SimpleEvent(StopEventHandler);

            // Cleared so that GetPhasesVector returns null and no phases are rebuilt if the run
            // ends before any results are taken over.
            m_MasterIdentificationOutputDataList = null;
            StartCycle();
        }

        void End()
        {
            try
            {
                if (m_LogIdentificationForDebug != null)
                {
                    m_LogIdentificationForDebug.Close();
                }
                // Phases are gathered from the non-null results, rebuilt by BuildPhaseVector and
                // written back by position.
                List<double> phaseVector = GetPhasesVector();

                if (phaseVector != null)
                {
                    BuildPhaseVector bpv = new BuildPhaseVector();
                    phaseVector = bpv.RecalculatePhase(phaseVector);
                    SetPhasesVector(phaseVector);
                }


                // The stop check comes after the phase rebuild, so a stopped run still gets its
                // phases rebuilt but no file written.
                if (m_IsStopped)
                {
                    
                    if (m_StoppedEvent != null)
                    {
                        m_StoppedEvent(this, new SimpleEvent_EventArgs());
                    }

                    return;
                }

                // Finishing is reported back through ARFFilEvent or StopEvent, handled by
                // ARFFilEventHandler and StopEventHandler.
                m_WriteToIdentificationFile.Write(m_MasterExcitationTableDataList, m_MasterIdentificationOutputDataList, m_IsAppendToOldARFFile, m_FilePathForReUse, m_FileReUsesCounter);

            }
            catch (Exception exp)
            {
                // Errors here are only shown in a dialog; EndOnError is not called, so
                // IsEndedWithError stays false.
                ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(16), 
                    MessBoxShowData.Instance.GetDataDescriptionByCode(136) + "\r\n" + exp.Message+"\r\n"+ MessBoxShowData.Instance.GetDataDescriptionByCode(23), SelneNia.EDialogTheme.ERROR);
            }
        }
          
         void  EndOnError()
        {
            if (m_LogIdentificationForDebug != null)
            {
                m_LogIdentificationForDebug.Close();
            }
            IsEndedWithError = true;
            // Listeners get a conclusion carrying no table, which together with IsEndedWithError
            // marks the failed end.
            if (m_IdentificationEndedEvent != null)
            {
                m_IdentificationEndedEvent(this, new IdentificationConclusion_EventArgs());
            }
        }

        void StartCycle()
        {
            if (m_StartNewCycleEvent != null)
            {
                m_StartNewCycleEvent(this, new SimpleEvent_EventArgs(m_CycleExcitationTableDataList.Count.ToString()));
            }
            // The loop is event driven: the runner's CycleEndedEvent leads to EndCycle, which may
            // call StartCycle again.
            m_RunIdentification_Cycle.RunCycle(m_Axis, m_CycleExcitationTableDataList, m_GeneralSetupData, m_ProtectionsData, m_AutomationData, m_CycleCounter, m_LogIdentificationForDebug);
        }

        void EndCycle()
        {
            
            try
            {
                // Only cycle 0 carries the duplicated first row; the Count > 1 guards keep at
                // least one row and one result.
                if (m_CycleCounter == 0)
                {
                    if (m_CycleExcitationTableDataList.Count > 1)
                    {
                        m_CycleExcitationTableDataList.RemoveAt(0);
                    }
                    if (m_CycleIdentificationOutputDataList!=null && m_CycleIdentificationOutputDataList.Count > 1)
                    {
                        m_CycleIdentificationOutputDataList.RemoveAt(0);
                    }
                }

                // Rows whose result is null are removed together with their results so that both
                // lists stay paired by index.
                RemoveNullOutputs();

                //debug
                if (m_LogIdentificationForDebug != null)
                {
                    m_LogIdentificationForDebug.Log(m_CycleCounter, m_MasterExcitationTableDataList, m_CycleExcitationTableDataList, m_MasterIdentificationOutputDataList, m_CycleIdentificationOutputDataList);
                }
                //debug

                if (m_CycleHandledEvent != null)
                {
                    m_CycleHandledEvent(this, new SimpleEvent_EventArgs());
                }

                
                

                // Without an automatic frequency grid only one cycle runs and its results become
                // the master results directly.
                if (!m_AutomationData.AutomaticFrequencyGrid)
                {
                    m_MasterIdentificationOutputDataList = m_CycleIdentificationOutputDataList;
                    End();
                    return;
                }


                // Later cycles hold only added frequencies, so InsertAdditionalDataToOriginal
                // merges them into the master lists, which it gets by ref and may replace.
                if (m_CycleCounter > 0)
                {
                    InsertAdditionalDataToOriginal iado = new InsertAdditionalDataToOriginal();
                    iado.InsertExcitationTableData(m_CycleExcitationTableDataList, m_CycleIdentificationOutputDataList, ref m_MasterExcitationTableDataList, ref m_MasterIdentificationOutputDataList);
                }
                else
                {
                    m_MasterIdentificationOutputDataList = m_CycleIdentificationOutputDataList;
                }

                CalculateAdditionalFrequencies caf = new CalculateAdditionalFrequencies();
                // Neighbouring master results are compared, and a midpoint frequency is returned
                // for each pair whose gain or phase changes too much.
                List<ExcitationTableData> newTable = caf.Calculate(m_MasterExcitationTableDataList, m_GeneralSetupData, m_AutomationData, m_MasterIdentificationOutputDataList);

                // With AdditionalCycle = 2, cycles 0, 1 and 2 run and the check after cycle 2 (2
                // >= 2) ends the run, so at most AdditionalCycle + 1 cycles run; it also ends as
                // soon as no new frequency is found.
                if (newTable.Count == 0 || m_CycleCounter >= m_AutomationData.AdditionalCycle)
                {
                    End();
                }
                else
                {
                    // The next cycle measures only the new midpoint rows, which are merged into
                    // the master when that cycle ends.
                    m_CycleExcitationTableDataList = newTable;                
                    m_CycleCounter++;
                    
                    StartCycle();
                }

            }
            catch (CalculateAdditionalFrequencies_Exception)
            {
                EndOnError();
            }
            catch (Exception exp)
            {
                ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(16), 
                    MessBoxShowData.Instance.GetDataDescriptionByCode(137) + "\r\n" + exp.Message + "\r\n" + MessBoxShowData.Instance.GetDataDescriptionByCode(23), SelneNia.EDialogTheme.ERROR);
                EndOnError();
                
            }

        }
      
        /// <summary>
        /// If the logger is null or logging throws, the text is shown in a message box and the run
        /// still ends with an error.
        /// </summary>
        void ErrorEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            //debug
            try
            {
                m_LogIdentificationForDebug.Log(m_CycleCounter, m_MasterExcitationTableDataList, m_CycleExcitationTableDataList, m_MasterIdentificationOutputDataList, m_CycleIdentificationOutputDataList);

            }
            catch (Exception exp)
            {
                ShowLogException("Error Exception on Log " + exp.Message);
            }
            //debug

            EndOnError();
            
        }

        /// <summary>
        /// The file writer's arguments are passed on unchanged.
        /// </summary>
        void StopEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            if (m_StoppedEvent != null)
            {
                m_StoppedEvent(this, e);
            }
        }
  

        void ARFFilEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            if (m_IdentificationEndedEvent != null)
            {
                m_IdentificationEndedEvent(this, new IdentificationConclusion_EventArgs(m_MasterExcitationTableDataList, e.Message));
            }
        }


        /// <summary>
        /// Null results are skipped, so the vector can be shorter than the master list.
        /// </summary>
        List<double> GetPhasesVector()
        {
            if (m_MasterIdentificationOutputDataList == null)
            {
                return null;
            }

            List<double> phaseVector = new List<double>();
            for (int i = 0; i < m_MasterIdentificationOutputDataList.Count; i++)
            {
                IdentificationOutputData iod = m_MasterIdentificationOutputDataList[i];
                if (iod != null)
                {
                    phaseVector.Add(iod.Phase);
                }
            }

            return phaseVector;
        }


        /// <summary>
        /// Phases are written back from index 0 onward, one per position, for as many values as the
        /// vector holds.
        /// </summary>
        void SetPhasesVector(List<double> phaseVector)
        {
            if (m_MasterIdentificationOutputDataList == null)
            {
                return;
            }

            for(int i = 0; i < phaseVector.Count; i++)
            {
                m_MasterIdentificationOutputDataList[i].Phase = phaseVector[i];
            }
        }

        /// <summary>
        /// Kept apart so the callers still run where WPF cannot load (the test host under Mono).
        /// </summary>
        private static void ShowLogException(string text)
        {
            MessageBox.Show(text);
        }

        /// <summary>
        /// The flag is set before the runner is stopped; when the runner next reports a cycle end,
        /// CycleEndedEventHandler sees the flag and calls End, which raises StoppedEvent.
        /// </summary>
        public void StopIdentification()
        {
            m_IsStopped = true;
            if (m_RunIdentification_Cycle != null)
            {
                m_RunIdentification_Cycle.Stop();
            }
        }

        public void PauseContinueIdentification()
        {
            if (m_RunIdentification_Cycle != null)
            {
                m_RunIdentification_Cycle.PauseContinue();
            }
        }

        /// <summary>
        /// Returns null both for an empty list and for an index outside 0..Count-1.
        /// </summary>
        IdentificationOutputData GetCycleIdentificationOutputData(int index)
        {
            if (m_CycleIdentificationOutputDataList.Count == 0)
            {
                return null;
            }

            if (index < 0 || index >= m_CycleIdentificationOutputDataList.Count)
            {
                return null;
            }
            return m_CycleIdentificationOutputDataList[index];
        }

        void OneFrequencyHandledEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            if (m_OneFrequencyHandledEvent != null)
            {
                m_OneFrequencyHandledEvent(this, new SimpleEvent_EventArgs());
            }
        
        }

        void StartOneFrequencyHandlingEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            if (m_StartOneFrequencyHandlingEvent != null)
            {
                m_StartOneFrequencyHandlingEvent(this, e);
            }
        }

        /// <summary>
        /// As in ErrorEventHandler, a logging failure is only shown in a message box; the runner's
        /// message then decides how the run ends.
        /// </summary>
        void StopUponConFltEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            //debug
            try
            {
                m_LogIdentificationForDebug.Log(m_CycleCounter, m_MasterExcitationTableDataList, m_CycleExcitationTableDataList, m_MasterIdentificationOutputDataList, m_CycleIdentificationOutputDataList);

            }
            catch (Exception exp)
            {
                ShowLogException("ConFlt Exception on Log " + exp.Message);
            }
            //debug

            if (e.Message == "ErrorEnd")
            {
                EndOnError();
            }
            else
            {
                End();
            }
        }

        void CycleEndedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            // On a stop the runner's lists are not taken over, so End works with the master
            // results collected so far.
            if (m_IsStopped)
            {
                End();
                return;
            }
            // The runner's lists replace the cycle lists before EndCycle trims and merges them.
            m_CycleExcitationTableDataList = m_RunIdentification_Cycle.ExcitationTableDataList;
            m_CycleIdentificationOutputDataList = m_RunIdentification_Cycle.IdentificationOutputDataList;
            EndCycle();
        }

        /// <summary>
        /// Example: results [a, null, c] with rows [A, B, C] become [a, c] and [A, C]. The rows are
        /// collected first and removed afterwards, since removing them inside the index loop would
        /// shift the indices.
        /// </summary>
        void RemoveNullOutputs()
        {
            List<ExcitationTableData> etdToRemove = new List<ExcitationTableData>();

            for (int i = 0; i < m_CycleIdentificationOutputDataList.Count; i++)
            {
                if (m_CycleIdentificationOutputDataList[i] == null)
                {
                    etdToRemove.Add(m_CycleExcitationTableDataList[i]);
                }
            }
            
            foreach (ExcitationTableData etd in etdToRemove)
            {
                m_CycleExcitationTableDataList.Remove(etd);
            }

            // Each IndexOf finds the first remaining null, so the loop removes one per pass until
            // none is left.
            int index = m_CycleIdentificationOutputDataList.IndexOf(null);
            while (index >= 0)
            {
                m_CycleIdentificationOutputDataList.RemoveAt(index);
                index = m_CycleIdentificationOutputDataList.IndexOf(null);
            }


        }
    }
}
