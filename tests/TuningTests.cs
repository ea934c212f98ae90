/*
 * Runs the tuning page's single commands through TuningGeneralServices against ControllerStandIn,
 * with POSREF and COMTMODE[4] seeded first. Each call waits for one ServiceEndedEvent before the
 * next, so the calls run strictly one after another. The three write-type calls are checked by the
 * exact commands the controller received, in order. The two reads are checked by the reply text.
 */
using System.Linq;
using System.Threading;
using CanCommunicator;
using IxveDor;
using TuningLib;
using Xunit;

/// <summary>
/// The tuning pages' single commands (commutation start, current test, reads of ComtMode[4] and
/// PosRef) through the queue to the controller stand-in; replies come back through the service's
/// events.
/// </summary>
[Collection("Controller")]
public class TuningTests
{
    [Fact]
    public void TuningCommandsReachControllerAndReadsComeBack()
    {
        Tests.CommunicationTestHelper.Connect();
        // The seeded 4321 is the value that GetPosRef's reply must contain further down.
        ControllerStandIn.Instance.SetValue(0, "POSREF", -1, 4321);
        ControllerStandIn.Instance.SetValue(0, "COMTMODE", 4, 7);
        TuningGeneralServices services = new TuningGeneralServices();
        string lastReply = null;
        int replies = 0;
        // An AutoResetEvent clears itself on each successful wait, so every WaitOne consumes
        // exactly one reply and cannot pass on an earlier signal.
        AutoResetEvent replied = new AutoResetEvent(false);
        services.ServiceEndedEvent += (s, e) => { lastReply = e.MessageFromController; replies++; replied.Set(); };

        // Cleared after Connect, so the array compared below holds only the three tuning commands.
        ControllerStandIn.Instance.ReceivedCommands.Clear();
        services.CommutBegin("A");
        Assert.True(replied.WaitOne(10000));
        services.GetComtMode5("A", true);
        Assert.True(replied.WaitOne(10000));
        services.InjectType("A");
        Assert.True(replied.WaitOne(10000));
        // ToUpper makes the comparison ignore letter case, but the order and the count must match
        // exactly.
        Assert.Equal(new[] { "ACOMTMODE[1]=1282", "ACOMTMODE[5]=1", "AINJECTTYPE=1" },
            ControllerStandIn.Instance.ReceivedCommands.Select(c => c.ToUpper()).ToArray());

        services.GetPosRef("A");
        Assert.True(replied.WaitOne(10000));
        Assert.Contains("4321", lastReply);
        services.GetComtMode4("A");
        Assert.True(replied.WaitOne(10000));
        // Trim removes '\r' and '>' characters from both ends of the reply, leaving the bare
        // seeded 7.
        Assert.Equal("7", lastReply.Trim('\r', '>'));
    }
}
