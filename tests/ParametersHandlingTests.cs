/*
 * Checks the .par parameter file round trip, the reader's parsing rules and the summary text of an
 * upload or download. A final test, run against ControllerStandIn, checks that three save commands
 * reach the controller and that a reply for each comes back through MessageReceivedEvent. The file
 * tests use fresh temp paths and need no connection.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using CanCommunicator;
using Communication;
using ParametersHandling;
using Xunit;

public class ParametersHandlingTests
{
    private static string TempPar()
    {
        // GetRandomFileName gives a new name on each call, so tests never share a file.
        return Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".par");
    }

    [Fact]
    public void WrittenFileReadsBackAsNameValueLines()
    {
        string path = TempPar();
        // The writer puts a header line before the parameters; it starts with //, as checked
        // below, so the reader skips it as a comment.
        ParametersFileWriter writer = new ParametersFileWriter(path, "TestDrive", "1.234");
        writer.AddParameter("AKp", 10);
        writer.AddParameter("BMapLength[2]", -5);
        writer.Close();

        List<string> lines = new ParametersFileReader().ReadAllParameters(path);

        Assert.Equal(new List<string> { "AKp=10", "BMapLength[2]=-5" }, lines);
        Assert.StartsWith("//", File.ReadAllLines(path)[0]);
        File.Delete(path);
    }

    [Fact]
    public void ReaderStripsBlanksSkipsIndentedCommentsAndRejectsLineWithoutEqualSign()
    {
        string path = TempPar();
        // Blanks inside a line are removed, so "A Kp = 1 0" reads as AKp=10, while the empty line
        // and the tab-indented comment yield nothing.
        File.WriteAllText(path, "\r\n\t// comment\r\nA Kp = 1 0\r\n");
        Assert.Equal(new List<string> { "AKp=10" }, new ParametersFileReader().ReadAllParameters(path));

        File.WriteAllText(path, "AKp=10\r\n \t\r\nAKi=5\r\n  \r\n");   // lines of blanks only are skipped as empty ones
        Assert.Equal(new List<string> { "AKp=10", "AKi=5" }, new ParametersFileReader().ReadAllParameters(path));

        File.WriteAllText(path, "AKp=10\r\nAKi 5\r\n");
        // A non-blank line without = fails the whole read instead of being skipped.
        Assert.Throws<ParametersFileReader.ParametersFileReader_InvalidLine_Exception>(
            () => new ParametersFileReader().ReadAllParameters(path));
        File.Delete(path);
    }

    [Fact]
    public void SummaryReportsCountsAndLinkFailureOfUpload()
    {
        ParametersHandleSummary summary = new ParametersHandleSummary();
        summary.NumberOfParameters = 3;
        // With no successes counted, an upload with these flags reports only Err, while a download
        // with both flags false gives other text.
        Assert.Equal("Err", summary.GetSummaryDescription("uploaded", false, true));
        Assert.NotEqual("Err", summary.GetSummaryDescription("downloaded", false, false));

        summary.NumberOfSuccess = 2;
        summary.NumberOfErrors = 1;
        // With 2 successes and 1 error out of 3, the text reads "2 of 3 parameters uploaded" with
        // "1 errors", and this call also adds "cancelled".
        string text = summary.GetSummaryDescription("uploaded", true, true);
        Assert.Contains("2 of 3 parameters uploaded", text);
        Assert.Contains("1 errors", text);
        Assert.Contains("cancelled", text);
    }
}

/// <summary>
/// The save-to-flash commands a parameters download ends with, through the queue and the
/// controller stand-in; replies reach the callback of the services object.
/// </summary>
[Collection("Controller")]
public class ParametersHandlingServicesTests
{
    [Fact]
    public void SaveCommandsReachControllerAndRepliesComeBack()
    {
        CommHandler commHandler = Tests.CommunicationTestHelper.Connect();
        // Clearing the shared list leaves only this test's commands for the check below.
        ControllerStandIn.Instance.ReceivedCommands.Clear();
        List<string> replies = new List<string>();
        ManualResetEvent done = new ManualResetEvent(false);
        ParametersHandlingServices services = new ParametersHandlingServices();
        // done is set on the third reply, one for each of the three calls below.
        services.MessageReceivedEvent += (s, e) => { replies.Add(e.MessageSend); if (replies.Count == 3) done.Set(); };

        services.Save(commHandler);
        services.SaveErrTab(commHandler);
        services.CalcFilter(commHandler);

        Assert.True(done.WaitOne(30000));
        // Commands are upper-cased and filtered to these three, so case and other traffic don't
        // matter, but their order does.
        Assert.Equal(new[] { "ASAVE", "ASAVEERRTAB", "ACALCFILTERS" },
            ControllerStandIn.Instance.ReceivedCommands.Select(c => c.ToUpper())
                .Where(c => c == "ASAVE" || c == "ASAVEERRTAB" || c == "ACALCFILTERS").ToArray());
    }
}
