/*
 * Sends on/off commands for numbered outputs to a controller over the currently selected
 * connection, and reports the replies through two events. The constructor registers a callback
 * with the communicator singleton and keeps the id it returns. Every command method sends through
 * that id, so replies come back to this instance's callback. Replies containing "ERR" go to the
 * controller error handler and then to ErrorEvent. Any other reply raises ServiceEndedEvent.
 */
using System;
using System.Windows.Controls;

namespace SparkLib
{
	public class SparkServices
	{
		public event GeneralServicesForTools.SimpleEvent ErrorEvent;

		public event GeneralServicesForTools.SimpleEvent ServiceEndedEvent;

		/// <summary>
		/// Filled by Register through the ref argument and passed to every Send, tying each
		/// command's reply to this instance.
		/// </summary>
		private ulong m_CommunicatorId;

		public SparkServices()
		{
			IxveDor.DalvaTroCommunicator.Instance.Register(DalvaTroCommunicatorEvent, ref m_CommunicatorId);
		}

		/// <summary>
		/// Timeout events fall through with no action, so a command that gets no reply raises
		/// neither event.
		/// </summary>
		private void DalvaTroCommunicatorEvent(object sender, IxveDor.DalvaTroCommunicatorEventArgs e)
		{
			switch (e.TheEventType)
			{
				case IxveDor.DalvaTroCommunicatorEventArgs.EventType.MessageReceived:
					MessageReceived(e);
					break;
				case IxveDor.DalvaTroCommunicatorEventArgs.EventType.Timeout:
					break;
			}
		}

		private void MessageReceived(IxveDor.DalvaTroCommunicatorEventArgs e)
		{
			// Case-sensitive substring test anywhere in the reply, so a reply such as "ERR 5", or
			// any text that merely contains those letters, takes the error path.
			if (e.MessageFromController.Contains("ERR"))
			{
				// In a local function: its call names WPF's Control, which Mono can load only when
				// an error reply arrives, so the other replies are handled under Mono too.
				void HandleErrorFromController()
				{
				UIDataControlsInteractionWithController.Services theService = new UIDataControlsInteractionWithController.Services();
				theService.HandlerErrorFromController(e, (Control)null);
				}
				// The shared error handler runs before subscribers are told, and is passed a null
				// Control.
				HandleErrorFromController();
				// With no subscribers the error is still passed to the controller service, but
				// nothing else is notified.
				if (ErrorEvent != null)
				{
					ErrorEvent(this, new GeneralServicesForTools.SimpleEvent_EventArgs(e.MessageFromController));
				}
			}
			else if (ServiceEndedEvent != null)
			{
				// Non-error replies carry the raw controller text; with no subscriber the reply is
				// dropped.
				ServiceEndedEvent(this, new GeneralServicesForTools.SimpleEvent_EventArgs(e.MessageFromController));
			}
		}

		/// <summary>
		/// Looks up the current connection; if there is none, returns without sending and without
		/// raising any event. Otherwise it writes 1 to index 1, terminated by a carriage return,
		/// with 3500 passed as Send's last argument.
		/// </summary>
		public void EnableIgnition_1()
		{
			Communication.CommHandler theCurrentHandler =
				Communication.ConnHandlerList.Instance.GetConnection(
					Communication.ConnHandlerList.Instance.CurrentConnectionIndex);
			if (theCurrentHandler == null)
			{
				return;
			}
			IxveDor.DalvaTroCommunicator.Instance.Send(m_CommunicatorId, "ASparkOn[1]=1\r",
				theCurrentHandler, 3500);
		}

		/// <summary>
		/// Same lookup as EnableIgnition_1, but writes 0 to index 1.
		/// </summary>
		public void DisableIgnition_1()
		{
			Communication.CommHandler theCurrentHandler =
				Communication.ConnHandlerList.Instance.GetConnection(
					Communication.ConnHandlerList.Instance.CurrentConnectionIndex);
			if (theCurrentHandler == null)
			{
				return;
			}
			IxveDor.DalvaTroCommunicator.Instance.Send(m_CommunicatorId, "ASparkOn[1]=0\r",
				theCurrentHandler, 3500);
		}

    /// <summary>
    /// Ignition 2 maps to index 2; the same null-connection early return applies.
    /// </summary>
    public void EnableIgnition_2()
    {
        Communication.CommHandler theCurrentHandler =
            Communication.ConnHandlerList.Instance.GetConnection(
                Communication.ConnHandlerList.Instance.CurrentConnectionIndex);
        if (theCurrentHandler == null)
        {
            return;
        }
        IxveDor.DalvaTroCommunicator.Instance.Send(m_CommunicatorId, "ASparkOn[2]=1\r",
            theCurrentHandler, 3500);
    }

    /// <summary>
    /// Writes 0 to index 2.
    /// </summary>
    public void DisableIgnition_2()
    {
        Communication.CommHandler theCurrentHandler =
            Communication.ConnHandlerList.Instance.GetConnection(
                Communication.ConnHandlerList.Instance.CurrentConnectionIndex);
        if (theCurrentHandler == null)
        {
            return;
        }
        IxveDor.DalvaTroCommunicator.Instance.Send(m_CommunicatorId, "ASparkOn[2]=0\r",
            theCurrentHandler, 3500);
    }

    /// <summary>
    /// Injection outputs follow the two ignition indices, so Injection_1 uses index 3.
    /// </summary>
    public void EnableInjection_1()
    {
        Communication.CommHandler theCurrentHandler =
            Communication.ConnHandlerList.Instance.GetConnection(
                Communication.ConnHandlerList.Instance.CurrentConnectionIndex);
        if (theCurrentHandler == null)
        {
            return;
        }
        IxveDor.DalvaTroCommunicator.Instance.Send(m_CommunicatorId, "ASparkOn[3]=1\r",
            theCurrentHandler, 3500);
    }

    /// <summary>
    /// Writes 0 to index 3.
    /// </summary>
    public void DisableInjection_1()
    {
        Communication.CommHandler theCurrentHandler =
            Communication.ConnHandlerList.Instance.GetConnection(
                Communication.ConnHandlerList.Instance.CurrentConnectionIndex);
        if (theCurrentHandler == null)
        {
            return;
        }
        IxveDor.DalvaTroCommunicator.Instance.Send(m_CommunicatorId, "ASparkOn[3]=0\r",
            theCurrentHandler, 3500);
    }

    /// <summary>
    /// Injection_2 uses index 4.
    /// </summary>
    public void EnableInjection_2()
    {
        Communication.CommHandler theCurrentHandler =
            Communication.ConnHandlerList.Instance.GetConnection(
                Communication.ConnHandlerList.Instance.CurrentConnectionIndex);
        if (theCurrentHandler == null)
        {
            return;
        }
        IxveDor.DalvaTroCommunicator.Instance.Send(m_CommunicatorId, "ASparkOn[4]=1\r",
            theCurrentHandler, 3500);
    }

    /// <summary>
    /// Writes 0 to index 4; like every command here, the outcome arrives only later through the
    /// callback.
    /// </summary>
    public void DisableInjection_2()
    {
        Communication.CommHandler theCurrentHandler =
            Communication.ConnHandlerList.Instance.GetConnection(
                Communication.ConnHandlerList.Instance.CurrentConnectionIndex);
        if (theCurrentHandler == null)
        {
            return;
        }
        IxveDor.DalvaTroCommunicator.Instance.Send(m_CommunicatorId, "ASparkOn[4]=0\r",
            theCurrentHandler, 3500);
    }
    }
}
