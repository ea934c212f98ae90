/*
 * Turns outgoing text commands into a CAN byte form, using the controller's axis count, before
 * passing them to the base Send. Firmware messages skip the conversion, and a "@#Continuous:"
 * prefix is removed first and added back afterwards.
 */
using GeneralServicesForTools;
using CanMessageHandler;

namespace Communication
{
	public class CommHandler_CAN : CommHandler
	{
		public CommHandler_CAN(ConnectionData connectionData) : base(connectionData)
		{
		}
		
		public override void SendString(string message)
		{			
			GeneralServicesForTools.Log4NetWrapper.Instance.LogDebug("CommHandler_CAN", "SendString()", "Input: " + message);
						
			string add = "";
			if (message.Contains("@#Continuous:"))
			{
				char[] charSeparators = new char[] { ':' };
				// Split breaks the text at every colon, so only the text between the first and
				// second colon is converted.
				string[] addAndCont = message.Split(charSeparators);
				add = addAndCont[0] + ":";
				message = addAndCont[1];						
			}
			// A lone carriage return becomes a do-nothing command so that the conversion still has
			// a command to encode.
			if (message == "\r")
			{
				message = "ADoNothing\r";
			}
			
			if (message.Contains("@#Firmware:"))
			{
				Send(message);
				return;
			}
			
			FromStringToByte fromStringToByte = new FromStringToByte();
			
			byte[] messageByte = null;
			int len = 0;
			
			fromStringToByte.ConvertString(ControllerIdentityContainer.Instance.NumberOfAxes, message, ref messageByte, ref len);
			
			// The output is the text, the dash-joined byte values and the count, e.g. bytes 1 and
			// 2 give "text,1-2,2".
			message = message + ",";
			for (int i = 0; i < len; i++)
			{
				if (i>0) {message = message + "-";}
				message = message + messageByte[i].ToString();
			}
			
			message = message + "," + len.ToString();
			
			message = add + message;
			
			GeneralServicesForTools.Log4NetWrapper.Instance.LogDebug("CommHandler_CAN", "SendString()", "Output: " + message);
			
			Send(message);
		}

		#region CommHandler RS232_CAN configuration params	
		
		/// <summary>
		/// These properties read and write the shared connection data directly.
		/// </summary>
		public int ChannelNumber { get{return m_ConnectionData.m_CAN_Channel;} set{m_ConnectionData.m_CAN_Channel = value;}}
		public int SendPortId { get{return m_ConnectionData.m_CAN_SendAddress;} set{m_ConnectionData.m_CAN_SendAddress = value;}}
		public int BaudRate { get{return m_ConnectionData.m_CAN_BaudRate;} set{m_ConnectionData.m_CAN_BaudRate = value;}}		
		#endregion
	}
}
