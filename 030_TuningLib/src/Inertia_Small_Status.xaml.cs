/*
 * Shows a fixed set of controller values in text boxes, using a StatusHandler built on the first
 * Connect over the current connection. InitCommandList pairs each command string with its text
 * box, and those collections go to the handler, which later Connect calls reuse. Disconnect, Close
 * and IsCanExitPage all stop the handler, and the Axis property forwards the axis to it once it
 * exists. The other page-interface members return fixed answers.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

using Communication;
using GeneralServices;
using MotionLib;
using UIDataControlsInteractionWithController;
using DataRecordingLibrary;
using SelneNia;
using System.Windows.Threading;
using StatusesLibrary;

namespace TuningLib
{
    /// <summary>
    /// Interaction logic for Inertia_Small_Status.xaml
    /// </summary>
    public partial class Inertia_Small_Status : UserControl, CynevexPageCommunicationInterface, CynevexPageBaseInterface
    {
        /// <summary>
        /// Filled together by InitCommandList and handed to the StatusHandler; both stay null until
        /// a Connect finds a connection.
        /// </summary>
        private List<string> m_CommandsList;
        private Dictionary<string, Control> m_CommandStringToControl;
        private List<string> m_SupportDataCommandsList = null;

        StatusesLibrary.StatusHandler m_StatusHandler = null;

        string m_Axis;

        public Inertia_Small_Status()
        {
            InitializeComponent();
        }

        public void Connect()
        {
            // The connection is looked up by the current index on every call, so switching
            // connections is seen on the next Connect.
            CommHandler hConn = ConnHandlerList.Instance.GetConnection(ConnHandlerList.Instance.CurrentConnectionIndex);

            if (hConn == null)
            {
                // Returning here leaves m_StatusHandler null, so a later Connect with a connection
                // still builds it.
                return;
            }

            // The command lists and handler are created once; later Connect calls only reconnect
            // the existing handler.
            if (m_StatusHandler == null)
            {
                InitSupportDataCommandsList();
                InitCommandList();
                // The handler also gets the current axis later through the Axis setter; an axis
                // set before the first connect is passed here once the handler is built.
                m_StatusHandler = new StatusHandler(m_CommandsList, m_CommandStringToControl, null, null, "StatusesEmbeddedInTools");
                if (m_Axis != null)
                {
                    m_StatusHandler.Axis = m_Axis;
                }
            }

            if (m_StatusHandler != null)
            {
                m_StatusHandler.Connect();
            }            
        }

        public void Disconnect(bool isCommunicationError = false)
        {
            if (m_StatusHandler != null)
            {
                m_StatusHandler.Disconnect();
            }
        }

        /// <summary>
        /// Leaving the page stops the handler and never blocks the exit.
        /// </summary>
        public bool IsCanExitPage()
        {
            if (m_StatusHandler != null)
            {
                m_StatusHandler.Disconnect();
            }

            return true;
        }


        /// <summary>
        /// The control has no editable values, so it never reports unsaved changes.
        /// </summary>
        public bool IsDataChanged()
        {
            return false;
        }

        public void Close()
        {
            if (m_StatusHandler != null)
            {
                m_StatusHandler.Disconnect();
            }
        }

        public bool IsAllowedConnected()
        {
            return true;
        }

        public bool DoShowCommunicationCombo() // return true to show the combo
        {
            return true;
        }

        public bool DoShowGeneralButtons() // return true to show the buttons
        {
            return true;
        }

        /// <summary>
        /// The axis combo is hidden and AxisChanged does nothing; the axis arrives through the Axis
        /// property.
        /// </summary>
        public bool DoShowAxisCombo() // return true to show the combo
        {
            return false;
        }

        public void AxisChanged(string axis)
        {
        }

        public void ViewChanged(string newView)
        {
        }

        public bool CynevexWindoDoHandleCommunicationError()
        {
            return true;
        }


        #region Static Data
        void InitSupportDataCommandsList()
        {
              m_SupportDataCommandsList = new List<string>();
            // ToUpper stores the entry as "TIME".
            m_SupportDataCommandsList.Add("Time".ToUpper());
        }

        void InitCommandList()
        {
            // Fresh collections are built here, so this must run before the StatusHandler is
            // constructed from them.
            m_CommandsList = new List<string>();
            m_CommandStringToControl = new Dictionary<string, Control>();

            UIDataControlsInteractionWithController.Services uiSerevice = new Services();

            // Both collections are passed by ref so the service can add the command and its target
            // text box to them in one call.
            uiSerevice.AddToMessagesList("AutoGOn", TBOX_AutoGainIs, false, ref m_CommandsList, ref m_CommandStringToControl);
            // The bracketed indices pick separate entries of the same status command, each shown
            // in its own text box.
            uiSerevice.AddToMessagesList("AutoGStatus[15]", TBOX_EstimatedGain, false, ref m_CommandsList, ref m_CommandStringToControl);
            uiSerevice.AddToMessagesList("AutoGStatus[23]", TBOX_PosGain, false, ref m_CommandsList, ref m_CommandStringToControl);
            uiSerevice.AddToMessagesList("AutoGStatus[24]", TBOX_VelGain, false, ref m_CommandsList, ref m_CommandStringToControl);
            uiSerevice.AddToMessagesList("AutoGStatus[25]", TBOX_VelKi, false, ref m_CommandsList, ref m_CommandStringToControl);
            uiSerevice.AddToMessagesList("AutoGStatus[22]", TBOX_Calculated, false, ref m_CommandsList, ref m_CommandStringToControl);
            uiSerevice.AddToMessagesList("AutoGStatus[26]", TBOX_EstimationQuality, false, ref m_CommandsList, ref m_CommandStringToControl);
        }        
        #endregion Static Data



        #region Command Handling

        public string Axis
        {
            get
            {
                return m_Axis;
            }
            set
            {
                m_Axis = value;

                // Once the handler exists, a new axis reaches it immediately rather than waiting
                // for the next Connect.
                if (m_StatusHandler != null)
                {
                    m_StatusHandler.Axis = value;
                }
            }
        }

        #endregion Command Handling
    }
}
