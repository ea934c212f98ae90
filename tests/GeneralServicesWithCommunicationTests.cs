/*
 * Tests CommandListSender and SendOneMessage, which send commands through the queue to
 * ControllerStandIn.Instance. Commands carry the axis letter "A" in front of the mnemonic and end
 * in "\r". Replies are "OK>\r" or the value followed by ">\r". The tests wait on handles that the
 * sender's events set.
 */
using System.Collections.Generic;
using System.Threading;
using CanCommunicator;
using Communication;
using GeneralServicesForTools;
using GeneralServicesWithCommunication;
using IxveDor;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Job 1 of 019: one command and a list of commands through the queue to the controller
    /// stand-in. The error dialog of 031 Services is WPF, so under Mono the error paths are
    /// checked up to it (the list stops; the before-handling event fires).
    /// </summary>
    [Collection("Controller")]
    public class GeneralServicesWithCommunicationTests
    {
        [Fact]
        public void CommandListSender_SendsEachCommandAndEndsAfterTheLastReply()
        {
            CommunicationTestHelper.Connect();
            var sender = new CommandListSender();
            var replies = new List<string>();
            var ended = new ManualResetEvent(false);
            sender.ReplyReceivedEvent += (s, e) => replies.Add(e.MessageFromController);
            sender.SendEndedEvent += (s, e) => ended.Set();

            // The first command sets SP to 321 and the second reads it. Replies arrive in send
            // order.
            sender.Send(new List<string> { "ASP=321\r", "ASP\r" });

            Assert.True(ended.WaitOne(10000));
            Assert.Equal(new[] { "OK>\r", "321>\r" }, replies);
        }

        [Fact]
        public void CommandListSender_StopsAtARejectedCommand_UnlessErrorsAreNotHandled()
        {
            CommunicationTestHelper.Connect();
            // SP index 0 is set to 1 first, so the test can tell whether the second command ran.
            ControllerStandIn.Instance.SetValue(0, "SP", 0, 1);
            var sender = new CommandListSender();
            var replies = new List<string>();
            var ended = new ManualResetEvent(false);
            sender.ReplyReceivedEvent += (s, e) => replies.Add(e.MessageFromController);
            sender.SendEndedEvent += (s, e) => ended.Set();
            var commands = new List<string> { "AXYZQW\r", "ASP=55\r" };

            sender.Send(commands);
            // The rejected first command stops the list: there is no ended event within 1.5
            // seconds, no reply is passed on and SP stays 1.
            Assert.False(ended.WaitOne(1500));
            Assert.Empty(replies);
            Assert.Equal(1, ControllerStandIn.Instance.GetValue(0, "SP", 0));

            // Passing false leaves errors unhandled, so the list goes past the rejected command.
            // Its ERR reply is reported and SP becomes 55.
            sender.Send(commands, false);
            Assert.True(ended.WaitOne(10000));
            Assert.Contains("ERR", replies[0]);
            Assert.Equal(55, ControllerStandIn.Instance.GetValue(0, "SP", 0));
        }

        [Fact]
        public void SendOneMessage_PrefixesTheAxis_ErrorReplyGoesToErrorHandling()
        {
            CommunicationTestHelper.Connect();
            var sendOneMessage = new SendOneMessage();
            DalvaTroCommunicatorEventArgs reply = null;
            var replied = new AutoResetEvent(false);
            var beforeErrorHandling = new ManualResetEvent(false);
            sendOneMessage.ServiceEndedEvent += (s, e) => { reply = e; replied.Set(); };
            sendOneMessage.BeforeErrorHandlingEvent += (s, e) => beforeErrorHandling.Set();

            // SetMessageValue builds "A" + "SP" + "=42" + "\r" from its three arguments.
            sendOneMessage.SetMessageValue("A", "SP", 42);
            Assert.True(replied.WaitOne(10000));
            Assert.Equal("ASP=42\r", reply.MessageSend);
            // The same mnemonic without a value sends a read, and the reply carries 42.
            sendOneMessage.SendMessage("A", "SP");
            Assert.True(replied.WaitOne(10000));
            Assert.Equal("42>\r", reply.MessageFromController);

            // An unknown mnemonic gets an error reply. That raises BeforeErrorHandlingEvent and
            // not ServiceEndedEvent, as the 500 ms check shows.
            sendOneMessage.SendMessage("A", "XYZQW");
            Assert.True(beforeErrorHandling.WaitOne(10000));
            Assert.False(replied.WaitOne(500));
        }
    }
}
