/*
 * Tests IdentificationLib in three classes. IdentificationFileTests writes and reads .ais setup
 * files and appends run results to .afr graph files, checking them with XPath.
 * IdentificationCalculationTests covers the pure calculations: added frequencies, merging them
 * into the table, amplitude limits, phase unwrapping and frequency ordering.
 * IdentificationRunTests runs RunIdentification on axis "A" against ControllerStandIn.Instance.
 * PrepareController sets canned result values and clears the command log, and the tests then check
 * the commands sent and the events raised. Temporary files go into an IdentificationTests folder
 * under the temp path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using CanCommunicator;
using GeneralServicesForTools;
using IdentificationLib;
using Tests;
using Xunit;

public class IdentificationFileTests
{
    private static string TempFile(string name)
    {
        // CreateDirectory does nothing when the folder already exists, so every call can make it.
        string dir = Path.Combine(Path.GetTempPath(), "IdentificationTests");
        Directory.CreateDirectory(dir);
        return Path.Combine(dir, name);
    }

    [Fact]
    public void AisFileKeepsAllFourSectionsAndAMissingSectionGivesDefaults()
    {
        string path = TempFile("setup.ais");
        GeneralSetupData setup = new GeneralSetupData { BiasToAddToExcitation = 1.5, NumberOfPeriodsToAnalyze = 6, NumberOfPoitsPerPeriod = 40, MaximalExcitationAmplitude = 300, MinimalExcitationAmplitude = 5 };
        ProtectionsData protections = new ProtectionsData { MinimalOutputAmplitude = 2, MaximalOutputAmplitude = 900, MaximalPositionError = 1234 };
        AutomationData automation = new AutomationData { AutomaticFrequencyGrid = true, AdditionalCycle = 3, MaximalPhaseChange = 12.5, IsRecordTheLastResultEvenIfItsStillBad = false, IsStopIdentificationAndAlarmAboutFailure = true };
        List<ExcitationTableData> table = new List<ExcitationTableData>
        {
            new ExcitationTableData { Frequency = 10.5, Amplitude = 100, SettingTime = 200 },
            new ExcitationTableData { Frequency = 20, Amplitude = 150.5, SettingTime = 100 },
        };

        // The four sections are written in one call and read back through out parameters.
        new ReadWriteAisFile().Write(path, setup, protections, table, automation);
        GeneralSetupData readSetup; ProtectionsData readProtections; List<ExcitationTableData> readTable; AutomationData readAutomation;
        new ReadWriteAisFile().Read(path, out readSetup, out readProtections, out readTable, out readAutomation);

        Assert.Equal(1.5, readSetup.BiasToAddToExcitation);
        Assert.Equal(40, readSetup.NumberOfPoitsPerPeriod);
        Assert.Equal(5, readSetup.MinimalExcitationAmplitude);
        Assert.Equal(1234, readProtections.MaximalPositionError);
        Assert.Equal(new[] { 10.5, 20 }, readTable.Select(r => r.Frequency));
        Assert.Equal(new[] { 100.0, 150.5 }, readTable.Select(r => r.Amplitude));   // a calculated amplitude keeps its fraction
        Assert.True(readAutomation.AutomaticFrequencyGrid);
        Assert.Equal(3, readAutomation.AdditionalCycle);
        Assert.Equal(12.5, readAutomation.MaximalPhaseChange);
        Assert.True(readAutomation.IsStopIdentificationAndAlarmAboutFailure);

        // Only the excitation table: the other sections come back with their defaults.
        File.WriteAllText(path, "<?xml version=\"1.0\"?>\r\n<IdentificationSetup><ExcitationTable><ExcitationData><Frequency>30</Frequency><Amplitude>50</Amplitude><SettingTime>100</SettingTime></ExcitationData></ExcitationTable></IdentificationSetup>");
        new ReadWriteAisFile().Read(path, out readSetup, out readProtections, out readTable, out readAutomation);
        // The expected values come from new instances, so the checks follow the default values
        // whatever they are.
        Assert.Equal(new GeneralSetupData().NumberOfPeriodsToAnalyze, readSetup.NumberOfPeriodsToAnalyze);
        Assert.Equal(new ProtectionsData().MaximalOutputAmplitude, readProtections.MaximalOutputAmplitude);
        Assert.Equal(new AutomationData().AutomaticFrequencyGrid, readAutomation.AutomaticFrequencyGrid);
        // Assert.Single fails unless exactly one row was read, and it returns that row.
        Assert.Equal(30, Assert.Single(readTable).Frequency);
    }

    [Fact]
    public void AisExcitationRowIsReadWithItsFieldsInAnyOrderAndAComment()
    {
        string path = TempFile("order.ais");
        // Amplitude comes before Frequency and a comment node leads the row. The reader matches
        // fields by element name and skips the comment.
        File.WriteAllText(path, "<IdentificationSetup><ExcitationTable><ExcitationData><!-- hand edited --><Amplitude>50</Amplitude><Frequency>30</Frequency><SettingTime>100</SettingTime></ExcitationData>"
            + "<ExcitationData><Frequency>40</Frequency><Amplitude>60</Amplitude><SettingTime>90</SettingTime></ExcitationData></ExcitationTable></IdentificationSetup>");
        GeneralSetupData setup; ProtectionsData protections; List<ExcitationTableData> table; AutomationData automation;
        new ReadWriteAisFile().Read(path, out setup, out protections, out table, out automation);
        // The rows keep their order in the file.
        Assert.Equal(new[] { 30.0, 40 }, table.Select(r => r.Frequency));
        Assert.Equal(new[] { 50.0, 60 }, table.Select(r => r.Amplitude));
    }

    /// <summary>
    /// A result file as InitiatAfrFile starts it (a Graph with the gain and the phase chart). The
    /// tests append to it: a new file needs Charter's ChartData, whose WPF colours cannot load
    /// under Mono.
    /// </summary>
    internal static string AfrFile(string name)
    {
        string path = TempFile(name);
        // The gain chart comes first and the phase chart second. The tests address them by
        // position as Chart[1] and Chart[2].
        File.WriteAllText(path, "<?xml version=\"1.0\"?>\r\n<Graph><Chart><ChartTitle>Gain [dB]</ChartTitle></Chart><Chart><ChartTitle>Phase [deg]</ChartTitle></Chart></Graph>");
        return path;
    }

    internal static List<string> Texts(XmlDocument document, string path)
    {
        // Returns the InnerText of each node the XPath selects, in document order.
        return document.SelectNodes(path).Cast<XmlNode>().Select(n => n.InnerText).ToList();
    }

    [Fact]
    public void AfrFileGetsALineAndItsDataSourcesForEveryRun()
    {
        string file = AfrFile("runs.afr");
        List<ExcitationTableData> table = new List<ExcitationTableData>
        {
            new ExcitationTableData { Frequency = 10 }, new ExcitationTableData { Frequency = 20 },
        };
        List<IdentificationOutputData> firstRun = new List<IdentificationOutputData>
        {
            new IdentificationOutputData { Gain = -3, Phase = -10, HarmonicsQuality = 1, NoiseQuality = 2 },
            new IdentificationOutputData { Gain = -6, Phase = -20, HarmonicsQuality = 3, NoiseQuality = 4 },
        };
        List<IdentificationOutputData> secondRun = new List<IdentificationOutputData>
        {
            new IdentificationOutputData { Gain = -4, Phase = -11 }, new IdentificationOutputData { Gain = -7, Phase = -21 },
        };
        WriteToIdentificationFile writer = new WriteToIdentificationFile();
        List<string> written = new List<string>();
        bool stopped = false;
        // The event message is the file path, one per run that wrote results.
        writer.ARFFilEvent += (s, e) => written.Add(e.Message);
        writer.StopEvent += (s, e) => stopped = true;
        // The last argument is the run index. Index 0 writes lines and data sources with the
        // suffix _1, and index 1 with _2.
        writer.Write(table, firstRun, true, file, 0);
        writer.Write(table, secondRun, true, file, 1);
        // A run with no outputs raises StopEvent and writes nothing.
        writer.Write(table, new List<IdentificationOutputData>(), true, file, 2);

        Assert.Equal(new[] { file, file }, written);
        Assert.True(stopped);   // no results: nothing written
        XmlDocument document = new XmlDocument();
        document.Load(file);
        Assert.Equal(new[] { "Gain_1", "Gain_2" }, Texts(document, "Graph/Chart[1]/ChartLines/Line/LineName"));
        Assert.Equal(new[] { "Phase_1", "Phase_2" }, Texts(document, "Graph/Chart[2]/ChartLines/Line/LineName"));
        // Each run's line takes the next colour from m_OptionalColors, starting at the first.
        Assert.Equal(WriteToAFRFile.m_OptionalColors.Take(2), Texts(document, "Graph/Chart[1]/ChartLines/Line/LineColor"));
        // Each run adds five data sources, always in the order gain, phase, harmonics quality,
        // noise quality and frequency.
        Assert.Equal(new[] { "Gain_1", "Phase_1", "HarmonicsQuality_1", "NoiseQuality_1", "Frequency_1", "Gain_2", "Phase_2", "HarmonicsQuality_2", "NoiseQuality_2", "Frequency_2" },
            Texts(document, "Graph/DataSource/Name"));
        Assert.Equal(new[] { "-4", "-7" }, Texts(document, "Graph/DataSource[Name='Gain_2']/DataList/*"));
        Assert.Equal(new[] { "1", "3" }, Texts(document, "Graph/DataSource[Name='HarmonicsQuality_1']/DataList/*"));
        // The frequency values come from the excitation table, not from the outputs.
        Assert.Equal(new[] { "10", "20" }, Texts(document, "Graph/DataSource[Name='Frequency_2']/DataList/*"));
        // The phase line of run 2 is plotted against that run's own frequency source.
        Assert.Equal("Frequency_2", Texts(document, "Graph/DataSource[Name='Phase_2']/XAxisDataSource").Single());
    }
}

public class IdentificationCalculationTests
{
    /// <summary>
    /// Defaults of amplitude 100 and setting time 50 let a row be built from its frequency alone.
    /// </summary>
    private static ExcitationTableData Row(double frequency, double amplitude = 100, double settingTime = 50)
    {
        return new ExcitationTableData { Frequency = frequency, Amplitude = amplitude, SettingTime = settingTime };
    }

    private static IdentificationOutputData Output(double gain, double phase, double positionAmplitude = 100)
    {
        return new IdentificationOutputData { Gain = gain, Phase = phase, PositionAmplitude = positionAmplitude };
    }

    [Fact]
    public void MidpointsAreAddedWhereGainOrPhaseJumpsAndMergedInOrder()
    {
        // A neighbouring pair needs a midpoint when its gain changes by more than 3 or its phase
        // by more than 30.
        AutomationData automation = new AutomationData { MaximalGainChange = 3, MaximalPhaseChange = 30 };
        List<ExcitationTableData> table = new List<ExcitationTableData> { Row(10, 100, 40), Row(20, 120, 60), Row(40, 140, 80), Row(80, 160, 90) };
        // 10->20: small change; 20->40: gain jump; 40->80: phase jump.
        List<IdentificationOutputData> outputs = new List<IdentificationOutputData> { Output(0, -10), Output(-1, -20), Output(-8, -30), Output(-9, -90) };

        // Only the new rows are returned. For example, 20 to 40 changes the gain by 7, which is
        // more than 3, and 40 to 80 changes the phase by 60, which is more than 30.
        List<ExcitationTableData> added = new CalculateAdditionalFrequencies().Calculate(table, new GeneralSetupData(), automation, outputs);

        // Each new frequency is the mean of its neighbours: (20+40)/2 = 30 and (40+80)/2 = 60.
        Assert.Equal(new[] { 30.0, 60 }, added.Select(r => r.Frequency));
        Assert.Equal(new[] { 120.0, 140 }, added.Select(r => r.Amplitude));   // lower neighbour's amplitude
        Assert.Equal(new[] { 80.0, 90 }, added.Select(r => r.SettingTime));   // upper neighbour's setting time

        List<IdentificationOutputData> addedOutputs = new List<IdentificationOutputData> { Output(-5, -25), Output(-8.5, -60) };
        // Both ref lists are merged by frequency, and each added output goes beside its row.
        new InsertAdditionalDataToOriginal().InsertExcitationTableData(added, addedOutputs, ref table, ref outputs);
        Assert.Equal(new[] { 10.0, 20, 30, 40, 60, 80 }, table.Select(r => r.Frequency));
        Assert.Equal(new[] { 0, -1, -5, -8, -8.5, -9 }, outputs.Select(o => o.Gain));
    }

    [Fact]
    public void AMergedRowWithoutAnOutputIsLeftOutSoTheListsStayAligned()
    {
        List<ExcitationTableData> table = new List<ExcitationTableData> { Row(10), Row(40) };
        List<IdentificationOutputData> outputs = new List<IdentificationOutputData> { Output(0, -10), Output(-8, -30) };
        // Two rows are added but only one output: row 20 pairs with it, and row 30 is dropped.
        new InsertAdditionalDataToOriginal().InsertExcitationTableData(new List<ExcitationTableData> { Row(20), Row(30) },
            new List<IdentificationOutputData> { Output(-1, -20) }, ref table, ref outputs);
        Assert.Equal(new[] { 10.0, 20, 40 }, table.Select(r => r.Frequency));
        Assert.Equal(new[] { 0.0, -1, -8 }, outputs.Select(o => o.Gain));
    }

    [Fact]
    public void AutomaticAmplitudeScalesToTheRequiredOutputWithinTheAllowedChange()
    {
        // Required output 100 at 10 Hz to 50 at 110 Hz: 75 at 60 Hz; measured 50 with amplitude 2 -> 3.
        Assert.Equal(3, CalculateAdditionalFrequencies.CalculateAmplitude(10, 110, 100, 50, 60, 10, 50, 2), 6);
        // A measured output of 0 throws CalculateAdditionalFrequencies_Exception.
        Assert.Throws<CalculateAdditionalFrequencies_Exception>(() => CalculateAdditionalFrequencies.CalculateAmplitude(10, 110, 100, 50, 60, 10, 0, 2));

        GeneralSetupData setup = new GeneralSetupData { MinimalExcitationAmplitude = 10, MaximalExcitationAmplitude = 200 };
        AutomationData automation = new AutomationData { MaximalAllowedAmplitudeChange = 30 };
        AmplitudeValidation validation = new AmplitudeValidation();
        // From a current amplitude of 100 with an allowed change of 30, a request of 500 is held
        // to 130 and a request of 1 to 70.
        Assert.Equal(130, validation.GetValidAmplitude(500, Row(1, 100), setup, automation));
        Assert.Equal(70, validation.GetValidAmplitude(1, Row(1, 100), setup, automation));
        // For a current amplitude of 20, the lower bound from the change limit falls below the
        // minimum of 10, so the result is 10.
        Assert.Equal(10, validation.GetValidAmplitude(1, Row(1, 20), setup, automation));
        // A value above MaximalExcitationAmplitude is cut to 200.
        Assert.Equal(200, validation.CheckMaximalExcitationAmplitude(250, setup, automation));
    }

    [Fact]
    public void PhaseIsUnwrappedFromANegativeStart()
    {
        List<double> phase = new BuildPhaseVector().RecalculatePhase(new List<double> { 10, -170, 170, 100, -100 });
        // The first value 10 becomes -350 so the curve starts negative. Each next step uses the
        // change within ±180: 10 to -170 is -180, giving -530; -170 to 170 is -20, giving -550;
        // 100 to -100 is +160, giving -460.
        Assert.Equal(new List<double> { -350, -530, -550, -620, -460 }, phase);
    }

    [Fact]
    public void ExcitationRowsAreOrderedByFrequency()
    {
        List<ExcitationTableData> rows = new List<ExcitationTableData> { Row(50), Row(5), Row(20) };
        // The comparer orders the rows by ascending frequency.
        rows.Sort(new ExitationTableDataComparer());
        Assert.Equal(new[] { 5.0, 20, 50 }, rows.Select(r => r.Frequency));
    }
}

[Collection("Controller")]
public class IdentificationRunTests
{
    /// <summary>
    /// Full runs go through several controller round trips per frequency, so these waits are longer
    /// than the other tests' 30 seconds.
    /// </summary>
    private const int WAIT_MS = 120000;

    private static List<ExcitationTableData> Table(params double[] frequencies)
    {
        return frequencies.Select(f => new ExcitationTableData { Frequency = f, Amplitude = 100, SettingTime = 10 }).ToList();
    }

    private static ControllerStandIn PrepareController()
    {
        CommunicationTestHelper.Connect();
        ControllerStandIn controller = ControllerStandIn.Instance;
        // Tell the canned gain and phase apart from the other IDENRESULTS entries, which the run
        // also reads.
        controller.SetValue(0, "IDENRESULTS", 5, -1234);   // gain * 100
        controller.SetValue(0, "IDENRESULTS", 6, -4500);   // phase * 100
        controller.SetValue(0, "IDENRESULTS", 3, 1);
        controller.SetValue(0, "IDENRESULTS", 4, 2);
        controller.SetValue(0, "IDENRESULTS", 7, 500);
        // CONFLT 0 means the fault check after each frequency sees no fault.
        controller.SetValue(0, "CONFLT", -1, 0);
        // The controller's thread appends to ReceivedCommands, so the list is cleared under its
        // lock.
        lock (controller.ReceivedCommands) controller.ReceivedCommands.Clear();
        return controller;
    }

    private static List<string> Commands(ControllerStandIn controller)
    {
        // Copies the log under the lock, so the assertions work on a snapshot while commands may
        // still arrive.
        lock (controller.ReceivedCommands) return new List<string>(controller.ReceivedCommands);
    }

    [Fact]
    public void IdentificationRunsOverTheTableAndConcludesWithTheResultFile()
    {
        ControllerStandIn controller = PrepareController();
        RunIdentification run = new RunIdentification();
        IdentificationConclusion_EventArgs conclusion = null;
        ManualResetEvent ended = new ManualResetEvent(false);
        List<string> started = new List<string>();
        run.StartOneFrequencyHandlingEvent += (s, e) => started.Add(e.Message);
        run.IdentificationEndedEvent += (s, e) => { conclusion = e; ended.Set(); };

        string file = IdentificationFileTests.AfrFile("run.afr");
        // The arguments are the axis, setup, protections, a table of 100 and 200, automation,
        // true, the result file and run index 0.
        run.Start("A", new GeneralSetupData(), new ProtectionsData(), Table(100, 200), new AutomationData(), true, file, 0);

        Assert.True(ended.WaitOne(WAIT_MS));
        Assert.False(run.IsEndedWithError);
        // The first frequency is run twice (settling) and its first result dropped.
        Assert.Equal(new[] { "100.00|100", "100.00|100", "200.00|100" }, started);
        Assert.Equal(new[] { 100.0, 200 }, conclusion.ExcitationTableDataList.Select(r => r.Frequency));
        Assert.Equal(file, conclusion.GraphFile);
        List<string> commands = Commands(controller);
        Assert.Contains("AINJECTFREQ=20000", commands);
        Assert.Contains("AMAXPOSERR=" + (int)new ProtectionsData().MaximalPositionError, commands);
        // There are three calculations: 100 twice and 200 once.
        Assert.Equal(3, commands.Count(c => c == "ACALCIDEN"));
        // Result index 7 is read once per calculation.
        Assert.Equal(3, commands.Count(c => c == "AIDENRESULTS[7]"));

        XmlDocument document = new XmlDocument();
        document.Load(conclusion.GraphFile);
        // Run index 0 writes Gain_1. -1234 / 100 = -12.34 for each of the two kept frequencies,
        // without the dropped settling result.
        Assert.Equal(new[] { "-12.34", "-12.34" }, IdentificationFileTests.Texts(document, "Graph/DataSource[Name='Gain_1']/DataList/*"));
        Assert.Equal(new[] { "-45", "-45" }, IdentificationFileTests.Texts(document, "Graph/DataSource[Name='Phase_1']/DataList/*"));
    }

    [Fact]
    public void PauseHoldsTheNextFrequencyUntilContinueAndStopEndsTheRun()
    {
        ControllerStandIn controller = PrepareController();
        RunIdentification run = new RunIdentification();
        ManualResetEvent handled = new ManualResetEvent(false);
        ManualResetEvent stopped = new ManualResetEvent(false);
        bool concluded = false;
        run.OneFrequencyHandledEvent += (s, e) => handled.Set();
        run.StoppedEvent += (s, e) => stopped.Set();
        run.IdentificationEndedEvent += (s, e) => concluded = true;

        run.Start("A", new GeneralSetupData(), new ProtectionsData(), Table(50, 60, 70), new AutomationData(), true, IdentificationFileTests.AfrFile("paused.afr"), 0);
        // Pausing right after Start lets the frequency in progress finish but holds the next one.
        run.PauseContinueIdentification();
        Assert.True(handled.WaitOne(WAIT_MS));
        // Two seconds give a next frequency time to start if the pause were not holding it.
        Thread.Sleep(2000);
        // Paused: the frequency in progress finished, the next one was not started.
        Assert.Equal(1, Commands(controller).Count(c => c == "ACALCIDEN"));

        run.PauseContinueIdentification();
        // Continue and then Stop at once: the run ends with a stop, and no further frequency is
        // calculated.
        run.StopIdentification();
        Assert.True(stopped.WaitOne(WAIT_MS));
        Assert.False(concluded);
        // The motor is switched off when the run stops.
        Assert.Contains("AMOTORON=0", Commands(controller));
        Assert.Equal(1, Commands(controller).Count(c => c == "ACALCIDEN"));
    }

    [Fact]
    public void ControllerFaultAfterAFrequencyEndsTheRunWithoutCalculating()
    {
        ControllerStandIn controller = PrepareController();
        // A nonzero CONFLT is read as a fault after the first frequency.
        controller.SetValue(0, "CONFLT", -1, 5);
        try
        {
            RunIdentification run = new RunIdentification();
            ManualResetEvent stopped = new ManualResetEvent(false);
            bool concluded = false;
            List<string> started = new List<string>();
            run.StartOneFrequencyHandlingEvent += (s, e) => started.Add(e.Message);
            run.IdentificationEndedEvent += (s, e) => concluded = true;
            run.StoppedEvent += (s, e) => stopped.Set();

            run.Start("A", new GeneralSetupData(), new ProtectionsData(), Table(100, 200), new AutomationData(), true, IdentificationFileTests.AfrFile("fault.afr"), 0);

            // Under Mono the fault dialog answers "no" to going on and to ending on error: the run
            // ends, and with no result to write it reports a stop.
            Assert.True(stopped.WaitOne(WAIT_MS));
            Assert.False(concluded);
            Assert.Equal(new[] { "100.00|100" }, started);
            // The fault was read through ACONFLT, and no calculation was started.
            Assert.Contains("ACONFLT", Commands(controller));
            Assert.DoesNotContain("ACALCIDEN", Commands(controller));
        }
        finally
        {
            // The controller is shared by the collection's tests, so the fault is cleared even
            // when an assertion fails.
            controller.SetValue(0, "CONFLT", -1, 0);
        }
    }

    [Theory]
    [InlineData("INJECTFREQ")]   // a pre-identification command
    [InlineData("CALCIDEN")]
    [InlineData("IDENRESULTS")]  // a result read
    public void CommandTheControllerLeavesUnansweredEndsTheRunOnError(string mnemonic)
    {
        ControllerStandIn controller = PrepareController();
        // The handler returns true without replying, so the command is swallowed and times out in
        // the queue.
        controller.Handlers[mnemonic] = request => true;   // no reply: the command times out
        try
        {
            RunIdentification run = new RunIdentification();
            ManualResetEvent ended = new ManualResetEvent(false);
            run.IdentificationEndedEvent += (s, e) => ended.Set();
            run.Start("A", new GeneralSetupData(), new ProtectionsData(), Table(100), new AutomationData(), true, IdentificationFileTests.AfrFile("timeout.afr"), 0);
            Assert.True(ended.WaitOne(30000));
            Assert.True(run.IsEndedWithError);
        }
        finally
        {
            // The handler is removed so later tests get normal replies for this mnemonic.
            controller.Handlers.Remove(mnemonic);
        }
    }

    [Fact]
    public void BadQualityIsRetriedWithALargerAmplitudeThenKeptOrAlarmed()
    {
        ControllerStandIn controller = PrepareController();
        // Noise quality improves with the injected amplitude: 1000 / amplitude.
        controller.Handlers["CALCIDEN"] = request =>
        {
            // Math.Max keeps the divisor at least 1, so an amplitude of 0 cannot divide by zero.
            controller.SetValue(request.Axis, "IDENRESULTS", 4, 1000 / Math.Max(1, controller.GetValue(request.Axis, "INJECTCURRAMP", -1)));
            // The handler replies OK itself because it takes over the normal CALCIDEN handling.
            controller.ReplyOk();
            return true;
        };
        try
        {
            // Noise quality above 6 counts as bad. Each retry adds 50 to the amplitude, for up to
            // two more trials.
            AutomationData automation = new AutomationData
            {
                AutomaticExcitationAmplitudeByResultsQuality = true, NoiseQualityUpperThreshold = 6, HarmonicQualityUpperThreshold = 10,
                AmplitudeAdditionInEachTrial = 50, NumberOfAdditionalTrials = 2,
            };
            RunIdentification run = new RunIdentification();
            ManualResetEvent ended = new ManualResetEvent(false);
            run.IdentificationEndedEvent += (s, e) => ended.Set();
            run.Start("A", new GeneralSetupData(), new ProtectionsData(), Table(100), automation, true, IdentificationFileTests.AfrFile("quality.afr"), 0);
            Assert.True(ended.WaitOne(WAIT_MS));
            Assert.False(run.IsEndedWithError);
            // Each run of 100 Hz (the first one twice): 1000/100 = 10 > 6, again with 150: 6 is good.
            Assert.Equal(new[] { "AINJECTCURRAMP=100", "AINJECTCURRAMP=150", "AINJECTCURRAMP=100", "AINJECTCURRAMP=150" },
                Commands(controller).Where(c => c.StartsWith("AINJECTCURRAMP=")));

            // Still bad after all trials, and the automation says stop and alarm: the run ends on error.
            automation.NoiseQualityUpperThreshold = 1;
            automation.IsRecordTheLastResultEvenIfItsStillBad = false;
            automation.IsStopIdentificationAndAlarmAboutFailure = true;
            lock (controller.ReceivedCommands) controller.ReceivedCommands.Clear();
            run = new RunIdentification();
            ended.Reset();
            run.IdentificationEndedEvent += (s, e) => ended.Set();
            run.Start("A", new GeneralSetupData(), new ProtectionsData(), Table(100), automation, true, IdentificationFileTests.AfrFile("quality.afr"), 0);
            Assert.True(ended.WaitOne(WAIT_MS));
            Assert.True(run.IsEndedWithError);
            // After the two additional trials the run ends on error at the first frequency, so the
            // sequence does not repeat.
            Assert.Equal(new[] { "AINJECTCURRAMP=100", "AINJECTCURRAMP=150", "AINJECTCURRAMP=200" },
                Commands(controller).Where(c => c.StartsWith("AINJECTCURRAMP=")));
        }
        finally
        {
            controller.Handlers.Remove("CALCIDEN");
        }
    }
}
