/*
 * Drives MotorsOff and AllMotorsOff against ControllerStandIn and checks which MotorOn commands
 * reach it and how a finished job, an error reply and a missing reply are reported. Each test
 * calls CommunicationTestHelper.Connect first, then shapes ControllerStandIn's answers through its
 * stored values or its Handlers table. Any handler a test adds is removed in a finally block, so
 * later tests in the shared Controller collection get the default replies. The Controller
 * collection also keeps these tests from running in parallel with the other classes in it.
 */
using System;
using System.Threading;
using CanCommunicator;
using Communication;
using GeneralServicesForTools;
using SelneNia;
using Xunit;

namespace Tests
{
    /// <summary>
    /// SelneNia's non-UI job: all motors off through the queue against the controller stand-in.
    /// </summary>
    [Collection("Controller")]
    public class SelneNiaTests
    {
        /// <summary>
        /// Returns "ended", or "error: " followed by the error message, or null when neither event
        /// fires within 15 seconds. The axis count is put back afterwards, so other tests see the
        /// value they had before.
        /// </summary>
        private static string RunMotorsOff(int numberOfAxes)
        {
            // The controller is taken as one with that many axes while the commands go out.
            int axes = ControllerIdentityContainer.Instance.NumberOfAxes;
            ControllerIdentityContainer.Instance.NumberOfAxes = numberOfAxes;
            MotorsOff motorsOff = new MotorsOff();

            string result = null;
            // Both handlers set the same event, so the wait ends on whichever of success or error
            // comes first.
            ManualResetEvent done = new ManualResetEvent(false);
            motorsOff.AllMotorsOffEndedEvent += (s, e) => { result = "ended"; done.Set(); };
            motorsOff.ErrorEvent += (s, e) => { result = "error: " + e.Message; done.Set(); };
            motorsOff.Start();
            // The wait result is not checked: on a timeout, result stays null and the callers'
            // assertions reject it.
            done.WaitOne(15000);
            ControllerIdentityContainer.Instance.NumberOfAxes = axes;
            return result;
        }

        [Fact]
        public void MotorsOff_SendsMotorOnZeroToEachAxis()
        {
            CommunicationTestHelper.Connect();
            // Axes 0 and 1 start with MotorOn at 1, so the zero reads at the end prove the
            // commands were applied.
            ControllerStandIn.Instance.SetValue(0, "MotorOn", -1, 1);
            ControllerStandIn.Instance.SetValue(1, "MotorOn", -1, 1);
            // Cleared so the list holds only the commands of this run.
            ControllerStandIn.Instance.ReceivedCommands.Clear();

            Assert.Equal("ended", RunMotorsOff(2));

            // Axis 0 is addressed with the prefix A and axis 1 with B, and the commands go out in
            // axis order.
            Assert.Equal(new[] { "AMOTORON=0", "BMOTORON=0" }, ControllerStandIn.Instance.ReceivedCommands.ToArray());
            Assert.Equal(0, ControllerStandIn.Instance.GetValue(0, "MotorOn", -1));
            Assert.Equal(0, ControllerStandIn.Instance.GetValue(1, "MotorOn", -1));
        }

        [Fact]
        public void MotorsOff_ReportsErrorAndTimeoutAndStops()
        {
            CommunicationTestHelper.Connect();
            try
            {
                // The first axis refuses (motor fault), so the second is never sent.
                ControllerStandIn.Instance.Handlers["MOTORON"] = req => { ControllerStandIn.Instance.ReplyError(26); return true; };
                ControllerStandIn.Instance.ReceivedCommands.Clear();
                Assert.StartsWith("error", RunMotorsOff(2));
                Assert.Equal(new[] { "AMOTORON=0" }, ControllerStandIn.Instance.ReceivedCommands.ToArray());

                // No reply at all: the queue's timeout reaches the caller.
                ControllerStandIn.Instance.Handlers["MOTORON"] = req => true;
                // The message must be exactly "Timeout", as passed on by the queue. It must arrive
                // within RunMotorsOff's 15-second wait, or result stays null.
                Assert.Equal("error: Timeout", RunMotorsOff(1));
            }
            finally
            {
                // Removed in finally, so the refusing or silent handler never reaches other tests
                // of the collection.
                ControllerStandIn.Instance.Handlers.Remove("MOTORON");
            }
        }

        [Fact]
        public void AllMotorsOff_ReportsTimeout()
        {
            CommunicationTestHelper.Connect();
            // CLOSEALL gets no reply, so AllMotorsOff can end only through ErrorEvent. Only that
            // event is subscribed, and this test asserts the result of the wait.
            ControllerStandIn.Instance.Handlers["CLOSEALL"] = req => true;
            try
            {
                AllMotorsOff allMotorsOff = new AllMotorsOff();
                ManualResetEvent done = new ManualResetEvent(false);
                allMotorsOff.ErrorEvent += (s, e) => done.Set();
                allMotorsOff.Start();
                Assert.True(done.WaitOne(15000));
            }
            finally
            {
                ControllerStandIn.Instance.Handlers.Remove("CLOSEALL");
            }
        }
    }
}
