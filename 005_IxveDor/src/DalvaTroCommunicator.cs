/*
 * Serializes commands from many clients over their links. Send queues a command, and SendNext
 * starts the next one whose link is open, sends it and arms a one-shot timer. A command ends on a
 * reply from its own link, on the timer firing or on a failed send. EndCurrent lets only the first
 * of these finish it, and that one raises the result to the client and moves the queue on. m_Lock
 * guards the client map, the queue and the current command, and client handlers are called outside
 * it. Connect runs a separate connect sequence between the two reset events.
 */
namespace IxveDor
{
    using Communication;
    using GeneralServicesForTools;
    using System;
    using System.Collections.Generic;
    using System.Timers;

    public delegate void DalvaTroCommunicatorEvent(object sender, DalvaTroCommunicatorEventArgs e);

    /// <summary>
    /// The suite's command queue: one global FIFO of commands with one in flight. A reply, or the
    /// timeout of that command, goes only to the client id that queued it.
    /// </summary>
    public class DalvaTroCommunicator
    {
        private static DalvaTroCommunicator m_Instance;
        private readonly object m_Lock = new object();
        /// <summary>
        /// Maps client ids to handlers. Ids come from pre-incrementing m_LastId, so the first
        /// client gets 1, and ids are never reused.
        /// </summary>
        private Dictionary<ulong, DalvaTroCommunicatorEvent> m_Clients = new Dictionary<ulong, DalvaTroCommunicatorEvent>();
        private ulong m_LastId;
        private Queue<DalvaTroCommunicatorCurrentMessage> m_Queue = new Queue<DalvaTroCommunicatorCurrentMessage>();
        /// <summary>
        /// The command in flight, compared by reference. Null lets SendNext start the next queued
        /// command.
        /// </summary>
        private DalvaTroCommunicatorCurrentMessage m_CurrentMessage;
        /// <summary>
        /// Links already subscribed to, so each link's events are attached once however many
        /// commands use it.
        /// </summary>
        private List<CommHandler> m_CommHandlers = new List<CommHandler>();
        private Timer m_Timer;
        private string m_FailMessage = "";

        public event SimpleEvent InResetProcessEvent;
        public event SimpleEvent ResetProcessEndedEvent;
        public event SimpleEvent CommunicationNotOpentEvent;
        public event SimpleEvent DisconnectedEvent;

        private DalvaTroCommunicator()
        {
            m_Timer = new Timer();
            // Fires once per command. SendNext sets the interval and starts it again for each
            // command.
            m_Timer.AutoReset = false;
            m_Timer.Elapsed += new ElapsedEventHandler(this.TimeoutHandler);
        }

        public static DalvaTroCommunicator Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    m_Instance = new DalvaTroCommunicator();
                }
                return m_Instance;
            }
        }

        public string FailMessage
        {
            get { return m_FailMessage; }
        }

        /// <summary>
        /// The new id comes back through the ref argument and is the key Raise later uses to find
        /// this handler.
        /// </summary>
        public void Register(DalvaTroCommunicatorEvent handler, ref ulong id)
        {
            lock (m_Lock)
            {
                id = ++m_LastId;
                m_Clients[id] = handler;
            }
        }

        /// <summary>
        /// Removing an id that is not registered does nothing, and later results for that id are
        /// dropped by Raise.
        /// </summary>
        public void UnRegister(ulong id)
        {
            lock (m_Lock)
            {
                m_Clients.Remove(id);
            }
        }

        /// <summary>
        /// Timeout is in milliseconds. The call does not wait for a result, and if a command is
        /// already in flight SendNext returns at once and this one waits in the queue.
        /// </summary>
        public void Send(ulong id, string message, CommHandler commHandler, double timeout = 3500)
        {
            lock (m_Lock)
            {
                m_Queue.Enqueue(new DalvaTroCommunicatorCurrentMessage(id, message, timeout, commHandler));
            }
            this.SendNext();
        }

        /// <summary>
        /// Runs the connect sequence on the link (open, identity and, when full, the command table);
        /// pollers pause on the reset events meanwhile.
        /// </summary>
        public bool Connect(CommHandler commHandler, bool fullConnectProcess)
        {
            if (InResetProcessEvent != null)
                InResetProcessEvent(this, new SimpleEvent_EventArgs());
            DalvaTroCommunicatorConnect connect = new DalvaTroCommunicatorConnect();
            bool result = connect.Connect(fullConnectProcess, commHandler);
            m_FailMessage = connect.FailMessage;
            if (ResetProcessEndedEvent != null)
                ResetProcessEndedEvent(this, new SimpleEvent_EventArgs());
            return result;
        }

        public void ClearQueue()
        {
            lock (m_Lock)
            {
                // The timer is stopped so a pending timeout does not end the next command. Clients
                // whose commands are dropped here get no event.
                m_Timer.Stop();
                m_Queue.Clear();
                m_CurrentMessage = null;
            }
        }

        public void ForceTimeOut()
        {
            // Ends the command in flight as a timeout at once, if there is one, and then sends the
            // next.
            this.TimeoutHandler(this, null);
        }

        private void SendNext()
        {
            // Each queued command whose link is null or closed is dropped and raises
            // CommunicationNotOpentEvent. The loop keeps going until a command is sent, one is in
            // flight, or the queue is empty.
            while (true)
            {
                DalvaTroCommunicatorCurrentMessage message;
                lock (m_Lock)
                {
                    if (m_CurrentMessage != null || m_Queue.Count == 0)
                        return;
                    message = m_Queue.Dequeue();
                    if (message.TheCommHandler == null || !message.TheCommHandler.IsOpen)
                    {
                        message = null;
                    }
                    else
                    {
                        if (!m_CommHandlers.Contains(message.TheCommHandler))
                        {
                            m_CommHandlers.Add(message.TheCommHandler);
                            message.TheCommHandler.MessageReceivedEvent += new SimpleEvent(this.MessageReceivedHandler);
                            message.TheCommHandler.CommunicatorClosedEvent += new SimpleEvent(this.CommunicatorClosedHandler);
                        }
                        m_CurrentMessage = message;
                        // Example: with the default timeout the timer fires 3.5 seconds after this
                        // start unless EndCurrent stops it first.
                        m_Timer.Interval = message.Timeout;
                        m_Timer.Start();
                    }
                }
                if (message == null)
                {
                    if (CommunicationNotOpentEvent != null)
                        CommunicationNotOpentEvent(this, new SimpleEvent_EventArgs());
                    continue;
                }
                try
                {
                    // Sent outside the lock, so a reply may reach MessageReceivedHandler on
                    // another thread before this returns.
                    message.TheCommHandler.SendString(message.Message);
                }
                catch (Exception e)
                {
                    // A command the link can't send (e.g. an unknown mnemonic on CAN) is answered
                    // with the error text.
                    if (this.EndCurrent(message))
                        this.Raise(message, new DalvaTroCommunicatorEventArgs(DalvaTroCommunicatorEventArgs.EventType.MessageReceived, e.Message, message.Message));
                }
            }
        }

        /// <summary>
        /// The reply, the timer and a send failure can race to end the same command. Only the first
        /// caller that still finds it current gets true and goes on to raise.
        /// </summary>
        private bool EndCurrent(DalvaTroCommunicatorCurrentMessage message)
        {
            lock (m_Lock)
            {
                if (m_CurrentMessage == null || m_CurrentMessage != message)
                    return false;
                m_Timer.Stop();
                m_CurrentMessage = null;
                return true;
            }
        }

        /// <summary>
        /// The handler is looked up when raising, not when queuing. Exceptions it throws are logged
        /// and swallowed, so the queue keeps moving.
        /// </summary>
        private void Raise(DalvaTroCommunicatorCurrentMessage message, DalvaTroCommunicatorEventArgs args)
        {
            DalvaTroCommunicatorEvent handler;
            lock (m_Lock)
            {
                m_Clients.TryGetValue(message.Id, out handler);
            }
            try
            {
                if (handler != null)
                    handler(this, args);
            }
            catch (Exception e)
            {
                Log4NetWrapper.Instance.LogError("DalvaTroCommunicator", "Raise()", e.Message);
            }
        }

        private void MessageReceivedHandler(object sender, SimpleEvent_EventArgs e)
        {
            // Read without the lock and checked again in EndCurrent. A reply from any link other
            // than the current command's is ignored.
            DalvaTroCommunicatorCurrentMessage message = m_CurrentMessage;
            if (message == null || message.TheCommHandler != sender || !this.EndCurrent(message))
                return;
            this.Raise(message, new DalvaTroCommunicatorEventArgs(DalvaTroCommunicatorEventArgs.EventType.MessageReceived, e.Message, message.Message));
            this.SendNext();
        }

        private void TimeoutHandler(object sender, ElapsedEventArgs e)
        {
            DalvaTroCommunicatorCurrentMessage message = m_CurrentMessage;
            if (message == null || !this.EndCurrent(message))
                return;
            // The link is reset (the Communicator drops the request) before the caller hears of it.
            message.TheCommHandler.TimeoutMessage();
            this.Raise(message, new DalvaTroCommunicatorEventArgs(DalvaTroCommunicatorEventArgs.EventType.Timeout, "", message.Message));
            this.SendNext();
        }

        /// <summary>
        /// Does not end the command in flight; that is still left to a reply or to its timer.
        /// </summary>
        private void CommunicatorClosedHandler(object sender, SimpleEvent_EventArgs e)
        {
            if (DisconnectedEvent != null)
                DisconnectedEvent(this, e);
        }
    }
}
