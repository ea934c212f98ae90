// Stand-in for the servo controller itself, behind the CAN adapter stand-in (CanBusWrapper).
// It loads the shipped command table (PcSuiteData/ControllerMessagesList.xml), keeps a value per
// axis, mnemonic and index, answers a read with the stored value, a write with OK (and stores it),
// an unknown CAN code with the error frame (ERR 13), AIdentity[n] from Identity and AAbout with the
// command table as text. Other replies are added through Handlers (by mnemonic) or RawFrameHandler.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;

namespace CanCommunicator
{
    /// <summary>
    /// One decoded command frame. Index is -1 and IsWrite false when the frame has none.
    /// </summary>
    public class ControllerRequest
    {
        public int Axis;
        public int CanCode;
        public string Mnemonic;
        public int Index = -1;
        public bool IsWrite;
        public int Value;
    }

    public class ControllerStandIn
    {
        public const short ERR_UNKNOWN_MNEMONIC = 13;

        private static ControllerStandIn m_Instance;
        private static readonly object s_InstanceLock = new object();
        private readonly object m_Lock = new object();
        private Queue<byte[]> m_Replies = new Queue<byte[]>();

        /// <summary>Identity values by index, answered to AIdentity[n].</summary>
        public Dictionary<int, int> Identity = new Dictionary<int, int>
        {
            {1, 1}, {2, 1001}, {3, 1}, {4, 100}, {5, 1}, {6, 20260101}, {7, 1}, {8, 1},
            {9, 10}, {10, 20}, {11, 12}, {12, 48}, {13, 16000}, {14, 4096}, {15, 8},
            {16, 1}, {17, 1}, {20, 1000},
        };

        /// <summary>Extra replies by upper-case mnemonic; a handler returns true when it answered.</summary>
        public Dictionary<string, Func<ControllerRequest, bool>> Handlers = new Dictionary<string, Func<ControllerRequest, bool>>();

        /// <summary>Gets every frame first when set (e.g. raw firmware lines); true when it took the frame.</summary>
        public Func<byte[], bool> RawFrameHandler;

        /// <summary>Every command received, in order, as "AMNEMONIC[index]=value".</summary>
        public List<string> ReceivedCommands = new List<string>();

        public Dictionary<int, Dictionary<string, string>> CanCodeToRow = new Dictionary<int, Dictionary<string, string>>();
        private List<Dictionary<string, string>> m_Rows = new List<Dictionary<string, string>>();
        private List<string> m_CategoriesText = new List<string>();
        private Dictionary<string, int> m_Values = new Dictionary<string, int>();

        public static readonly string[] AttributeNames = { "IsCommand", "ReadOnly", "OKInMotion", "OKMotorOn", "IsArray", "SaveToFlash", "AxisRelated", "InUserUnits", "Implemented" };

        public static ControllerStandIn Instance
        {
            get
            {
                // The relay's reading and sending threads may both ask first: one builds it.
                lock (s_InstanceLock)
                {
                    if (m_Instance == null)
                    {
                        m_Instance = new ControllerStandIn(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PcSuiteData", "ControllerMessagesList.xml"));
                    }
                    return m_Instance;
                }
            }
            set { m_Instance = value; }
        }

        public ControllerStandIn(string commandTableFile)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(commandTableFile);
            foreach (XmlNode message in doc.SelectNodes("ControllerCommand/MessagesList/Message"))
            {
                Dictionary<string, string> row = new Dictionary<string, string>();
                foreach (XmlNode field in message.ChildNodes)
                {
                    if (field.NodeType == XmlNodeType.Element)
                        row[field.Name] = field.InnerText.Trim();
                }
                m_Rows.Add(row);
                int canCode;
                if (int.TryParse(row["CANCode"], out canCode) && !CanCodeToRow.ContainsKey(canCode))
                    CanCodeToRow[canCode] = row;
            }
            foreach (XmlNode category in doc.SelectNodes("ControllerCommand/ControllerCommandCategoriesList/Category"))
            {
                foreach (XmlNode field in category.ChildNodes)
                {
                    if (field.NodeType == XmlNodeType.Element)
                        m_CategoriesText.Add(field.InnerText.Trim());
                }
            }
            Identity[21] = m_Rows.Select(r => r["Mnemonic"].ToUpper()).Where(m => !m.Contains("ZZZZZZZZZZZZZ")).Distinct().Count();

            // Extensions in this folder add their replies in a static RegisterHandlers(ControllerStandIn).
            foreach (Type type in GetType().Assembly.GetTypes())
            {
                System.Reflection.MethodInfo register = type.GetMethod("RegisterHandlers", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static);
                if (register != null)
                    register.Invoke(null, new object[] { this });
            }
        }

        public int GetValue(int axis, string mnemonic, int index)
        {
            lock (m_Lock)
            {
                int value;
                if (m_Values.TryGetValue(Key(axis, mnemonic, index), out value))
                    return value;
                Dictionary<string, string> row = m_Rows.FirstOrDefault(r => r["Mnemonic"].ToUpper() == mnemonic.ToUpper());
                string defaultValue;
                if (row != null && row.TryGetValue("DefaultValue", out defaultValue) && int.TryParse(defaultValue, out value))
                    return value;
                return 0;
            }
        }

        public void SetValue(int axis, string mnemonic, int index, int value)
        {
            lock (m_Lock)
            {
                m_Values[Key(axis, mnemonic, index)] = value;
            }
        }

        private static string Key(int axis, string mnemonic, int index)
        {
            return axis + ":" + mnemonic.ToUpper() + "[" + Math.Max(index, 0) + "]";
        }

        #region Frames

        public void ReceiveFrame(byte[] data, int len)
        {
            byte[] frame = new byte[len];
            Array.Copy(data, frame, len);
            if (RawFrameHandler != null && RawFrameHandler(frame))
                return;
            if (len < 2)
                return;

            ControllerRequest request = new ControllerRequest();
            request.Axis = frame[0] >> 2;
            request.CanCode = ((frame[0] & 3) << 8) | frame[1];
            int pos = 2;
            if (len == 4 || len == 8)
            {
                request.Index = (short)((frame[2] << 8) | frame[3]);
                pos = 4;
            }
            if (len == 6 || len == 8)
            {
                request.IsWrite = true;
                request.Value = (frame[pos] << 24) | (frame[pos + 1] << 16) | (frame[pos + 2] << 8) | frame[pos + 3];
            }

            Dictionary<string, string> row;
            if (!CanCodeToRow.TryGetValue(request.CanCode, out row))
            {
                ReplyError(ERR_UNKNOWN_MNEMONIC);
                return;
            }
            request.Mnemonic = row["Mnemonic"].ToUpper();
            lock (m_Lock)
            {
                ReceivedCommands.Add((char)('A' + request.Axis) + request.Mnemonic + (request.Index >= 0 ? "[" + request.Index + "]" : "") + (request.IsWrite ? "=" + request.Value : ""));
            }

            Func<ControllerRequest, bool> handler;
            if (Handlers.TryGetValue(request.Mnemonic, out handler) && handler(request))
                return;

            if (request.Mnemonic == "ABOUT")
            {
                ReplyText(GetAboutText());
            }
            else if (request.Mnemonic == "IDENTITY" && !request.IsWrite)
            {
                int value;
                Identity.TryGetValue(request.Index, out value);
                ReplyValue(value);
            }
            else if (request.IsWrite)
            {
                SetValue(request.Axis, request.Mnemonic, request.Index, request.Value);
                ReplyOk();
            }
            else if (row.ContainsKey("IsCommand") && row["IsCommand"] == "1")
            {
                ReplyOk();
            }
            else
            {
                ReplyValue(GetValue(request.Axis, request.Mnemonic, request.Index));
            }
        }

        public byte[] TakeReplyFrame()
        {
            lock (m_Lock)
            {
                return m_Replies.Count == 0 ? null : m_Replies.Dequeue();
            }
        }

        public void ReplyFrame(byte[] frame)
        {
            lock (m_Lock)
            {
                m_Replies.Enqueue(frame);
            }
        }

        public void ReplyOk()
        {
            ReplyFrame(new byte[] { (byte)'>' });
        }

        public void ReplyError(short code)
        {
            ReplyFrame(new byte[] { (byte)(code >> 8), (byte)code, 0 });
        }

        /// <summary>A value frame; last false gives the ',' frame of a multi-value upload.</summary>
        public void ReplyValue(int value, bool last = true)
        {
            ReplyFrame(new byte[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value, (byte)(last ? '>' : ',') });
        }

        /// <summary>Text in 8-byte frames, ended by the '>' prompt.</summary>
        public void ReplyText(string text)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(text + ">");
            for (int i = 0; i < bytes.Length; i += 8)
            {
                byte[] frame = new byte[8];
                Array.Copy(bytes, i, frame, 0, Math.Min(8, bytes.Length - i));
                ReplyFrame(frame);
            }
        }

        #endregion

        /// <summary>
        /// The command table as the About reply: ';'-separated segments, with the column header at
        /// 1, the attribute bit widths at 3, the rows between "Parameter Table" and "Parameter
        /// Groups", and the categories second to last.
        /// </summary>
        public string GetAboutText()
        {
            List<string> columns = m_Rows.SelectMany(r => r.Keys).Distinct().Where(c => !AttributeNames.Contains(c)).ToList();
            columns.Add("Attributes");
            StringBuilder sb = new StringBuilder();
            sb.Append("About;").Append(string.Join(",", columns)).Append(";Attributes;");
            sb.Append(string.Join(",", AttributeNames.Select(a => "b" + a + ",1"))).Append(";Parameter Table;");
            foreach (Dictionary<string, string> row in m_Rows)
            {
                int attributes = 0;
                for (int i = 0; i < AttributeNames.Length; i++)
                {
                    string flag;
                    if (row.TryGetValue(AttributeNames[i], out flag) && flag == "1")
                        attributes |= 1 << i;
                }
                sb.Append(string.Join(",", columns.Select(c => c == "Attributes" ? attributes.ToString() : (row.ContainsKey(c) ? row[c] : "")))).Append(";");
            }
            sb.Append("Parameter Groups;").Append(string.Join(",", m_CategoriesText)).Append(";");
            return sb.ToString();
        }
    }
}
