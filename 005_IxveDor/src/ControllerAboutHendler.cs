/*
 * Fetches a controller's message list with the "AAbout" command and caches it as an XML file under
 * product-name and firmware-version folders, so a later Start that finds the file skips the
 * request. Start builds the path and sends the command. MessageReceived or MessageReceivedTimeout
 * then detaches the send/receive helper, and a usable reply goes to ParssAboutMessage, which
 * splits it on ';' and writes categories and then messages through one shared XmlTextWriter. Bit
 * fields in the Attributes column are cut using the name/width pairs read earlier from the same
 * reply, so GetAtributesHeaders must run before WriteMessages. Success ends with AboutEndedEvent;
 * any parse failure closes and deletes the partial file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.IO;
using System.Xml;

using Communication;
using GeneralServicesForTools;

namespace IxveDor
{
    /// <summary>
    /// Exception with a fixed "About command not found" message.
    /// </summary>
    public class ControllerAboutHendler_AboutCommandNotFound_Exception : Exception
    {
        public ControllerAboutHendler_AboutCommandNotFound_Exception()
            : base("About command not found")
        {

        }
    }

    /// <summary>
    /// Thrown by Start when the controller's product type has no name entry, before any folder is
    /// created or request is sent.
    /// </summary>
    public class ControllerAboutHendler_ProductNotFound_Exception : Exception
    {
        public ControllerAboutHendler_ProductNotFound_Exception()
            : base("The product is not found in product list")
        {

        }
    }

    /// <summary>
    /// Keeps the state of one About exchange in fields: Start sets the path and helper, and the
    /// parse methods share the writer and the two headers.
    /// </summary>
    public class ControllerAboutHendler
    {
        /*             Events            */
        public event SimpleEvent ErrorEvent;
		
        /// <summary>
        /// Raised either at once by Start when the cached file already exists, or by CloseFile
        /// after a full write.
        /// </summary>
        public event SimpleEvent AboutEndedEvent;

        /*             Clases            */
        
        private ControllerCommandSendReceive m_ControllerCommandSendReceive;

        /// <summary>
        /// One named bit field of the Attributes column; list order gives the bit order, starting
        /// at bit 0.
        /// </summary>
        private class AtributeData
        {
            public string Name;
            public byte NumberOfBits;
        }

        /*             Feilds            */

        private string[] m_ParametersHeader;
        /// <summary>
        /// Filled by GetAtributesHeaders and read by ParssAttributes, where each entry's width adds
        /// to the bit offset of the entries after it.
        /// </summary>
        private List<AtributeData> m_AtributesHeader;
        private List<List<string>> m_CategoriesList;
        /// <summary>
        /// Opened by InitFile only after a reply passes the checks in MessageReceived, and closed
        /// by CloseFile or HandleFileOnError.
        /// </summary>
        private XmlTextWriter m_MessagesFile;
        private CommHandler m_CommHandler;
        /// <summary>
        /// Relative path, resolved against the current directory; its existence is what Start
        /// treats as a finished cache.
        /// </summary>
        private string m_MessagesFilePath;

        /*           Functions           */
        public void Start(CommHandler commHandler)
        {
			// The product name becomes the top folder, so an unknown type cannot build a path.
			if(!ProductsContainer.Instance.ProductIdToName.ContainsKey(ControllerIdentityContainer.Instance.ProductType))
			{
				throw new ControllerAboutHendler_ProductNotFound_Exception();
			}
			
            // For example, product name "P" and firmware version 3 give
            // "P/3/ControllerMessagesList.xml", using the platform's separator.
            m_MessagesFilePath = Path.Combine(ProductsContainer.Instance.ProductIdToName[ControllerIdentityContainer.Instance.ProductType],
                            ControllerIdentityContainer.Instance.FirmwareVersion.ToString(),
                            "ControllerMessagesList.xml");
            // Cache hit: no request is sent and AboutEndedEvent fires before Start returns.
            if (File.Exists(m_MessagesFilePath))
            {
                if (AboutEndedEvent != null)
                    AboutEndedEvent(this, new SimpleEvent_EventArgs());
                return;
            }

            // The checks prefix the current directory, while CreateDirectory gets the relative
            // path, which also resolves against the current directory, so both refer to the same
            // folder.
            string dir = Directory.GetCurrentDirectory() + "\\";
            if (!Directory.Exists(dir + ProductsContainer.Instance.ProductIdToName[ControllerIdentityContainer.Instance.ProductType]))
                Directory.CreateDirectory(ProductsContainer.Instance.ProductIdToName[ControllerIdentityContainer.Instance.ProductType]);

            // Creates the firmware-version folder under the product folder so InitFile can create
            // the file there.
            if (!Directory.Exists(dir + Path.GetDirectoryName(m_MessagesFilePath)))
                Directory.CreateDirectory(Path.GetDirectoryName(m_MessagesFilePath));
                
            m_CommHandler = commHandler;

            // A new helper for each request; whichever handler fires first unsubscribes both
            // handlers and stops it.
            m_ControllerCommandSendReceive = new ControllerCommandSendReceive();
            m_ControllerCommandSendReceive.ReceivedMessageEvent += MessageReceived;
            m_ControllerCommandSendReceive.TimeoutOccuredEvent += MessageReceivedTimeout;
            
            //Send.
            m_ControllerCommandSendReceive.SendAndReceive(m_CommHandler, "AAbout\r", 10000);
        }

        private void InitFile(string messagesFilePath)
        {
            // A null encoding makes XmlTextWriter write UTF-8; the root element opened here stays
            // open until CloseFile.
            m_MessagesFile = new XmlTextWriter(messagesFilePath, null);
            m_MessagesFile.WriteStartDocument();
            m_MessagesFile.WriteWhitespace("\r\n");
            m_MessagesFile.WriteStartElement("ControllerCommand");
        }

        private void CloseFile()
        {
            // Closes the root ControllerCommand element; the category and message lists were
            // already closed by their own methods.
            m_MessagesFile.WriteWhitespace("\r\n");
            m_MessagesFile.WriteEndElement();
            m_MessagesFile.WriteEndDocument();
            m_MessagesFile.Close();
            if (AboutEndedEvent != null)
                AboutEndedEvent(this, new SimpleEvent_EventArgs());
        }

        //MessageReceived
        #region MessageReceived
        private void MessageReceived(object sender, SimpleEvent_EventArgs e)
        {
            // The null check keeps the cleanup to one run even if both handlers fire.
            if (m_ControllerCommandSendReceive != null)
            {
                m_ControllerCommandSendReceive.ReceivedMessageEvent -= MessageReceived;
                m_ControllerCommandSendReceive.TimeoutOccuredEvent -= MessageReceivedTimeout;
                m_ControllerCommandSendReceive.Stop();
                m_ControllerCommandSendReceive = null;
            }

            //File content example: "ERR<lf>"
            if (e.Message.Contains("ERR") && e.Message.Length <= 20)
            {
                if (ErrorEvent != null)
                    ErrorEvent(this, new SimpleEvent_EventArgs(e.Message));
                return;
            }
            
            // A bare "OK>" reply carries no tables, so it is reported as an error instead of being
            // parsed.
            if (e.Message == "OK>\r")
            {
                if (ErrorEvent != null)
                    ErrorEvent(this, new SimpleEvent_EventArgs("About returned OK"));
                return;
            }

            // A reply without the '>' prompt is taken as incomplete and is not parsed.
            if (!e.Message.Contains(">"))
            {
                if (ErrorEvent != null)
                    ErrorEvent(this, new SimpleEvent_EventArgs(global::CyneTo.Properties.CyneTo_Strings.Default.EndAboutMessageNotFound));
                return;
            }

            // The file is created only here, so rejected replies leave no file behind and the next
            // Start sends the request again.
            InitFile(m_MessagesFilePath);
            ParssAboutMessage(e.Message);
        }
        #endregion
        private void MessageReceivedTimeout(object sender, SimpleEvent_EventArgs e)
        {
			if (m_ControllerCommandSendReceive != null)
			{
				m_ControllerCommandSendReceive.ReceivedMessageEvent -= MessageReceived;
				m_ControllerCommandSendReceive.TimeoutOccuredEvent -= MessageReceivedTimeout;
				m_ControllerCommandSendReceive.Stop();
				m_ControllerCommandSendReceive = null;
			}
			
            if (ErrorEvent != null)
                ErrorEvent(this, new SimpleEvent_EventArgs("Timeout"));
        }
        #region Parss Functions
        /// <summary>
        /// Deleting the partial file keeps Start from treating it as a finished cache on the next
        /// call.
        /// </summary>
        private void HandleFileOnError()
        {
            m_MessagesFile.Close();
            if (File.Exists(m_MessagesFilePath))
                File.Delete(m_MessagesFilePath);
        }

        private void ParssAboutMessage(string message)
        {
            // Empty input deletes the new file and returns without raising ErrorEvent.
            if (message == null || message == "")
            {
                HandleFileOnError();
                return;
            }

            char[] charFilter = { ';' };
            string[] messageSegments = message.Split(charFilter);

            // Fewer than four segments cannot supply the column header at index 1 and the
            // attribute header at index 3.
            if (messageSegments.Length < 4)
            {
                HandleFileOnError();
                return;
            }

            charFilter = new char[1] { ',' };
            // These column names become element names in WriteMessages, and the one equal to
            // "Attributes" is decoded as bit fields.
            m_ParametersHeader = messageSegments[1].Split(charFilter);

            try
            {
                GetAtributesHeaders(messageSegments[3]);
            }
            catch (Exception exc)
            {
                HandleFileOnError();
                if (ErrorEvent != null)
                    ErrorEvent(this, new SimpleEvent_EventArgs(global::CyneTo.Properties.CyneTo_Strings.Default.ExceptionOnFunction + "GetAtributesHeaders\r\n" + exc.Message));
                return;
            }
            
            try
            {
                // Categories sit in the second-to-last segment; the last one is whatever follows
                // the final ';'.
                GetCategories(messageSegments[messageSegments.Length - 2]);
            }
            catch (Exception exc)
            {
                HandleFileOnError();
                if (ErrorEvent != null)
                    ErrorEvent(this, new SimpleEvent_EventArgs(global::CyneTo.Properties.CyneTo_Strings.Default.ExceptionOnFunction + "GetCategories\r\n" + exc.Message));
                return;
            }
            
            try
            {
                WriteMessages(messageSegments);
            }
            catch (Exception exc)
            {
                HandleFileOnError();
                if (ErrorEvent != null)
                    ErrorEvent(this, new SimpleEvent_EventArgs(global::CyneTo.Properties.CyneTo_Strings.Default.ExceptionOnFunction + "WriteMessages\r\n" + exc.Message));
                return;
            }
            // Reached only when all three steps succeed; it closes the root element and raises
            // AboutEndedEvent.
            CloseFile();
        }

        private void GetAtributesHeaders(string atributsStr)
        {
            char[] charFilter = { ',' };

            // Read as name,width pairs: "b0,1,b1,2,Reserved,1,b4,3" gives four entries. A trailing
            // name without a width is dropped, and a width that fails byte parsing (non-numeric,
            // or above 255) becomes 0.
            string[] atributesNameLength = atributsStr.Split(charFilter);
            m_AtributesHeader = new List<AtributeData>();
            AtributeData lastAtributeName = null;
            foreach (string strSegment in atributesNameLength)
            {
                if (lastAtributeName == null)
                {
                    lastAtributeName = new AtributeData();
                    lastAtributeName.Name = strSegment;
                    continue;
                }

                byte numberOfBits = 0;
                Byte.TryParse(strSegment, out numberOfBits);

                lastAtributeName.NumberOfBits = numberOfBits;
                m_AtributesHeader.Add(lastAtributeName);
                lastAtributeName = null;
            }
        }

        /// <summary>
        /// A name starts a Category and the numbers after it become its members. For
        /// "A,10,11,B,20", the inner loop writes 10 and 11, meets "B", closes A and steps back, so
        /// the outer i++ lands on "B", which then gets member 20.
        /// </summary>
        private void GetCategories(string categoriesStr)
        {
            m_CategoriesList = new List<List<string>>();

            char[] charFilter = { ',' };
            string[] categories = categoriesStr.Split(charFilter);

            m_MessagesFile.WriteWhitespace("\r\n\t");
            m_MessagesFile.WriteStartElement("ControllerCommandCategoriesList");

            for (int i = 0; i < categories.Length; i++)
            {
                string categoryName = categories[i];
                m_MessagesFile.WriteWhitespace("\r\n\t\t");
                m_MessagesFile.WriteStartElement("Category");
                m_MessagesFile.WriteWhitespace("\r\n\t\t\t");
                m_MessagesFile.WriteStartElement("CategoryName");
                m_MessagesFile.WriteString(categoryName);
                m_MessagesFile.WriteEndElement();
                // Moves past the name so the inner loop starts at its first member.
                i++;
                for (; i < categories.Length; i++)
                {
                    int res = 0;
                    bool parssDone = Int32.TryParse(categories[i], out res);
                    if (parssDone == true)
                    {
                        m_MessagesFile.WriteWhitespace("\r\n\t\t\t");
                        m_MessagesFile.WriteStartElement("CategoryMemberCanCode");
                        m_MessagesFile.WriteString(categories[i]);
                        m_MessagesFile.WriteEndElement();
                        continue;
                    }
                    m_MessagesFile.WriteWhitespace("\r\n\t\t");
                    m_MessagesFile.WriteEndElement();
                    // Steps back onto the non-numeric entry so the outer loop's increment starts a
                    // new Category with it.
                    i--;
                    break;
                }
            }
            // Split always yields at least one entry, and the last Category is never closed by the
            // inner loop, so this closes it before closing the list.
            m_MessagesFile.WriteWhitespace("\r\n\t\t");
            m_MessagesFile.WriteEndElement();
            m_MessagesFile.WriteWhitespace("\r\n\t");
            m_MessagesFile.WriteEndElement(); 
        }

        /// <summary>
        /// Messages are the segments between "Parameter Table" and "Parameter Groups"; each becomes
        /// a Message element.
        /// </summary>
        private void WriteMessages(string[] messageSegments)
        {
            m_MessagesFile.WriteWhitespace("\r\n\t");
            m_MessagesFile.WriteStartElement("MessagesList");

            int msgSegLocation = 0;
            for (;msgSegLocation < messageSegments.Length; msgSegLocation++)
            {
                // If "Parameter Table" is absent, the index ends past the array and the
                // MessagesList stays empty.
                if (messageSegments[msgSegLocation] == "Parameter Table")
                    break;
            }
            msgSegLocation++;

            for (; msgSegLocation < messageSegments.Length; msgSegLocation++)
            {
                // If "Parameter Groups" is absent, every remaining segment is read as a message.
                if (messageSegments[msgSegLocation] == "Parameter Groups")
                    break;

                char[] charFilter = { ',' };
                // Each field lines up by position with m_ParametersHeader, hence the count check
                // below.
                string[] messageData = messageSegments[msgSegLocation].Split(charFilter);

                //Check message validance
                if (messageData.Length != m_ParametersHeader.Length)
                {
                    throw new InvalidDataException(global::CyneTo.Properties.CyneTo_Strings.Default.MessageDataIsTooShort);
                }

                //"SOR_arm,<--b0,0,Write Pointer Enable,Code"
                m_MessagesFile.WriteWhitespace("\r\n\t\t");
                m_MessagesFile.WriteStartElement("Message");

                for (int i = 0; i < messageData.Length; i++)
                {
                    // The Attributes column expands into one element per non-reserved bit field
                    // instead of a single element.
                    if (m_ParametersHeader[i] == "Attributes")
                    {
                        ParssAttributes(messageData[i]);
                    }
                    else
                    {
                        m_MessagesFile.WriteWhitespace("\r\n\t\t\t");
                        // The column name from the header segment is used directly as the element
                        // name.
                        m_MessagesFile.WriteStartElement(m_ParametersHeader[i]);
                        m_MessagesFile.WriteString(messageData[i]);
                        m_MessagesFile.WriteEndElement();
                    }
                }

                m_MessagesFile.WriteWhitespace("\r\n\t\t");
                m_MessagesFile.WriteEndElement();
            }

            m_MessagesFile.WriteWhitespace("\r\n\t");
            m_MessagesFile.WriteEndElement();
        }

        /// <summary>
        /// Header (b0,1),(b1,2),(Reserved,1),(b4,3) with value 45 (binary 101101) writes 0=1, 1=2
        /// and 4=2, skipping bit 3.
        /// </summary>
        private void ParssAttributes(string attributsStr)
        {
            int value;
            // If the text is not a number, an exception is thrown so the caller stops writing.
            bool parssDone = Int32.TryParse(attributsStr, out value);
            if (!parssDone)
            {
                throw new InvalidDataException(global::CyneTo.Properties.CyneTo_Strings.Default.InvalidAtributeData);
            }

            byte numberOfBitsSoFar = 0;
            for (int i = 0; i < m_AtributesHeader.Count; i++)
            {
                // The reserved check is case-insensitive and matches the word anywhere in the
                // name.
                if (m_AtributesHeader[i].Name.ToUpper().Contains("RESERVED"))
                {
                    numberOfBitsSoFar += m_AtributesHeader[i].NumberOfBits;
                    continue;
                }

                //Remove leading 'b': "b0" -> "0"
                char[] charFilter = { 'b' };
                string atributName = m_AtributesHeader[i].Name.TrimStart(charFilter);

                //We do the parssing only here.
                m_MessagesFile.WriteWhitespace("\r\n\t\t\t");
                m_MessagesFile.WriteStartElement(atributName);

                int mask = 1;
                // Builds a mask of NumberOfBits ones: for 3 bits it is 1 + 2 + 4 = 7. The mask is
                // an int, so it covers fields wider than 8 bits.
                for (int j = 1; j < m_AtributesHeader[i].NumberOfBits; j++)
                {
                    mask += (int)Math.Pow(2, j);
                }
                // With 2 bits at offset 1 and value 45: mask 3 shifts to 6, 45 & 6 = 4, and 4 >> 1
                // = 2.
                int valueMask = mask;
                valueMask = valueMask << numberOfBitsSoFar;
                int res = value & valueMask;
                res = res >> numberOfBitsSoFar;

                m_MessagesFile.WriteString(res.ToString());

                // Reserved headers add their bits to the offset before the continue above.
                numberOfBitsSoFar += m_AtributesHeader[i].NumberOfBits;
                m_MessagesFile.WriteEndElement(); 
            }
        }
        #endregion
    }
}
