/*
 * Holds the settings for one connection as public fields: name, controller type, transport, and
 * the RS-232 or CAN parameters. ToString builds a comma-separated description, and
 * FromDescriptionString splits such a string back into a new instance, mapping the controller type
 * through ProductsContainer's id-to-name and name-to-id tables. Two static helpers turn a baud
 * rate into a list index, and GetImportantDataDescription gives a shorter transport-specific text.
 * CommHandler prefixes every request it sends with ToString(), so the layout of that string is
 * part of each message.
 */
using System;
using System.Linq;
using GeneralServicesForTools;
using System.IO.Ports;

namespace Communication
{
    /// <summary>
    /// Holds the data used to handle different communication types
    /// </summary>
    public class ConnectionData
    {               
        // a default "Name" to use when adding new communication communicator
        public const string DEFAULT_CONNECTION_NAME = "New Connection ";

        // A user friendly name
        public string m_Name;

        /// <summary>
        /// Indicates if this connection data is used by an open connection or not
        /// </summary>
        public enum IsConnected
        {
            No,
            Yes
        }

        /// <summary>
        /// Used to prevent more than one communicator from using the same controller
        /// </summary>
        public IsConnected m_IsConnected;

        /// <summary>
        /// Product id looked up in ProductsContainer; the constructor sets 1, and
        /// FromDescriptionString sets 0 when the name is not found.
        /// </summary>
        public int m_ControllerType;

        /// <summary>
        /// Chooses which group of fields ToString and GetImportantDataDescription write out.
        /// </summary>
        public CommHandler.CommTypes  m_CommType;

        // RS_232 communication data
        public int    m_Rs232_BaudRate;
        public int    m_Rs232_DataBits = 8;
        public string m_Rs232_PortName;
        /// <summary>
        /// Not set by the constructor, so it keeps the enum's zero value, Parity.None, unless set
        /// elsewhere.
        /// </summary>
        public Parity m_Rs232_Parity;
        public StopBits m_Rs232_StopBit = StopBits.One;

        // CAN communication data
        public int m_CAN_BaudRate;
        public int m_CAN_Channel;
        public int m_CAN_SendAddress;
        public int m_CAN_ReceiveAddress;
        public int m_CAN_Delay;
        
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="connCounter">a running number to generate unique Name</param>
        public ConnectionData(int connCounter)
        {
            // The constant ends in a space, so a counter of 3 gives "New Connection 3".
            m_Name = DEFAULT_CONNECTION_NAME + connCounter.ToString();

            m_IsConnected = IsConnected.No;

            m_ControllerType = 1;

            m_CommType = CommHandler.CommTypes.RS_232;

            // Defaults for a fresh connection; FromDescriptionString relies on them for every
            // field its tokens do not overwrite.
            m_Rs232_PortName = "COM4";
            m_Rs232_BaudRate = 115200;

            m_CAN_BaudRate = 1000000;
            m_CAN_Channel = 0;
            m_CAN_SendAddress = 64;
            m_CAN_ReceiveAddress = 65;
            m_CAN_Delay = 6;
        }

        /// <summary>
        /// Returns a string representation of itself
        /// </summary>
        public override string ToString()
        {
            // Used when the id has no entry in the product table.
            string controllerType = "Not supported";
            if (ProductsContainer.Instance.ProductIdToName.ContainsKey(m_ControllerType))
            {
                controllerType = ProductsContainer.Instance.ProductIdToName[m_ControllerType];
            }

            // Example for the defaults: "New Connection 1, <product name>, RS-232, COM4, 115200".
            // With CommType Unknown the string ends after the second ", ".
            string result = m_Name + ", " + controllerType + ", ";

            if (m_CommType == CommHandler.CommTypes.RS_232)
            {                
                result += "RS-232, " + m_Rs232_PortName + ", " + m_Rs232_BaudRate.ToString();
            }
            else if (m_CommType == CommHandler.CommTypes.CAN)
            {                
                // Field order here must match the token indexes 3 to 7 that FromDescriptionString
                // reads back.
                result += "Kvaser CAN Bus, " + m_CAN_BaudRate.ToString() + ", " + m_CAN_Channel.ToString() + ", " + 
                          m_CAN_SendAddress.ToString() + ", " + m_CAN_ReceiveAddress.ToString() + ", " + 
                          m_CAN_Delay.ToString();
            }

            return result;
        }

        /// <summary>
        /// Takes a string that originated from ToString() and builds this class state
        /// </summary>
        public static ConnectionData FromDescriptionString(string str)
        {
            char[] seperator = { ',' };
            // Splits on commas only, so a name containing a comma shifts every later token.
            string[] tokens = str.Split(seperator);

            // A string with no comma gives null.
            if (tokens.Length <= 1)
            {
                return null;
            }

            // Built with counter 0, so fields the string does not carry keep constructor defaults;
            // an RS-232 string leaves the CAN fields at 1000000, 0, 64, 65 and 6.
            ConnectionData result = new ConnectionData(0);
            char[] trim = { ' ' };

            result.m_Name = tokens[0].Trim(trim);

            string controllerType = tokens[1].Trim(trim);
            // Id 0 marks an unknown name; ToString then writes "Not supported" unless the product
            // table has an entry for id 0.
            if ((ProductsContainer.Instance.ProductNameToId == null) || 
                (! ProductsContainer.Instance.ProductNameToId.ContainsKey(controllerType)))
            {
                result.m_ControllerType = 0;
            }
            else
            {
                result.m_ControllerType = ProductsContainer.Instance.ProductNameToId[controllerType];
            }

            // Contains rather than equality, so the leading space left by the split does not
            // matter.
            if (tokens[2].Contains("RS-232"))
            {
                result.m_CommType = CommHandler.CommTypes.RS_232;

                result.m_Rs232_PortName = tokens[3].Trim(trim);
                // TryParse accepts the leading space; text that does not parse leaves the baud
                // rate at 0.
                int.TryParse(tokens[4], out result.m_Rs232_BaudRate);
            }
            else if (tokens[2].Contains("Kvaser CAN Bus"))
            {
                result.m_CommType = CommHandler.CommTypes.CAN;

                int.TryParse(tokens[3], out result.m_CAN_BaudRate);
                int.TryParse(tokens[4], out result.m_CAN_Channel);
                int.TryParse(tokens[5], out result.m_CAN_SendAddress);
                int.TryParse(tokens[6], out result.m_CAN_ReceiveAddress);
                int.TryParse(tokens[7], out result.m_CAN_Delay);
            }
            else
            {
                // A transport the parser does not know gives null; for example an Unknown
                // description "n, c, " splits into a third token of " ", which matches neither
                // branch.
                return null;
            }

            return result;
        }

        /// <summary>
        /// Maps 9600, 19200, 38400 and 115200 to 0 to 3; any other rate also gives 0, so 57600
        /// cannot be told apart from 9600.
        /// </summary>
        public static int FromRsBaudToIndex(int baudRate)
        {
            int result = 0;
            switch (baudRate)
            {
                case 9600:
                    result = 0;
                    break;

                case 19200:
                    result = 1;
                    break;
                                     
                case 38400:
                    result = 2;
                    break;
                                   
                case 115200:
                    result = 3;
                    break;
                                    
                default:
                    result = 0;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Maps 62500 to 1000000 onto 0 to 4; any unlisted rate gives 4, the same as 1000000, the
        /// constructor default.
        /// </summary>
        public static int FromCanBaudToIndex(int baudRate)
        {
            int result = 0;
            switch (baudRate)
            {
                case 62500:
                    result = 0;
                    break;

                case 125000:
                    result = 1;
                    break;

                case 250000:
                    result = 2;
                    break;

                case 500000:
                    result = 3;
                    break;

                case 1000000:
                    result = 4;
                    break;

                default:
                    result = 4;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Omits the baud rates and the CAN delay; the defaults give "RS-232,COM4" or
        /// "CAN,0,64,65", and an Unknown type gives "".
        /// </summary>
        public string GetImportantDataDescription()
        {
            string result = "";
            switch (m_CommType)
            {
                default:
                    break;

                case CommHandler.CommTypes.RS_232:
                    result = "RS-232," + m_Rs232_PortName;
                    break;

                case CommHandler.CommTypes.CAN:
                    result = "CAN," + m_CAN_Channel.ToString() + "," + m_CAN_SendAddress.ToString() + "," + 
                             m_CAN_ReceiveAddress.ToString();
                    break;
            }

            return result;
        }
        
    } //class ConnectionData
} //namespace
