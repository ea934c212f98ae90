/*
 * Checks that TemplateFileHandler rebuilds template charts from recorded data sources matched by
 * title, and checks GraphFileHandler's tab-separated Excel export. A second class, serialized with
 * the other controller tests, runs UploadParameters over the connected queue. UploadParameters
 * reads parameter values from ControllerStandIn and writes them to a .par file named after a graph
 * file path. Its outcome comes through events awaited on a ManualResetEvent.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Drawing.Drawing2D;
using CanCommunicator;
using Charter;
using ParametersHandling;
using Tests;
using Xunit;

public class CharterTests
{
    private static ChartDataSource Source(string title, params double[] data)
    {
        return new ChartDataSource() { Title = title, Data = new List<double>(data) };
    }

    /// <summary>
    /// The x axis is titled like the first recorded source, so the template's x axis has a recorded
    /// source to match.
    /// </summary>
    private static ChartData TemplateChart(params ChartDataSource[] lines)
    {
        return new ChartData() { ChartTitle = "Speed", ChartXAxis = Source("Recording Time", 0, 1), ChartLines = new List<ChartDataSource>(lines) };
    }

    [Fact]
    public void TemplateChartTakesTheDataOfSameNamedSourcesAndKeepsItsLook()
    {
        List<ChartDataSource> recorded = new List<ChartDataSource>() { Source("Recording Time", 0, 0.5, 1), Source("ASpeed", 10, 20, 30) };
        ChartDataSource templateLine = Source("ASpeed", 1, 2);
        templateLine.LineStyle = DashStyle.Dash;
        List<ChartData> charts = new List<ChartData>() { TemplateChart(templateLine, Source("AAbsTrgt", 5, 5)) };
        bool result = false;

        // With false, the template's own data is not shown beside the recorded data.
        new TemplateFileHandler().CreateChartListAcordingToTemplate(false, ref recorded, ref charts, ref result);

        Assert.True(result);
        // The x axis becomes the recorded object itself, not a copy of it.
        Assert.Same(recorded[0], charts[0].ChartXAxis);
        // AAbsTrgt has no recorded source of that title, so it is dropped and only ASpeed remains.
        ChartDataSource line = Assert.Single(charts[0].ChartLines);
        Assert.Equal("ASpeed", line.Title);
        Assert.Equal(new List<double> { 10, 20, 30 }, line.Data);
        // The data comes from the recording, while the template line's dash style is kept.
        Assert.Equal(DashStyle.Dash, line.LineStyle);
        // With false, nothing is added to the recorded sources.
        Assert.Equal(2, recorded.Count);
    }

    [Fact]
    public void TemplateLinesShownBesideTheDataAreAddedToTheSourcesAndNoMatchFails()
    {
        List<ChartDataSource> recorded = new List<ChartDataSource>() { Source("Recording Time", 0, 1), Source("ASpeed", 10, 20) };
        List<ChartData> charts = new List<ChartData>() { TemplateChart(Source("ASpeed", 1, 2)) };
        bool result = false;
        // 014 GraphicViewerControl.SetTemplateToChartList hands on its own copy of the reference.
        List<ChartDataSource> handed = recorded;

        new TemplateFileHandler().CreateChartListAcordingToTemplate(true, ref handed, ref charts, ref result);

        Assert.True(result);
        // The recorded line comes first, then the template's own data under the title with "
        // (template)" added.
        Assert.Equal(new[] { "ASpeed", "ASpeed (template)" }, charts[0].ChartLines.ConvertAll(l => l.Title));
        // The template source is appended to the list object the caller still holds, at index 2
        // after the two recorded sources, not only to the list behind the ref argument.
        Assert.Equal("ASpeed (template)", recorded[2].Title);
        Assert.Equal(new List<double> { 1, 2 }, recorded[2].Data);

        List<ChartData> otherCharts = new List<ChartData>() { TemplateChart(Source("AAbsTrgt", 1)) };
        new TemplateFileHandler().CreateChartListAcordingToTemplate(false, ref recorded, ref otherCharts, ref result);
        // result is still true from the first call, so the call itself must set it to false when
        // no template line matches a recorded title.
        Assert.False(result);
    }

    [Fact]
    public void SaveAsExcelWritesTheDataSourcesAsColumnsThroughTheExcelConversion()
    {
        // No graph file is created; the path only decides where the .xls file is written.
        string graphFile = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".agf");
        string excelFile = Path.ChangeExtension(graphFile, ".xls");

        // Each source becomes a column: the titles form the first line, then one line per sample,
        // with the values joined by tabs.
        GraphFileHandler.WriteDataSourcesToExcelFile(graphFile, new List<ChartDataSource>() { Source("ASpeed", 10, 20), Source("AAbsTrgt", 5, 6) });

        string[] lines = File.ReadAllLines(excelFile);
        // StartsWith allows more text at the end of a line. The header has a space after the tab,
        // as the export writes it.
        Assert.StartsWith("ASpeed\t AAbsTrgt", lines[0]);
        Assert.StartsWith("10\t5", lines[1]);
        Assert.StartsWith("20\t6", lines[2]);
        // No .csv file is left beside the graph path after the export.
        Assert.False(File.Exists(Path.ChangeExtension(graphFile, ".csv")));
        File.Delete(excelFile);
    }
}

[Collection("Controller")]
public class CharterUploadParametersTests
{
    [Fact]
    public void SaveAndUploadParametersWritesTheFlashParametersBesideTheGraph()
    {
        CommunicationTestHelper.Connect();
        // The value the upload must read back, expected in the file as "ASpeed=4321".
        ControllerStandIn.Instance.SetValue(0, "Speed", -1, 4321);
        string graphFile = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".agf");
        string parametersFile = Path.ChangeExtension(graphFile, ".par");
        UploadParameters upload = new UploadParameters();
        string endMessage = null;
        ManualResetEvent ended = new ManualResetEvent(false);
        upload.UploadParametersEndedEvent += (s, e) => { endMessage = e.Message; ended.Set(); };

        // The graph file at this path is never created; only its path decides where the .par file
        // goes.
        upload.Start(graphFile, 1);

        Assert.True(ended.WaitOne(60000));
        List<string> lines = new ParametersFileReader().ReadAllParameters(parametersFile);
        Assert.Contains("ASpeed=4321", lines);
        // The end message is the .par path and the number of lines written, joined by ';'.
        Assert.Equal(parametersFile + ";" + lines.Count, endMessage);
        File.Delete(parametersFile);
    }

    [Fact]
    public void AReplyThatIsNoIntegerStopsTheUploadWithAnError()
    {
        CommunicationTestHelper.Connect();
        // The SPEED read is answered with "12.5" for the whole test, so the upload meets a reply
        // that is not an integer.
        ControllerStandIn.Instance.Handlers["SPEED"] = request => { ControllerStandIn.Instance.ReplyText("12.5"); return true; };
        try
        {
            string graphFile = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".agf");
            UploadParameters upload = new UploadParameters();
            bool isEnded = false;
            ManualResetEvent error = new ManualResetEvent(false);
            upload.UploadParametersEndedEvent += (s, e) => isEnded = true;
            upload.ErrorEvent += (s, e) => error.Set();

            upload.Start(graphFile, 1);

            Assert.True(error.WaitOne(60000));
            // After the error, the end event is not raised.
            Assert.False(isEnded);
        }
        finally
        {
            ControllerStandIn.Instance.Handlers.Remove("SPEED");
        }
    }
}
