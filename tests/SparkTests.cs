using System.Collections.Generic;
using System.Threading;
using CanCommunicator;
using SparkLib;
using Xunit;

/// <summary>
/// 026: the spark page switches the ignition and injection outputs through SparkServices; each
/// switch reaches the controller stand-in as its SparkOn index and the reply ends the service.
/// </summary>
[Collection("Controller")]
public class SparkTests
{
    [Fact]
    public void OutputsAreSwitchedOnTheirSparkOnIndex()
    {
        Tests.CommunicationTestHelper.Connect();
        var services = new SparkServices();
        var replies = new List<string>();
        var replied = new AutoResetEvent(false);
        services.ServiceEndedEvent += (s, e) => { replies.Add(e.Message); replied.Set(); };
        services.ErrorEvent += (s, e) => { replies.Add(e.Message); replied.Set(); };

        services.EnableIgnition_2();
        Assert.True(replied.WaitOne(10000));
        services.EnableInjection_1();
        Assert.True(replied.WaitOne(10000));

        Assert.Equal(new[] { "OK>\r", "OK>\r" }, replies);
        Assert.Equal(1, ControllerStandIn.Instance.GetValue(0, "SPARKON", 2));
        Assert.Equal(1, ControllerStandIn.Instance.GetValue(0, "SPARKON", 3));
        Assert.Equal(0, ControllerStandIn.Instance.GetValue(0, "SPARKON", 1));

        services.DisableInjection_1();
        Assert.True(replied.WaitOne(10000));
        Assert.Equal(0, ControllerStandIn.Instance.GetValue(0, "SPARKON", 3));
    }
}
