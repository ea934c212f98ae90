/*
 * Runs the production tester's jobs against ControllerStandIn through the CommHandler from
 * CommunicationTestHelper.Connect. The jobs are: tests loaded from Tests.xml, single tests with
 * their checks and report output, the parameters download, the firmware download, and stopping a
 * running test. Run and Download turn each asynchronous job into a blocking call by waiting for
 * its end or error event. WriteFirmwareFiles puts a hex file and its .ver file in a new temp
 * folder, which each test that uses it deletes at its end. Controller values and handlers that a
 * test changes are set back or removed in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using CanCommunicator;
using Communication;
using GeneralServicesForTools;
using TesterUnit;
using Xunit;

/// <summary>
/// The production tester's jobs against the controller stand-in through the suite's queue:
/// the test list, single-action scripts with their checks, the report file, the parameters
/// download and the firmware download.
/// </summary>
[Collection("Controller")]
public class TesterTests
{
    /// <summary>The test list as TestListView.InitTestsList reads it (without the tree view).</summary>
    private static List<TestData> LoadTestsList(out int standardTestTimeMillisec)
    {
        // Stays 0 when the StandardTestTimeMillisec node is missing or not a number.
        standardTestTimeMillisec = 0;
        XmlNode testsNode = new CynevexXmlHandler("PcSuiteData\\Tests.xml").GetFileXmlData();
        List<TestData> tests = new List<TestData>();
        // Every other child is a group, and GetGroupItems appends its tests to the flat list
        // through the ref argument.
        foreach (XmlNode groupNode in testsNode.ChildNodes)
        {
            if (groupNode.Name == "StandardTestTimeMillisec")
            {
                int.TryParse(groupNode.InnerText, out standardTestTimeMillisec);
                continue;
            }
            TestData group = new TestData();
            group.FromXml(groupNode);
            group.GetGroupItems(ref tests);
        }
        return tests;
    }

    /// <summary>
    /// Starts one test in automatic mode and waits up to 60 seconds for TestEndedEvent. The 500 ms
    /// pause gives a second end event time to arrive, so a test that ends twice fails at
    /// Assert.Single.
    /// </summary>
    private static SingleTestHandler_EventArgs Run(CommHandler can, TestData test, TestsDocxReportHandler report, int standardTime)
    {
        SingleTestHandler handler = new SingleTestHandler(null, can, standardTime);
        List<SingleTestHandler_EventArgs> ends = new List<SingleTestHandler_EventArgs>();
        ManualResetEvent done = new ManualResetEvent(false);
        // The list is locked because the end event may be raised on another thread.
        handler.TestEndedEvent += (s, e) => { lock (ends) ends.Add(e); done.Set(); };
        handler.StartAutomatic(test, report, "", "", "", 0);
        Assert.True(done.WaitOne(60000), test.TestName + " did not end");
        Thread.Sleep(500);
        Assert.Single(ends);
        return ends[0];
    }

    [Fact]
    public void ScriptTestsRunThroughQueueAreCheckedAndWrittenToTheReport()
    {
        CommHandler can = Tests.CommunicationTestHelper.Connect();
        int standardTime;
        List<TestData> tests = LoadTestsList(out standardTime);
        Assert.Equal(3000, standardTime);
        TestData canTest = tests.Single(t => t.TestName == "Check the CAN Communication");
        TestData statusTest = tests.Single(t => t.TestName == "Check the status register");
        Assert.Equal(TestData.TestType.User, tests.Single(t => t.TestName == "Insert Test Data").TestTypeDesc);
        // The CAN test in the list has two actions.
        Assert.Equal(2, canTest.TestActions.Count);

        // A random name keeps repeated runs from sharing a report file.
        string reportPath = Path.Combine(Path.GetTempPath(), "AutomaticTestReport_" + Path.GetRandomFileName() + ".RTF");
        TestsDocxReportHandler report = new TestsDocxReportHandler(reportPath);
        string hex = WriteFirmwareFiles("1234");
        string package = Path.Combine(Path.GetDirectoryName(hex), "pkg.pac");
        // A blank line and a line without a colon in the package are no file entries.
        File.WriteAllText(package, "FIRMWARE: " + hex + "\r\n\r\nPackage notes\r\n");
        // The version 1234 asserted below can only come from the .ver file beside the hex named in
        // the package.
        report.WriteHeader("18/12/2026 12:00", "Tech", package, "1-2-3", "2");

        SingleTestHandler_EventArgs passed = Run(can, canTest, report, standardTime);
        Assert.Equal(TestsDocxReportHandler.TestResultTypes.Passed, passed.TestResult);
        // The CAN test writes 12345 to SPEED, which the report later shows as "12345, ".
        Assert.Equal(12345, ControllerStandIn.Instance.GetValue(0, "SPEED", -1));

        // Bit 0 of the status register set: the And-mask check fails and the value is marked.
        ControllerStandIn.Instance.SetValue(0, "STATREG", -1, 3);
        try
        {
            SingleTestHandler_EventArgs failed = Run(can, statusTest, report, standardTime);
            Assert.Equal(TestsDocxReportHandler.TestResultTypes.Failed, failed.TestResult);
            // The failed test's Description is the command whose check failed.
            Assert.Equal("AStatReg", failed.Description);
        }
        finally
        {
            ControllerStandIn.Instance.SetValue(0, "STATREG", -1, 0);
        }

        report.WriteFooter("Tech");
        report.AddTestsTotalResult(TestsDocxReportHandler.TestResultTypes.Failed);
        // 90 seconds is written as "1.50 minutes".
        report.AddDuration(TimeSpan.FromSeconds(90));
        report.Close();

        string rtf = File.ReadAllText(reportPath);
        File.Delete(reportPath);
        Directory.Delete(Path.GetDirectoryName(hex), true);
        Assert.StartsWith("{\\rtf1", rtf);
        Assert.Contains("Version: }{\\fs24\\cf1 1234}", rtf);
        Assert.Contains("Test 1: Check the CAN Communication", rtf);
        Assert.Contains("Test 2: Check the status register", rtf);
        Assert.Contains("12345, ", rtf);
        Assert.Contains("Duration: 1.50 minutes", rtf);
        Assert.DoesNotContain("DURATION", rtf);
        // The measured 3 is written in red (colour table entry of 255,0,0).
        string[] colors = rtf.Substring(rtf.IndexOf("{\\colortbl ;") + 12).Split('}')[0].Split(';');
        int red = Array.IndexOf(colors, "\\red255\\green0\\blue0") + 1;
        Assert.True(red > 0);
        // The measured value 3 and the Failed result are both written in that colour.
        Assert.Contains("\\cf" + red + " 3, }", rtf);
        Assert.Contains("{\\fs24\\b\\cf" + red + " Failed}", rtf);
    }

    [Fact]
    public void ParametersDownloadTestSendsTheFileAndFailsOnceOnError()
    {
        CommHandler can = Tests.CommunicationTestHelper.Connect();
        int standardTime;
        TestData download = LoadTestsList(out standardTime).Single(t => t.TestName == "Download Controller Parameters");
        // Reset to 0, so the value written by the download can be seen.
        ControllerStandIn.Instance.SetValue(0, "INTARGETTIME", -1, 0);

        // A null report means nothing is written to a file.
        Assert.Equal(TestsDocxReportHandler.TestResultTypes.Passed, Run(can, download, null, standardTime).TestResult);
        // After the download, SPEED reads 10000 and INTARGETTIME reads 5.
        Assert.Equal(10000, ControllerStandIn.Instance.GetValue(0, "SPEED", -1));
        Assert.Equal(5, ControllerStandIn.Instance.GetValue(0, "INTARGETTIME", -1));

        // An ERR on the last line ends the test once, as failed.
        ControllerStandIn.Instance.Handlers["INTARGETTIME"] = request => { ControllerStandIn.Instance.ReplyError(12); return true; };
        try
        {
            // Run's Assert.Single checks that the failed test ends exactly once.
            Assert.Equal(TestsDocxReportHandler.TestResultTypes.Failed, Run(can, download, null, standardTime).TestResult);
        }
        finally
        {
            ControllerStandIn.Instance.Handlers.Remove("INTARGETTIME");
        }
    }

    /// <summary>
    /// Creates a random folder under the temp path, writes a three-record hex file there and the
    /// version text to firmware.ver beside it, and returns the hex path.
    /// </summary>
    private static string WriteFirmwareFiles(string version)
    {
        string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        Directory.CreateDirectory(folder);
        string hex = Path.Combine(folder, "firmware.hex");
        File.WriteAllText(hex, ":10000000000102030405060708090A0B0C0D0E0F78\r\n:0400100010111213A6\r\n:00000001FF\r\n");
        File.WriteAllText(Path.Combine(folder, "firmware.ver"), version + "\r\n");
        return hex;
    }

    /// <summary>
    /// A DownloadFirmware object can be passed in so a test can reuse it. isOk is true only when
    /// ProcessStopedEvent fired. GetNumOfFileLines must count the three records that
    /// WriteFirmwareFiles writes.
    /// </summary>
    private static string Download(CommHandler can, string hex, string password, out bool isOk, DownloadFirmware download = null)
    {
        download = download ?? new DownloadFirmware();
        string result = null;
        bool ok = false;
        ManualResetEvent done = new ManualResetEvent(false);
        download.ProcessStopedEvent += (s, e) => { result = e.Message; ok = true; done.Set(); };
        download.ErrorEvent += (s, e) => { result = e.Message; done.Set(); };
        download.ReadFileData(hex);
        Assert.Equal(3, download.GetNumOfFileLines());
        download.StartDownload(can, password, 3000);
        Assert.True(done.WaitOne(60000));
        isOk = ok;
        return result;
    }

    [Fact]
    public void FirmwareDownloadSendsPasswordAndLinesAndChecksTheVersion()
    {
        CommHandler can = Tests.CommunicationTestHelper.Connect();
        // The .ver file gets the same number as identity entry 4, so the version check passes.
        int reportedVersion = ControllerStandIn.Instance.Identity[4];
        string hex = WriteFirmwareFiles(reportedVersion.ToString());
        // Cleared so the assertion sees only what this download wrote.
        FirmwareStandIn.Firmware = null;
        bool isOk;

        DownloadFirmware firstDownload = new DownloadFirmware();
        string message = Download(can, hex, FirmwareStandIn.Password, out isOk, firstDownload);
        Assert.True(isOk, message);
        // Every non-empty hex line must reach the controller, in order.
        Assert.Equal(File.ReadAllLines(hex).Where(l => l != "").ToList(), FirmwareStandIn.Firmware);

        // A second download on the same object sends its download command as the first did.
        FirmwareStandIn.Firmware = null;
        message = Download(can, hex, FirmwareStandIn.Password, out isOk, firstDownload);
        Assert.True(isOk, message);
        Assert.Equal(3, FirmwareStandIn.Firmware.Count);
        // A command later queued for a link that is not open is no error of the ended download.
        string lateError = null;
        firstDownload.ErrorEvent += (s, e) => lateError = e.Message;
        IxveDor.DalvaTroCommunicator.Instance.Send(0, "AVER\r", null);
        Assert.Null(lateError);

        FirmwareStandIn.Firmware = null;
        // A wrong password ends the download before any firmware line is sent.
        message = Download(can, hex, "wrong", out isOk);
        Assert.False(isOk);
        Assert.StartsWith("Password reply", message);
        Assert.Null(FirmwareStandIn.Firmware);

        // A controller that reports another version than the package's .ver fails the check.
        File.WriteAllText(Path.ChangeExtension(hex, ".ver"), (reportedVersion + 100).ToString());
        message = Download(can, hex, FirmwareStandIn.Password, out isOk);
        Assert.False(isOk);
        Assert.StartsWith("VersionRequest reply", message);
        // Reported 100 reads 0.1, a text the package's 0.120 also holds: still another version.
        File.WriteAllText(Path.ChangeExtension(hex, ".ver"), (reportedVersion + 20).ToString());
        message = Download(can, hex, FirmwareStandIn.Password, out isOk);
        Assert.False(isOk);
        Assert.StartsWith("VersionRequest reply", message);
        // The temp folder is removed only after the last download has used it.
        Directory.Delete(Path.GetDirectoryName(hex), true);
    }

    [Fact]
    public void FirmwareFunctionTestOfTheListDownloadsWithTheSavedPassword()
    {
        CommHandler can = Tests.CommunicationTestHelper.Connect();
        int standardTime;
        TestData firmwareTest = LoadTestsList(out standardTime).Single(t => t.TestName == "Download Controller Firmware");
        string hex = WriteFirmwareFiles(ControllerStandIn.Instance.Identity[4].ToString());
        FirmwareStandIn.Firmware = null;
        // The function test downloads with the password saved under PASSWORD_SETTINGS_KEY, so it
        // is stored first.
        SettingsHandler.Instance.SetSettingsData(RunDownloadFirmwareTest.PASSWORD_SETTINGS_KEY, FirmwareStandIn.Password);

        SingleTestHandler handler = new SingleTestHandler(null, can, standardTime);
        SingleTestHandler_EventArgs end = null;
        ManualResetEvent done = new ManualResetEvent(false);
        handler.TestEndedEvent += (s, e) => { end = e; done.Set(); };
        // The hex path is passed as the fourth argument of StartAutomatic.
        handler.StartAutomatic(firmwareTest, null, "", hex, "", 0);

        Assert.True(done.WaitOne(60000));
        Assert.Equal(TestsDocxReportHandler.TestResultTypes.Passed, end.TestResult);
        Assert.Equal(3, FirmwareStandIn.Firmware.Count);
        Directory.Delete(Path.GetDirectoryName(hex), true);
    }

    [Fact]
    public void StopDuringAStepEndsTheTestAsFailed()
    {
        // The test is built in code: a single Delay step of 1000 ms.
        TestData test = new TestData();
        test.AddTestSingleAction(new TestSingleAction(TestSingleAction.TestActionType.Delay, "", 1000, 0, 0));
        AutomatedTestHandling handling = new AutomatedTestHandling(3000, null, null);
        bool? passed = null;
        handling.EndOfTestEventHandler += (s, e) => passed = e.IsPassed;
        // A Delay step blocks the starting thread, so Stop comes from this one while it waits.
        Thread run = new Thread(() => handling.StartTest(test, "", "", "", 0));
        run.Start();
        // The 300 ms pause lets the Delay step start before Stop is called.
        Thread.Sleep(300);
        handling.Stop();
        // Join waits until StartTest has returned on the other thread.
        run.Join();
        // Assert.False also fails on null, so the end event must have fired, and with IsPassed
        // false.
        Assert.False(passed);
    }
}
