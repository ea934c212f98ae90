// Test helper (no tests here): runs the Communicator relay in-process (CommunicatorForm on its own
// UI thread, listening on its TCP port) in front of the CAN adapter and controller stand-ins
// (stubs/CanBus), and connects the suite's command queue through the first saved connection.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using Communication;
using Communicator;
using IxveDor;

// Test classes run one at a time: Mono crashed natively (SIGSEGV) now and then while WinForms or
// libgdiplus started in two test classes at once.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public static class CommunicationTestHelper
    {
        private static readonly object s_Lock = new object();
        private static CommunicatorForm s_Form;

        /// <summary>
        /// Starts the relay once per test process (waits while another process holds the port).
        /// The working directory becomes the test output folder, where About writes the tables
        /// (the product's folder of tables is deleted first, so the first full connect fetches them).
        /// </summary>
        public static CommunicatorForm StartCommunicator()
        {
            lock (s_Lock)
            {
                if (s_Form != null)
                    return s_Form;
                Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
                // A command table fetched in an earlier run may be stale: the first full connect fetches it anew.
                string tables = GeneralServicesForTools.ProductsContainer.Instance.ProductIdToName[CanCommunicator.ControllerStandIn.Instance.Identity[1]];
                if (System.IO.Directory.Exists(tables))
                    System.IO.Directory.Delete(tables, true);
                WaitForFreePort(399, TimeSpan.FromMinutes(5));
                ManualResetEvent ready = new ManualResetEvent(false);
                Thread thread = new Thread(() =>
                {
                    CommunicatorForm form = new CommunicatorForm();
                    form.Shown += (s, e) => ready.Set();
                    s_Form = form;
                    Application.Run(form);
                });
                thread.SetApartmentState(ApartmentState.STA);
                thread.IsBackground = true;
                thread.Start();
                if (!ready.WaitOne(30000))
                    throw new TimeoutException("Communicator did not start");
                return s_Form;
            }
        }

        /// <summary>
        /// Closes the suite's links and the relay (its listener frees the port); the next
        /// StartCommunicator/Connect starts it again.
        /// </summary>
        public static void StopCommunicator()
        {
            lock (s_Lock)
            {
                if (s_Form == null)
                    return;
                DalvaTroCommunicator.Instance.ClearQueue();
                for (int i = 0; i < ConnHandlerList.Instance.NumOfConnections; i++)
                    ConnHandlerList.Instance.GetConnection(i).Close();
                s_Form.Invoke((Action)(() => s_Form.Close()));
                s_Form = null;
            }
        }

        /// <summary>
        /// Opens the first saved connection (CAN to the controller stand-in) through the queue;
        /// a full connect also fetches the command table. Returns the open CommHandler.
        /// </summary>
        public static CommHandler Connect(bool fullConnectProcess = true)
        {
            StartCommunicator();
            CommHandler commHandler = ConnHandlerList.Instance.GetConnection(0);
            if (!commHandler.IsOpen && !DalvaTroCommunicator.Instance.Connect(commHandler, fullConnectProcess))
                throw new InvalidOperationException("Connect failed: " + DalvaTroCommunicator.Instance.FailMessage);
            return commHandler;
        }

        /// <summary>Sends one command through the queue and waits for its reply or timeout.</summary>
        public static DalvaTroCommunicatorEventArgs SendAndWait(CommHandler commHandler, string command, double timeout = 3500)
        {
            DalvaTroCommunicatorEventArgs result = null;
            ManualResetEvent done = new ManualResetEvent(false);
            ulong id = 0;
            DalvaTroCommunicator.Instance.Register(new DalvaTroCommunicatorEvent((s, e) => { result = e; done.Set(); }), ref id);
            DalvaTroCommunicator.Instance.Send(id, command, commHandler, timeout);
            done.WaitOne((int)timeout + 5000);
            DalvaTroCommunicator.Instance.UnRegister(id);
            return result;
        }

        private static void WaitForFreePort(int port, TimeSpan maxWait)
        {
            DateTime end = DateTime.Now + maxWait;
            while (true)
            {
                try
                {
                    TcpListener probe = new TcpListener(IPAddress.Any, port);
                    probe.Start();
                    probe.Stop();
                    return;
                }
                catch (SocketException)
                {
                    if (DateTime.Now > end)
                        throw;
                    Thread.Sleep(1000);
                }
            }
        }
    }
}
