using System;
using IxveDor;
using Communication;
using GeneralServicesForTools;
using UIDataControlsInteractionWithController;

namespace IdentificationLib
{
	/// <summary>
	/// Sends text commands to the current controller connection and reports each outcome through
	/// ErrorEvent or ServiceEndedEvent.
	/// </summary>
	public class IdentGeneralServices
	{
		private SimpleEvent mErrorEvent;

		private DalvaTroCommunicatorEvent mServiceEndedEvent;

		/// <summary>
		/// Set through the ref argument of Register in the constructor, so it is only valid once
		/// construction finishes.
		/// </summary>
		private ulong m_CommunicatorId;

		public event SimpleEvent ErrorEvent
		{
			add
			{
				var simpleEvent = mErrorEvent;
				SimpleEvent simpleEvent2;
				// Lock-free subscribe: the combined delegate is stored only if the field still
				// holds the value read; if another thread changed it meanwhile, the loop retries
				// with that newer value.
				do
				{
					simpleEvent2 = simpleEvent;
					var value2 = (SimpleEvent)Delegate.Combine(simpleEvent2, value);
					simpleEvent = System.Threading.Interlocked.CompareExchange(ref mErrorEvent, value2, simpleEvent2);
				} while (simpleEvent != simpleEvent2);
			}
			remove
			{
				var simpleEvent = mErrorEvent;
				SimpleEvent simpleEvent2;
				do
				{
					simpleEvent2 = simpleEvent;
					// Removing a handler that was never added leaves the list unchanged, so the
					// swap succeeds on the first pass.
					var value2 = (SimpleEvent)Delegate.Remove(simpleEvent2, value);
					simpleEvent =
						System.Threading.Interlocked.CompareExchange(ref mErrorEvent, value2, simpleEvent2);
				} while (simpleEvent != simpleEvent2);
			}
		}

		public event DalvaTroCommunicatorEvent ServiceEndedEvent
		{
			add
			{
				var dalvaTroCommunicatorEvent = mServiceEndedEvent;
				DalvaTroCommunicatorEvent dalvaTroCommunicatorEvent2;
				do
				{
					dalvaTroCommunicatorEvent2 = dalvaTroCommunicatorEvent;
					var value2 = (DalvaTroCommunicatorEvent)Delegate.Combine(dalvaTroCommunicatorEvent2, value);
					dalvaTroCommunicatorEvent =
						System.Threading.Interlocked.CompareExchange(ref mServiceEndedEvent, value2,
						                                             dalvaTroCommunicatorEvent2);
				} while (dalvaTroCommunicatorEvent != dalvaTroCommunicatorEvent2);
			}
			remove
			{
				var dalvaTroCommunicatorEvent = mServiceEndedEvent;
				DalvaTroCommunicatorEvent dalvaTroCommunicatorEvent2;
				do
				{
					dalvaTroCommunicatorEvent2 = dalvaTroCommunicatorEvent;
					var value2 = (DalvaTroCommunicatorEvent)Delegate.Remove(dalvaTroCommunicatorEvent2, value);
					dalvaTroCommunicatorEvent =
						System.Threading.Interlocked.CompareExchange(ref mServiceEndedEvent, value2,
						                                             dalvaTroCommunicatorEvent2);
				} while (dalvaTroCommunicatorEvent != dalvaTroCommunicatorEvent2);
			}
		}

		public IdentGeneralServices()
		{
			// Registration gives the id that every Send passes, so replies to this instance's
			// commands come back through DalvaTroCommunicatorEvent.
			DalvaTroCommunicator.Instance.Register(DalvaTroCommunicatorEvent, ref m_CommunicatorId);
		}

		private void MessageReceived(DalvaTroCommunicatorEventArgs e)
		{
			// The check is a substring match, so any reply containing "ERR" anywhere takes the
			// error path, and every other reply is reported as the service having ended.
			if (e.MessageFromController.Contains(@"ERR"))
			{
				// The controller error is handled before ErrorEvent subscribers are notified.
				HandleControllerError(e);

				// With no subscribers the delegate field is null, so it is tested before invoking.
				if (mErrorEvent != null)
				{
					mErrorEvent(this, new SimpleEvent_EventArgs(e.MessageFromController));
				}
			}
			else
			{
				if (mServiceEndedEvent != null)
				{
					mServiceEndedEvent(this, e);
				}
			}
		}

		/// <summary>
		/// Kept apart so the caller still runs where WPF cannot load (the test host under Mono).
		/// </summary>
		private static void HandleControllerError(DalvaTroCommunicatorEventArgs e)
		{
			new Services().HandlerErrorFromController(e, null);
		}

		private void DalvaTroCommunicatorEvent(object sender, DalvaTroCommunicatorEventArgs e)
		{
			// Event types other than Timeout and MessageReceived are ignored.
			switch (e.TheEventType)
			{
				// A command left unanswered is passed on as an error, as an error reply is.
				case DalvaTroCommunicatorEventArgs.EventType.Timeout:
					if (mErrorEvent != null)
					{
						mErrorEvent(this, new SimpleEvent_EventArgs("Timeout"));
					}
					break;
				case DalvaTroCommunicatorEventArgs.EventType.MessageReceived:
					MessageReceived(e);
					break;
			}
		}

		public void CalcIdent(string axis)
		{
			// The connection is looked up on every call, so the command goes to whichever
			// connection is current at that moment.
			CommHandler comm = ConnHandlerList.Instance.GetConnection(
				ConnHandlerList.Instance.CurrentConnectionIndex);

			if (comm == null)
			{
				// With no connection the call returns silently and neither event is raised.
				return;
			}

			// The axis text prefixes the command, so axis "A" sends "ACalcIden\r".
			DalvaTroCommunicator.Instance.Send(m_CommunicatorId, axis + "CalcIden\r", comm, 3500.0);
		}

		public void RecStart()
		{
			CommHandler comm = ConnHandlerList.Instance.GetConnection(
				ConnHandlerList.Instance.CurrentConnectionIndex);

			if (comm == null)
			{
				return;
			}

			// Unlike CalcIdent and MotorOff, the prefix is fixed in the command text rather than
			// taken from a parameter.
			DalvaTroCommunicator.Instance.Send(m_CommunicatorId, "ARecStart\r", comm, 3500.0);
		}

		public void GetConFlt()
		{
			CommHandler comm =
				ConnHandlerList.Instance.GetConnection(ConnHandlerList.Instance.CurrentConnectionIndex);

			if (comm == null)
			{
				return;
			}

			DalvaTroCommunicator.Instance.Send(m_CommunicatorId, "AConFlt\r", comm, 3500.0);
		}

		public void MotorOff(string axis)
		{
			CommHandler comm =
				ConnHandlerList.Instance.GetConnection(ConnHandlerList.Instance.CurrentConnectionIndex);

		    if (comm == null)
		    {
		        return;
		    }

		    // For axis "B" this sends "BMotorOn=0\r".
		    DalvaTroCommunicator.Instance.Send(m_CommunicatorId, axis + "MotorOn=0\r", comm, 3500.0);
		}
	}
}
