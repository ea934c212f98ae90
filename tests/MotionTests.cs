/*
 * Runs MotionLib's motion classes against the ControllerStandIn singleton after
 * CommunicationTestHelper.Connect, and compares the exact command strings it records in
 * ReceivedCommands. That list is shared by every test in the Controller collection, so each test
 * notes its count first and compares only what was sent afterwards. The last test points the
 * shared offline file path at a temp file and checks which array slot OffLineParameters.Read fills
 * from each line.
 */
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
            // The move queries MotionStat and MotorOn (AMOTIONSTAT and AMOTORON below) before it
            // writes the profile, so both are set to 0 first.
            controller.SetValue(0, "MotionStat", -1, 0);
            controller.SetValue(0, "MotorOn", -1, 0);
            int first = controller.ReceivedCommands.Count;

            ManualResetEvent started = new ManualResetEvent(false);
            Move_Ptp_Absolute move = new Move_Ptp_Absolute();
            move.StartMotionEndedEvent += (s, e) => started.Set();
            // The expected commands below show where the arguments go: 12345 becomes AABSTRGT,
            // 1000 AACCEL, 2000 ADECEL, 3000 AEMRGDEC, 400 ASPEED, 2 AJERK and 5 ARPTWAIT.
            move.Start("A", 12345, 1, 1000, 2000, 3000, 400, 2, 5);

            Assert.True(started.WaitOne(20000), "the move did not begin");
            // Order is checked as well as content: the relative target is zeroed before the
            // absolute one is set, and ABEGIN comes last.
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
            // GetRange(first, 3) compares only the first three new commands, so anything sent
            // after ABEGIN is ignored.
            Assert.Equal(new[] { "AMOTIONMODE=4", "AMOTORON=1", "ABEGIN" }, controller.ReceivedCommands.GetRange(first, 3));
        }

        [Fact]
        public void OffLineLoad_FillsEachPageFromItsParSection()
        {
            string file = System.IO.Path.GetTempFileName();
            // AEmrgDec feeds two pages: it lands in Gearing[5] and in PulseDirection[3].
            System.IO.File.WriteAllLines(file, new[] { "AGearNum=3", "AGearDen=7", "AEmrgDec=9", "APDMode=2", "AComtMode[1]=4", "AShapingOn=1", "AVelGain=55", "ARelTrgt=8" });
            GeneralServicesForTools.Log4NetWrapper.Instance.OffLine_File = file;
            try
            {
                // Slots with no matching line stay null.
                Assert.Equal(new[] { "3", "7", null, null, null, "9" }, OffLineParameters.Read("Gearing"));
                Assert.Equal(new[] { null, null, "2", "9" }, OffLineParameters.Read("PulseDirection"));
                // Commutation's and the input shaping's readers take the mode / on-off last.
                Assert.Equal("4", OffLineParameters.Read("Commutation")[10]);
                Assert.Equal("1", OffLineParameters.Read("TrajectoryShaping")[4]);
                Assert.Equal("55", OffLineParameters.Read("VelocityControl")[0]);
                Assert.Equal("8", OffLineParameters.Read("Position_Motion")[1]);
            }
            finally
            {
                // Resetting the shared path in finally keeps later tests from reading a deleted
                // file.
                GeneralServicesForTools.Log4NetWrapper.Instance.OffLine_File = "";
                System.IO.File.Delete(file);
            }
        }
    }
}
