/*
 * Drives the communication stack end to end against the relay and ControllerStandIn that
 * CommunicationTestHelper starts in this process. The tests cover the listener port, connecting
 * with the identity read and the command table fetch, relay restarts, and write, read and timeout
 * through the DalvaTroCommunicator queue. They also cover a failed RS-232 open, a client the relay
 * can no longer reply to, the communication log, and the saved connection list. One test drives
 * CanCommunicator_Manager directly. The relay's private controls and fields are reached through
 * reflection, and any access to its controls goes through form.Invoke on the relay's own UI
 * thread.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using CanCommunicator;
using Communication;
using Communicator;
using GeneralServicesForTools;
using IxveDor;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Jobs 1-4 of the communication stack, end to end: CommHandler/ConnHandlerList + the
    /// DalvaTroCommunicator queue -> Communicator listener (in-process) -> CanCommunicator_Manager
    /// -> CAN adapter stand-in -> controller stand-in.
    /// </summary>
    [Collection("Controller")]
    public class CommunicationTests
    {
        [Fact]
        public void Communicator_ListensOnItsPort()
        {
            CommunicationTestHelper.StartCommunicator();
            using (TcpClient client = new TcpClient())
            {
                // Port 399 is the one the helper waits to find free before it starts the relay.
                client.Connect(System.Net.Dns.GetHostName(), 399);
                Assert.True(client.Connected);
            }
        }

        [Fact]
        public void Connect_ReadsIdentityAndFetchesCommandTable()
        {
            CommunicationTestHelper.StartCommunicator();
            // The path is relative to the working directory, which the helper sets to the test
            // output folder. Deleting the table first means only the Connect call below can make
            // it exist again.
            string table = Path.Combine("SC-1 Single Axis", "100", "ControllerMessagesList.xml");
            if (File.Exists(table))
                File.Delete(table);
            // The version is reset so that reading 100 afterwards proves Connect read the
            // identity.
            ControllerIdentityContainer.Instance.FirmwareVersion = 0;
            CommHandler commHandler = ConnHandlerList.Instance.GetConnection(0);
            Assert.IsType<CommHandler_CAN>(commHandler);

            bool connected = DalvaTroCommunicator.Instance.Connect(commHandler, true);

            Assert.True(connected, DalvaTroCommunicator.Instance.FailMessage);
            Assert.Equal(1, ControllerIdentityContainer.Instance.ProductType);
            Assert.Equal(100, ControllerIdentityContainer.Instance.FirmwareVersion);
            Assert.Equal(1, ControllerIdentityContainer.Instance.NumberOfAxes);
            Assert.True(File.Exists(table));
            // The number of mnemonics loaded matches the count ControllerStandIn reports, so the
            // fetched table is the one in use.
            Assert.Equal(ControllerStandIn.Instance.Identity[21], ControllerMessagesDataContainer.Instance.AllMessagesMnemonic.Count);
        }

        [Fact]
        public void Connect_FirstPressAfterEachOfTenFreshRelayStarts()
        {
            for (int i = 0; i < 10; i++)
            {
                // StopCommunicator clears the queue, closes every saved connection and closes the
                // relay, so each pass connects to a new relay over a closed link.
                CommunicationTestHelper.StopCommunicator();
                CommunicationTestHelper.StartCommunicator();
                // A fresh controller stand-in: the relay's reading and sending threads ask for it first.
                ControllerStandIn.Instance = null;

                bool connected = DalvaTroCommunicator.Instance.Connect(ConnHandlerList.Instance.GetConnection(0), true);

                Assert.True(connected, "start " + (i + 1) + ": " + DalvaTroCommunicator.Instance.FailMessage);
            }
        }

        [Fact]
        public void FailedRs232Open_ComesBackAsItsError_AndTheRelayServesTheNextCommand()
        {
            CommHandler can = CommunicationTestHelper.Connect();
            // The port name does not exist, so opening this handler must fail.
            ConnectionData data = new ConnectionData(3);
            data.m_Rs232_PortName = "/dev/NoSuchPort";
            CommHandler rs232 = new CommHandler_RS_232(data);

            bool opened = DalvaTroCommunicator.Instance.Connect(rs232, false);
            rs232.Close();
            Thread.Sleep(300); // the failed connect's Timeout request reaches the relay first

            Assert.False(opened);
            Assert.StartsWith("PC Suite: Failed to open RS-232 port exception:", DalvaTroCommunicator.Instance.FailMessage);
            // The CAN link opened before the failed attempt still gets its reply through the same
            // relay.
            Assert.Equal("OK>\r", CommunicationTestHelper.SendAndWait(can, "ASP=3\r").MessageFromController);
        }

        [Fact]
        public void Queue_WriteThenReadReturnsWrittenValue_UnknownMnemonicReturnsError()
        {
            CommHandler commHandler = CommunicationTestHelper.Connect();

            DalvaTroCommunicatorEventArgs write = CommunicationTestHelper.SendAndWait(commHandler, "ASP=1234\r");
            // The read runs only after the write's reply arrived, so it must return the value just
            // written. MessageSend holds the command text as sent.
            DalvaTroCommunicatorEventArgs read = CommunicationTestHelper.SendAndWait(commHandler, "ASP\r");
            DalvaTroCommunicatorEventArgs unknown = CommunicationTestHelper.SendAndWait(commHandler, "AXYZQW\r");

            Assert.Equal(DalvaTroCommunicatorEventArgs.EventType.MessageReceived, write.TheEventType);
            Assert.Equal("OK>\r", write.MessageFromController);
            Assert.Equal("1234>\r", read.MessageFromController);
            Assert.Equal("ASP\r", read.MessageSend);
            Assert.Contains("ERR 13", unknown.MessageFromController);
        }

        [Fact]
        public void Queue_CommandWithoutReply_TimesOutToItsCallerOnly()
        {
            CommHandler commHandler = CommunicationTestHelper.Connect();
            int othersEvents = 0;
            ulong otherId = 0;
            // A second listener counts any event it receives; a timeout must go only to the id
            // that sent the command.
            DalvaTroCommunicator.Instance.Register(new DalvaTroCommunicatorEvent((s, e) => othersEvents++), ref otherId);
            // Returning true without a reply leaves MaxVel unanswered, so the 500 ms timeout
            // passed below expires.
            ControllerStandIn.Instance.Handlers["MAXVEL"] = request => true;
            try
            {
                DalvaTroCommunicatorEventArgs result = CommunicationTestHelper.SendAndWait(commHandler, "AMaxVel\r", 500);

                Assert.Equal(DalvaTroCommunicatorEventArgs.EventType.Timeout, result.TheEventType);
                Assert.Equal("AMaxVel\r", result.MessageSend);
                // The pause gives a misrouted timeout event time to reach the other listener
                // before the count is checked.
                Thread.Sleep(300);
                Assert.Equal(0, othersEvents);
            }
            finally
            {
                ControllerStandIn.Instance.Handlers.Remove("MAXVEL");
                DalvaTroCommunicator.Instance.UnRegister(otherId);
            }
        }
        [Fact]
        public void Disconnect_ThenConnectAgain_ReopensTheLink()
        {
            CommHandler commHandler = CommunicationTestHelper.Connect();
            commHandler.Disconnect();
            Thread.Sleep(300);

            // Connect opens the handler again only because Disconnect closed it. With false, the
            // command table is not fetched again.
            commHandler = CommunicationTestHelper.Connect(false);

            Assert.Equal("OK>\r", CommunicationTestHelper.SendAndWait(commHandler, "ASP=5\r").MessageFromController);
        }

        [Fact]
        public void Reply_ToAClientThatCanNoLongerBeSentTo_IsLoggedAndTheRelayKeepsRunning()
        {
            CommunicatorForm form = CommunicationTestHelper.StartCommunicator();
            CommHandler can = CommunicationTestHelper.Connect();
            ListBox log = (ListBox)Member(form, "listLog");
            form.Invoke((Action)(() => ((CheckBox)Member(form, "checkActivateCommLog")).Checked = true));
            // The relay's list of connected clients, used to find the entry for the raw client
            // added below.
            var clients = (System.Collections.IList)Member(Member(form, "m_SocketMultiClientListner"), "m_ClientSocketList");
            int before = clients.Count;
            TcpClient raw = new TcpClient();
            try
            {
                raw.Connect(System.Net.Dns.GetHostName(), 399);
                // Waits up to 5 seconds, in 100 ms steps, for the relay to add the new client.
                for (int i = 0; i < 50 && clients.Count == before; i++)
                    Thread.Sleep(100);
                // The relay's side of the new client can no longer send, as when that client is gone.
                ((SocketServices.SocketServerClient)clients[clients.Count - 1]).Sock.Shutdown(SocketShutdown.Send);

                // A request in the relay's text format whose reply must go back to the client that
                // can no longer be sent to.
                raw.Client.Send(System.Text.Encoding.ASCII.GetBytes("0;" + can.ConnectionData + ";Message;ASP=3\r,0-45-0-0-0-3,6>\r"));

                bool logged = false;
                for (int i = 0; i < 50 && !logged; i++)
                {
                    Thread.Sleep(100);
                    // The log ListBox belongs to the relay's UI thread, so it is read through
                    // form.Invoke.
                    logged = (bool)form.Invoke((Func<bool>)(() => log.Items.Cast<string>().Any(item => item.StartsWith("Exception on receive message: "))));
                }
                Assert.True(logged);
            }
            finally
            {
                raw.Close();
                // The relay is stopped in the finally block, so the client it can no longer send
                // to does not carry into later tests. The next Connect starts a fresh relay.
                CommunicationTestHelper.StopCommunicator();
            }
        }

        [Fact]
        public void CommunicationLog_ActivateSaveAsTextAndClear()
        {
            CommunicatorForm form = CommunicationTestHelper.StartCommunicator();
            CommHandler commHandler = CommunicationTestHelper.Connect();
            CheckBox activate = (CheckBox)Member(form, "checkActivateCommLog");
            ListBox log = (ListBox)Member(form, "listLog");
            CheckBox show = (CheckBox)Member(form, "checkShowCommData");
            form.Invoke((Action)(() => { activate.Checked = true; show.Checked = true; }));

            CommunicationTestHelper.SendAndWait(commHandler, "ASP=77\r");
            string[] items = (string[])form.Invoke((Func<string[]>)(() => log.Items.Cast<string>().ToArray()));
            Assert.Contains(items, item => item.Contains("ASP=77"));

            // Save As: the handler opens a SaveFileDialog; it is answered like a user would.
            string file = Path.Combine(Path.GetTempPath(), "CommLog_" + Guid.NewGuid().ToString("N") + ".txt");
            Exception saveError = null;
            // BeginInvoke is used because the handler's modal dialog would keep form.Invoke from
            // returning. Any exception is kept and checked after the file appears.
            form.BeginInvoke((Action)(() => { try { Invoke(form, "btnSaveAs_Click"); } catch (Exception e) { saveError = e; } }));
            // Polls up to 10 seconds on the UI thread until the save dialog is open and has been
            // answered.
            for (int i = 0; i < 100 && !(bool)form.Invoke((Func<bool>)(() => AnswerSaveDialog(file))); i++)
                Thread.Sleep(100);
            for (int i = 0; i < 50 && !File.Exists(file); i++)
                Thread.Sleep(100);
            // The file may appear before its lines are all written, so the test waits a little
            // longer before reading it.
            Thread.Sleep(200);
            Assert.Null(saveError);
            string[] saved = File.ReadAllLines(file);
            File.Delete(file);
            Assert.Contains(saved, line => line.Contains("ASP=77"));

            form.Invoke((Action)(() => Invoke(form, "btnClearHistory_Click")));
            Assert.Equal(0, (int)form.Invoke((Func<int>)(() => log.Items.Count)));
        }

        [Fact]
        public void ConnectionsList_WrittenAndReadBack_KeepsOrderAndMakesCanHandlersForCan()
        {
            // Only the CAN entry sets a type; rs232 keeps the ConnectionData default, which reads
            // back as an RS-232 handler.
            ConnectionData can = new ConnectionData(1);
            can.m_CommType = CommHandler.CommTypes.CAN;
            can.m_CAN_SendAddress = 70;
            ConnectionData rs232 = new ConnectionData(2);
            string file = Path.Combine(Path.GetTempPath(), "Connections_" + Guid.NewGuid().ToString("N") + ".xml");

            // Both entries are written as plain CommHandler objects. ReadListFromFile builds the
            // handler class from each entry's comm type and keeps the written order.
            System.Collections.Generic.List<CommHandler> written = new System.Collections.Generic.List<CommHandler> { new CommHandler(rs232), new CommHandler(can) };
            ConnHandlerList.WriteList(written, file);
            System.Collections.Generic.List<CommHandler> list = ConnHandlerList.ReadListFromFile(file);
            File.Delete(file);
            // The handlers built for writing and reading are closed, so none stays open after the
            // test.
            written.ForEach(c => c.Close());

            Assert.IsType<CommHandler_RS_232>(list[0]);
            Assert.IsType<CommHandler_CAN>(list[1]);
            // The CAN settings, such as the send address 70, are compared through their ToString
            // text.
            Assert.Equal(can.ToString(), list[1].ConnectionData.ToString());
            list.ForEach(c => c.Close());
        }

        [Fact]
        public void CanManager_Write_CutsBytesFromTheEndAndDropsTheContinuousPrefix()
        {
            // The manager is opened directly, without the relay or the queue, so the frame goes
            // straight to ControllerStandIn.
            CanCommunicator_Manager manager = new CanCommunicator_Manager();
            manager.Open(new ConnectionData(0));
            // The count before the write marks where this test's command lands in
            // ReceivedCommands.
            int before = ControllerStandIn.Instance.ReceivedCommands.Count;
            // SP requests are taken without a reply, so the test does not depend on an answer to
            // the write.
            ControllerStandIn.Instance.Handlers["SP"] = request => true;

            // SP is CAN code 45: axis A, code, value 9 (the text itself holds a ',').
            manager.Write("@#Continuous:ASP,9\r,0-45-0-0-0-9,6");
            manager.Close();
            ControllerStandIn.Instance.Handlers.Remove("SP");

            // The controller sees "ASP=9", built from the frame bytes. So the frame and its count
            // were found by cutting from the end, and the prefixed text with its ',' was dropped.
            Assert.Equal("ASP=9", ControllerStandIn.Instance.ReceivedCommands[before]);
        }

        /// <summary>
        /// Walks up the base types until one declares the private instance field. The field must
        /// exist somewhere in the chain.
        /// </summary>
        private static object Member(object target, string name)
        {
            Type type = target.GetType();
            while (type.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance) == null)
                type = type.BaseType;
            return type.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
        }

        private static void Invoke(object target, string method)
        {
            // Calls a private event handler with the target as sender and EventArgs.Empty, as a
            // click would.
            target.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, new object[] { target, EventArgs.Empty });
        }

        /// <summary>Types the file name into the open save dialog and presses its Save button (Mono's dialog).</summary>
        private static bool AnswerSaveDialog(string file)
        {
            // The open forms are copied first, because answering the dialog changes
            // Application.OpenForms. The method returns false while no form's private "owner"
            // field holds a SaveFileDialog, so the caller keeps polling.
            foreach (Form open in Application.OpenForms.Cast<Form>().ToArray())
            {
                FieldInfo owner = open.GetType().GetField("owner", BindingFlags.NonPublic | BindingFlags.Instance);
                SaveFileDialog dialog = owner == null ? null : owner.GetValue(open) as SaveFileDialog;
                if (dialog == null)
                    continue;
                ((ComboBox)Member(dialog, "fileNameComboBox")).Text = file;
                // Runs the dialog's own Save button handler with the file name typed above.
                typeof(FileDialog).GetMethod("OnClickOpenSaveButton", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(dialog, new object[] { dialog, EventArgs.Empty });
                return true;
            }
            return false;
        }
    }
}
