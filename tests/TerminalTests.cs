/*
 * Drives TerminalCommandSender against ControllerStandIn and checks the text raised through
 * ReplyShownEvent for typed reads, writes, unknown commands, controller error replies and a reset.
 * Each test connects the shared communication first, then the sender, and disconnects the sender
 * in finally. SendAndShow attaches its handler for one line only and detaches it again, so a reply
 * to an earlier line never lands in a later line's collection.
 */
using System.Collections.Concurrent;
using CanCommunicator;
using GeneralServicesForTools;
using TerminalControls;
using Xunit;

namespace Tests
{
    /// <summary>
    /// 034 terminal under Mono: TerminalCommandSender is the terminal's work without its WPF view:
    /// a typed line goes through the queue for the terminal's axis and the reply is what is shown.
    /// </summary>
    [Collection("Controller")]
    public class TerminalTests
    {
        /// <summary>
        /// SendLine must return the line as sent: the sender's Axis followed by the typed text. The
        /// shown reply is awaited for up to 10 seconds.
        /// </summary>
        private static string SendAndShow(TerminalCommandSender sender, string typedLine)
        {
            var shown = new BlockingCollection<string>();
            // The handler is kept in a variable so the same delegate can be unsubscribed in
            // finally.
            SimpleEvent handler = (s, e) => shown.Add(e.Message);
            sender.ReplyShownEvent += handler;
            try
            {
                Assert.Equal(sender.Axis + typedLine, sender.SendLine(typedLine));
                string text;
                Assert.True(shown.TryTake(out text, 10000), "nothing shown for " + typedLine);
                return text;
            }
            finally
            {
                sender.ReplyShownEvent -= handler;
            }
        }

        [Fact]
        public void TypedReadWriteAndUnknownCommand_ShowTheirReplies()
        {
            CommunicationTestHelper.Connect();
            var sender = new TerminalCommandSender();
            Assert.True(sender.Connect());
            try
            {
                ControllerStandIn.Instance.SetValue(0, "SP", -1, 1234);
                // A read is shown as the stored value in plain text.
                Assert.Equal("1234", SendAndShow(sender, "SP"));

                // A write is shown as "OK" and changes the stored value to 77.
                Assert.Equal("OK", SendAndShow(sender, "SP=77"));
                Assert.Equal(77, ControllerStandIn.Instance.GetValue(0, "SP", -1));

                // An unknown command is shown as error 13 with a fixed prefix before it.
                Assert.Equal("PC Suite: ERR 13: Unknown command", SendAndShow(sender, "NoSuchCommand"));
            }
            finally
            {
                sender.Disconnect();
            }
        }

        [Fact]
        public void ControllerErrorReply_ShowsTheControllerErrorText_UnknownCodeAsItCame()
        {
            CommunicationTestHelper.Connect();
            var sender = new TerminalCommandSender();
            Assert.True(sender.Connect());
            ControllerStandIn.Instance.Handlers["MOTORON"] = request => { ControllerStandIn.Instance.ReplyError(26); return true; };
            try
            {
                // Code 26 is shown with its description after the code. Code 99, which gets no
                // description, is shown as just "ERR 99".
                Assert.Equal("ERR 26: The motor is in fault; clear the fault first", SendAndShow(sender, "MotorOn=1"));
                ControllerStandIn.Instance.Handlers["MOTORON"] = request => { ControllerStandIn.Instance.ReplyError(99); return true; };
                Assert.Equal("ERR 99", SendAndShow(sender, "MotorOn=1"));
            }
            finally
            {
                ControllerStandIn.Instance.Handlers.Remove("MOTORON");
                sender.Disconnect();
            }
        }

        [Fact]
        public void Reset_RequestedBeforeTheCommand_AnsweredAfterItsReply()
        {
            CommunicationTestHelper.Connect();
            var sender = new TerminalCommandSender();
            Assert.True(sender.Connect());
            var order = new BlockingCollection<string>();
            // All three events write to one collection, so the order of the takes is the order in
            // which they fired.
            sender.ResetRequested += (s, e) => order.Add("requested");
            sender.ResetAnswered += (s, e) => order.Add("answered");
            sender.ReplyShownEvent += (s, e) => order.Add(e.Message);
            try
            {
                // Reset returns the command it sent, the axis letter followed by "Reset".
                // ControllerStandIn records it in upper case.
                Assert.Equal("AReset", sender.Reset());
                string step;
                // The expected order is the reset request, then the reply "OK", then the answer.
                Assert.True(order.TryTake(out step, 10000));
                Assert.Equal("requested", step);
                Assert.True(order.TryTake(out step, 10000));
                Assert.Equal("OK", step);
                Assert.True(order.TryTake(out step, 10000));
                Assert.Equal("answered", step);
                Assert.Contains("ARESET", ControllerStandIn.Instance.ReceivedCommands);
            }
            finally
            {
                sender.Disconnect();
            }
        }
    }
}
