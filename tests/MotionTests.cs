using System.Collections.Generic;
using System.Threading;
using CanCommunicator;
using MotionLib;
using Xunit;

namespace Tests
{
    /// <summary>
    /// 022 MotionLib job: motion commands reach the controller stand-in through the queue.
    /// </summary>
    [Collection("Controller")]
    public class MotionTests
    {
        [Fact]
        public void PtpAbsoluteMove_WritesProfileAndBeginsOnStandIn()
        {
            CommunicationTestHelper.Connect();
            ControllerStandIn controller = ControllerStandIn.Instance;
            controller.SetValue(0, "MotionStat", -1, 0);
            controller.SetValue(0, "MotorOn", -1, 0);
            int first = controller.ReceivedCommands.Count;

            ManualResetEvent started = new ManualResetEvent(false);
            Move_Ptp_Absolute move = new Move_Ptp_Absolute();
            move.StartMotionEndedEvent += (s, e) => started.Set();
            move.Start("A", 12345, 1, 1000, 2000, 3000, 400, 2, 5);

            Assert.True(started.WaitOne(20000), "the move did not begin");
            List<string> sent = controller.ReceivedCommands.GetRange(first, controller.ReceivedCommands.Count - first);
            Assert.Equal(new[] { "ARELTRGT=0", "AABSTRGT=12345", "AMOTIONSTAT", "AMOTORON", "AACCEL=1000", "ADECEL=2000", "ASPEED=400",
                                 "AJERK=2", "AEMRGDEC=3000", "ARPTWAIT=5", "AMOTIONMODE=1", "AMOTORON=1", "ABEGIN" }, sent);
            Assert.Equal(12345, controller.GetValue(0, "AbsTrgt", -1));
        }

        [Fact]
        public void MoveHandlingStart_SetsModeTurnsMotorOnAndBegins()
        {
            CommunicationTestHelper.Connect();
            ControllerStandIn controller = ControllerStandIn.Instance;
            int first = controller.ReceivedCommands.Count;
            ManualResetEvent begun = new ManualResetEvent(false);
            MoveHandling moveHandling = new MoveHandling();
            moveHandling.MotiondEndedEvent += (s, e) => begun.Set();

            moveHandling.Start("A", (int)GeneralServicesForTools.CynevexGeneralServices.PostionMovment.ECAM_Start);

            Assert.True(begun.WaitOne(10000));
            Assert.Equal(new[] { "AMOTIONMODE=4", "AMOTORON=1", "ABEGIN" }, controller.ReceivedCommands.GetRange(first, 3));
        }
    }
}
