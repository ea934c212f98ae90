/*
 * Drives the data-recording library against the controller reached through
 * CommunicationTestHelper.Connect. Recording settings are sent as queued commands,
 * WaitForRecordingToEnd polls until the recording ends, and DataUploading reads the data back as a
 * leading time series plus one series per recorded signal. Tests that change the controller's
 * values or handlers restore them in finally blocks, because the Controller collection shares one
 * controller. The last test checks that a CAN description encodes and decodes the code, axis and
 * index.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using CanCommunicator;
using Charter;
using Communication;
using DataRecordingLibrary;
using GeneralServicesForTools;
using IxveDor;
using Tests;
using Xunit;

[Collection("Controller")]
public class DataRecordingTests
{
    /// <summary>
    /// Looks up the uppercased mnemonic in the shared container's table; the axis is always "A" and
    /// the index defaults to 0.
    /// </summary>
    private static int CanDescription(string mnemonic, int index = 0)
    {
        ControllerMessagesData data = ControllerMessagesDataContainer.Instance.MnemonicToData[mnemonic.ToUpper()];
        return ParameterCanDescriptionHandler.CanDescriptionFromParameterData(new ParameterData() { ParameterFullData = data, ParameterAxis = "A", ParameterIndex = index });
    }

    /// <summary>
    /// Sends the commands one after another through the queue, as the recording settings pages do.
    /// </summary>
    private static void Send(CommHandler link, params string[] commands)
    {
        foreach (string command in commands)
        {
            // Each command gets a trailing '\r' and must receive a non-null reply within 3500 ms
            // before the next is sent, which keeps the settings in order.
            Assert.NotNull(CommunicationTestHelper.SendAndWait(link, command + "\r", 3500));
        }
    }

    private static DataUploading.DataSourceEvent_EventArgs Upload()
    {
        DataUploading uploading = new DataUploading();
        DataUploading.DataSourceEvent_EventArgs result = null;
        ManualResetEvent uploaded = new ManualResetEvent(false);
        uploading.UploadingEndedEvent += (s, e) => { result = e; uploaded.Set(); };
        // Uploads from 0. The test fails if the end event does not arrive within 10 s, and the
        // returned args are the ones the handler stored.
        uploading.Start(0);
        Assert.True(uploaded.WaitOne(10000));
        return result;
    }

    [Fact]
    public void RecordingIsWaitedForUploadedAndParsedIntoDataSources()
    {
        CommHandler link = CommunicationTestHelper.Connect();
        int speed = CanDescription("Speed");
        int target = CanDescription("AbsTrgt");
        // Records four points of Speed and AbsTrgt with gap 2; the recorded parameters are given
        // as CAN descriptions.
        Send(link, "ASpeed=1200", "AAbsTrgt=-7", "ARecLength=4", "ARecGap=2", "ARecParam[1]=" + speed, "ARecParam[2]=" + target, "ARecStart");

        WaitForRecordingToEnd waiter = new WaitForRecordingToEnd();
        List<string> progress = new List<string>();
        ManualResetEvent ended = new ManualResetEvent(false);
        waiter.NumberOfPointsSavedReceivedEvent += (s, e) => progress.Add(e.Message);
        waiter.RecordingEndedEvent += (s, e) => ended.Set();
        waiter.Start();
        Assert.True(ended.WaitOne(10000));
        waiter.Stop();
        // The progress messages must include "100" before the end.
        Assert.Contains("100", progress);

        DataUploading.DataSourceEvent_EventArgs result = Upload();

        Assert.Equal(4, result.UploadedDataHeader.ActualLengthOfRecordedData);
        Assert.Equal(speed, result.UploadedDataHeader.RecordedParameters1);
        Assert.Equal(2, result.UploadedDataHeader.RecordingGep);
        Assert.Equal(new[] { "Recording Time", "ASpeed", "AAbsTrgt" }, result.DataSourceList.ConvertAll(d => d.Title));
        Assert.Equal(new List<double> { 1200, 1200, 1200, 1200 }, result.DataSourceList[1].Data);
        Assert.Equal(new List<double> { -7, -7, -7, -7 }, result.DataSourceList[2].Data);
        double rate = ControllerIdentityContainer.Instance.CurrentLoopSampleRate;
        // The time for point i is i times the gap over the loop sample rate: for point 3 that is
        // 3*2/rate = 6/rate.
        Assert.Equal(new List<double> { 0, 2 / rate, 4 / rate, 6 / rate }, result.DataSourceList[0].Data);
    }

    [Fact]
    public void EightRecordedSignalsUploadAsEightSeries()
    {
        CommHandler link = CommunicationTestHelper.Connect();
        ControllerStandIn controller = ControllerStandIn.Instance;
        try
        {
            // As many vectors as the identity allows, each a value of its own.
            for (int i = 1; i <= ControllerIdentityContainer.Instance.MaxNumberOfVectorsForRecording; i++)
            {
                // Vector i records GenData[i], preset to i*10, so every series can be told apart.
                controller.SetValue(0, "GenData", i, i * 10);
                controller.SetValue(0, "RecParam", i, CanDescription("GenData", i));
            }
            Send(link, "ARecLength=2", "ARecStart");

            List<ChartDataSource> series = Upload().DataSourceList;

            // Nine series are the time series plus eight signals, which assumes the identity
            // allows eight vectors.
            Assert.Equal(9, series.Count);
            Assert.Equal("AGenData[8]", series[8].Title);
            for (int i = 1; i <= 8; i++)
            {
                Assert.Equal(new List<double> { i * 10, i * 10 }, series[i].Data);
            }
        }
        finally
        {
            // Clearing RecParam 1 to 8 stops later recordings from picking up these vectors.
            for (int i = 1; i <= 8; i++)
            {
                controller.SetValue(0, "RecParam", i, 0);
            }
        }
    }

    [Fact]
    public void ControllerErrorWhileWaitingForTheRecordingIsReported()
    {
        CommunicationTestHelper.Connect();
        // Every RECSTAT request now gets an unknown-mnemonic error reply, so the waiter's polling
        // fails.
        ControllerStandIn.Instance.Handlers["RECSTAT"] = request => { ControllerStandIn.Instance.ReplyError(ControllerStandIn.ERR_UNKNOWN_MNEMONIC); return true; };
        try
        {
            WaitForRecordingToEnd waiter = new WaitForRecordingToEnd();
            bool isEnded = false;
            ManualResetEvent error = new ManualResetEvent(false);
            waiter.ErrorEvent += (s, e) => error.Set();
            waiter.RecordingEndedEvent += (s, e) => isEnded = true;
            waiter.Start();
            Assert.True(error.WaitOne(10000));
            waiter.Stop();
            Assert.False(isEnded);
        }
        finally
        {
            // Removing the handler restores normal RECSTAT replies for later tests.
            ControllerStandIn.Instance.Handlers.Remove("RECSTAT");
        }
    }

    [Fact]
    public void RecordingEndIsReportedOnce()
    {
        CommHandler link = CommunicationTestHelper.Connect();
        Send(link, "ARecLength=2", "ARecStart");

        WaitForRecordingToEnd waiter = new WaitForRecordingToEnd();
        int ends = 0;
        ManualResetEvent ended = new ManualResetEvent(false);
        // Interlocked is used because the event may be raised off the test thread.
        waiter.RecordingEndedEvent += (s, e) => { Interlocked.Increment(ref ends); ended.Set(); };
        waiter.Start();
        Assert.True(ended.WaitOne(10000));
        // The pause gives the waiter time to poll again and raise a second end event if it would.
        Thread.Sleep(1000);
        waiter.Stop();
        Assert.Equal(1, ends);
    }

    [Fact]
    public void CanDescriptionCarriesCodeAxisAndIndex()
    {
        CommunicationTestHelper.Connect();
        ControllerMessagesData data = ControllerMessagesDataContainer.Instance.MnemonicToData["RECPARAM"];
        ParameterData parameter = new ParameterData() { ParameterFullData = data, ParameterAxis = "C", ParameterIndex = 3 };

        int description = ParameterCanDescriptionHandler.CanDescriptionFromParameterData(parameter);
        ParameterData back = ParameterCanDescriptionHandler.ParameterDataFromCanDescription(description);

        // The low nine bits of the description carry the message's CAN code.
        Assert.Equal(data.CANCode, description & 511);
        Assert.Equal("C", back.ParameterAxis);
        Assert.Equal(3, back.ParameterIndex);
        Assert.Equal("CRecParam[3]", back.ToString());
        // The test expects decoding 500 to give null.
        Assert.Null(ParameterCanDescriptionHandler.ParameterDataFromCanDescription(500));
    }
}
