using System.Threading;
using CanCommunicator;
using GeneralServicesForTools;
using UIDataControlsInteractionWithController;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Job 3 of 031, the part that runs under Mono: saving to the controller's flash. (The
    /// uploader and downloader work on WPF controls, which Mono cannot load.)
    /// </summary>
    [Collection("Controller")]
    public class UIDataControlsInteractionWithControllerTests
    {
        [Fact]
        public void DataControlsSaver_SendsSave_OkReplyEndsTheSave()
        {
            CommunicationTestHelper.Connect();
            var saver = new DataControlsSaver();
            var ended = new ManualResetEvent(false);
            saver.SaveEndedEvent += (s, e) => ended.Set();
            Log4NetWrapper.Instance.SaveFinish = false;
            int before = ControllerStandIn.Instance.ReceivedCommands.Count;

            saver.Save();

            Assert.True(ended.WaitOne(15000));
            Assert.True(Log4NetWrapper.Instance.SaveFinish);
            Assert.Contains("ASAVE", ControllerStandIn.Instance.ReceivedCommands.GetRange(before, ControllerStandIn.Instance.ReceivedCommands.Count - before));
        }
    }
}
