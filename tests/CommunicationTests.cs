using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using CanCommunicator;
using Communication;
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
                client.Connect(System.Net.Dns.GetHostName(), 399);
                Assert.True(client.Connected);
            }
        }

        [Fact]
        public void Connect_ReadsIdentityAndFetchesCommandTable()
        {
            CommunicationTestHelper.StartCommunicator();
            string table = Path.Combine("SC-1 Single Axis", "100", "ControllerMessagesList.xml");
            if (File.Exists(table))
                File.Delete(table);
            ControllerIdentityContainer.Instance.FirmwareVersion = 0;
            CommHandler commHandler = ConnHandlerList.Instance.GetConnection(0);
            Assert.IsType<CommHandler_CAN>(commHandler);

            bool connected = DalvaTroCommunicator.Instance.Connect(commHandler, true);

            Assert.True(connected, DalvaTroCommunicator.Instance.FailMessage);
            Assert.Equal(1, ControllerIdentityContainer.Instance.ProductType);
            Assert.Equal(100, ControllerIdentityContainer.Instance.FirmwareVersion);
            Assert.Equal(1, ControllerIdentityContainer.Instance.NumberOfAxes);
            Assert.True(File.Exists(table));
            Assert.Equal(ControllerStandIn.Instance.Identity[21], ControllerMessagesDataContainer.Instance.AllMessagesMnemonic.Count);
        }

        [Fact]
        public void Queue_WriteThenReadReturnsWrittenValue_UnknownMnemonicReturnsError()
        {
            CommHandler commHandler = CommunicationTestHelper.Connect();

            DalvaTroCommunicatorEventArgs write = CommunicationTestHelper.SendAndWait(commHandler, "ASP=1234\r");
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
            DalvaTroCommunicator.Instance.Register(new DalvaTroCommunicatorEvent((s, e) => othersEvents++), ref otherId);
            ControllerStandIn.Instance.Handlers["MAXVEL"] = request => true;
            try
            {
                DalvaTroCommunicatorEventArgs result = CommunicationTestHelper.SendAndWait(commHandler, "AMaxVel\r", 500);

                Assert.Equal(DalvaTroCommunicatorEventArgs.EventType.Timeout, result.TheEventType);
                Assert.Equal("AMaxVel\r", result.MessageSend);
                Thread.Sleep(300);
                Assert.Equal(0, othersEvents);
            }
            finally
            {
                ControllerStandIn.Instance.Handlers.Remove("MAXVEL");
                DalvaTroCommunicator.Instance.UnRegister(otherId);
            }
        }
    }
}
