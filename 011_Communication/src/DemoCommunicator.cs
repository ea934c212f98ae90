using System;

namespace Communication
{
	public delegate void MsgReceivEventHandler(Object sender, MsgReceivEventArgs e);
	
	/// <summary>
	/// This class is used as a communication class
	/// for users who want to send messages directly from
	/// the demo application without using the controller.
	/// </summary>
	public class DemoCommunicator : BaseCommunicator
	{
		public event MsgReceivEventHandler MsgReceivedEvent;
		
		/// <summary>
		/// The reply is raised at once, so handlers must be attached before Open or the greeting is
		/// lost.
		/// </summary>
		public override void Open(ConnectionData connData)
		{
			MsgReceivEventArgs eventArgs = new MsgReceivEventArgs();
			
			eventArgs.message = "OpenEnded>\r";
								
			if (MsgReceivedEvent != null)
				MsgReceivedEvent(this, eventArgs);
		}
		
		public override void Write(string message)
		{											
			MsgReceivEventArgs eventArgs = new MsgReceivEventArgs();

			// IDENTITY[4] must be tested before IDENTITY, which would also match it.
			if (message.ToUpper().Contains("IDENTITY[4]"))
			{
				eventArgs.message = "2116>\r";
			}
			else if (message.ToUpper().Contains("IDENTITY"))
			{
				eventArgs.message = "1>\r";
			}
			else if (message.ToUpper().Contains("ADOWNLOADFW"))
			{
				eventArgs.message = "PASSWORD:>\r";
			}
			else
			{
				eventArgs.message = "OK>\r";
			}
						
			if (MsgReceivedEvent != null)
				MsgReceivedEvent(this, eventArgs);
		}
						
		public override void Close()
		{
		}
		
		public override bool IsOpen()
		{			
			// Always reports open, since the demo has no real link.
			return true;
		}
	}
}
