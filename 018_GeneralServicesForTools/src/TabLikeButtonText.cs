/*
 * Loads caption texts keyed by integer code from an XML file once, on first use of Instance, and
 * answers lookups from that dictionary. The constructor also reads the Language attribute of the
 * TabLikeButtonText element to set the English flag.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace GeneralServicesForTools
{
    /// <summary>
    /// The captions of the tab-like buttons on the tool pages, read by code from
    /// PcSuiteData\TabLikeButtonText.xml in the program folder. The root's Language attribute
    /// tells whether the captions are English. A code with no caption throws
    /// KeyNotFoundException.
    /// </summary>
    public class TabLikeButtonText
    {
        /// <summary>Codes of the button captions.</summary>
        public enum ECODES
        {
            /// <summary>
            /// Several names share one value (Terminal, TERMINAL_ID, TerminalTab, The_terminal and
            /// VIBRATIONS_TAB_BUTTONS_THIRD are all 5), so they all fetch the same caption.
            /// </summary>
            Terminal = 5,
            TERMINAL_ID = 5,
            TerminalTab = 5,
            The_terminal = 5,
            MOTION_HOMING_1 = 6,
            MOTION_HOMING_2 = 43,
            MOTION_HOMING_3 = 44,
            MOTION_HOMING_4 = 45,
            PulseDirection = 14,
            TrajectoryShapingTab = 15,
            Commutation_button_switch = 16,
            Definition = 17,
            Edit = 18,
            Execute_ECAM = 19,
            VIBRATIONS_TAB_BUTTONS_FIRST = 20,
            VIBRATIONS_TAB_BUTTONS_SECOND = 23,
            VIBRATIONS_TAB_BUTTONS_THIRD = 5,
            TabButtonCode_IO = 40,
            TabButtonCode_IOParam = 41,
            TabButtonCode_InterpolationTable = 42,
            PointToPoint = 60,
            Jogging = 61,
            Gearing = 62,
            LoopParams = 70,
            CurrentFilters = 71,
            VelocityFilters = 73,
        }

        private static TabLikeButtonText m_Instance;

        public static TabLikeButtonText Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    m_Instance = new TabLikeButtonText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PcSuiteData", "TabLikeButtonText.xml"));
                }
                return m_Instance;
            }
        }

        private readonly Dictionary<int, string> m_Texts;
        /// <summary>
        /// Starts true, so a file with no TabLikeButtonText element counts as English.
        /// </summary>
        private readonly bool m_IsEnglish = true;

        public TabLikeButtonText(string textsFilePath)
        {
            CynevexXmlHandler xmlHandler = new CynevexXmlHandler(textsFilePath);
            // Caption dictionary filled from the Text elements under the root; its keys are the
            // codes that GetDataDescriptionByCode accepts.
            m_Texts = MessBoxShowData.ReadTexts(xmlHandler, "TabLikeButtonText/Text");
            // When several elements match, the last one read sets the flag; a missing Language
            // attribute counts as English.
            foreach (XmlNode root in xmlHandler.GetXmlNodeByName("TabLikeButtonText"))
            {
                XmlAttribute language = root.Attributes["Language"];
                m_IsEnglish = language == null || language.Value == "English";
            }
        }

        public bool TabLikeButtonTextIsEnglish
        {
            get { return m_IsEnglish; }
        }

        /// <summary>
        /// Takes an int, so callers cast an ECODES value; for example (int)ECODES.Jogging looks up
        /// key 61.
        /// </summary>
        public string GetDataDescriptionByCode(int code)
        {
            return m_Texts[code];
        }
    }
}
