/*
 * Runs ObtainingDataForFFT against ControllerStandIn in two tests. The first lets a recording
 * finish and checks the command order, the uploaded velocity samples and their period. It then
 * passes a made sine on the uploaded time axis through PeakFrequency, which repeats the page's
 * spectrum. The second keeps the recording from finishing so that only Stop can end the work, and
 * checks that the motor goes off and nothing is uploaded. Commands gives the tests a locked
 * snapshot of the received list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using System.Threading;
using CanCommunicator;
using DataRecordingLibrary;
using MathNet.Numerics.IntegralTransforms;
using Tests;
using VibrationLib;
using Xunit;

[Collection("Controller")]
public class VibrationTests
{
    /// <summary>
    /// Long enough for a whole record, excite and upload cycle to finish.
    /// </summary>
    private const int WAIT_MS = 60000;

    private static List<string> Commands(ControllerStandIn controller)
    {
        // A copy is taken under the list's lock, so IndexOf and Contains work on a list that
        // cannot change while commands keep arriving.
        lock (controller.ReceivedCommands) return new List<string>(controller.ReceivedCommands);
    }

    /// <summary>
    /// The single-sided amplitude spectrum as the Vibrations page computes it: mean removed,
    /// zero-padded to 8192 points, MathNet's forward Fourier transform; returns the frequency of
    /// the highest bin.
    /// </summary>
    private static double PeakFrequency(List<double> samples, double samplePeriod)
    {
        // The sample count must not exceed 8192. The 8000 uploaded samples fill all but the last
        // 192 entries, which stay zero.
        Complex[] data = new Complex[8192];
        double average = samples.Average();
        for (int i = 0; i < samples.Count; i++)
        {
            data[i] = new Complex(samples[i] - average, 0);
        }
        Fourier.Forward(data);
        double[] amplitude = data.Take(data.Length / 2).Select(c => Complex.Abs(c) * 2 / samples.Count).ToArray();
        int peak = Array.IndexOf(amplitude, amplitude.Max());
        // Converts a bin index to Hz as index / (period × 8192). With a period of 1/8000 s, bin
        // 320 gives 320 / 1.024 = 312.5 Hz.
        return peak / samplePeriod / data.Length;
    }

    [Fact]
    public void ExcitationResponseIsRecordedUploadedAndItsSpectrumPeaksAtTheVibration()
    {
        CommunicationTestHelper.Connect();
        ControllerStandIn controller = ControllerStandIn.Instance;
        // Velocity index 3 is seeded to 250, which every uploaded velocity sample must equal.
        controller.SetValue(0, "VEL", 3, 250);
        lock (controller.ReceivedCommands) controller.ReceivedCommands.Clear();

        ObtainingDataForFFT obtaining = new ObtainingDataForFFT();
        DataUploading.DataSourceEvent_EventArgs uploaded = null;
        bool uploadingStarted = false;
        ManualResetEvent ended = new ManualResetEvent(false);
        obtaining.UploadingStartedEvent += (s, e) => uploadingStarted = true;
        obtaining.UploadingEndedEvent += (s, e) => { uploaded = e; ended.Set(); };
        obtaining.ErrorEvent += (s, e) => ended.Set();
        // 0.125 ms at the stand-in's 16 kHz loop: every 2nd sample.
        obtaining.Start(0.125, "A");

        Assert.True(ended.WaitOne(WAIT_MS));
        Assert.NotNull(uploaded);
        Assert.True(uploadingStarted);
        List<string> commands = Commands(controller);
        Assert.Contains("ARECGAP=2", commands);
        Assert.Contains("AINJECTTYPE=5", commands);
        // Order checks: the recording starts before the motor is switched on, and the motor is off
        // before the upload is requested.
        Assert.True(commands.IndexOf("ARECSTART") < commands.IndexOf("AMOTORON=1"));
        Assert.True(commands.IndexOf("AMOTORON=0") < commands.IndexOf("ARECUPLOAD"));

        List<double> time = uploaded.DataSourceList[0].Data;
        List<double> velocity = uploaded.DataSourceList[1].Data;
        // 8000 samples at 2/16000 s each cover one second of recording.
        Assert.Equal(8000, velocity.Count);
        Assert.True(velocity.All(v => v == 250));
        double samplePeriod = time[1] - time[0];
        // Compared to 9 decimal places.
        Assert.Equal(2.0 / 16000, samplePeriod, 9);

        // A made vibration of 312.5 Hz plus an offset on the recording's time axis.
        List<double> vibration = time.Select(t => 250 + 40 * Math.Sin(2 * Math.PI * 312.5 * t)).ToList();
        // 312.5 Hz lands exactly on bin 320, so the result is compared at 0 decimal places.
        Assert.Equal(312.5, PeakFrequency(vibration, samplePeriod), 0);
    }

    [Fact]
    public void StopSwitchesTheMotorOffAndEndsWithoutUploading()
    {
        CommunicationTestHelper.Connect();
        ControllerStandIn controller = ControllerStandIn.Instance;
        // The recording never completes, so only Stop can end the work.
        controller.Handlers["RECSTAT"] = request => { controller.ReplyValue(1); return true; };
        try
        {
            lock (controller.ReceivedCommands) controller.ReceivedCommands.Clear();
            ObtainingDataForFFT obtaining = new ObtainingDataForFFT();
            ManualResetEvent ended = new ManualResetEvent(false);
            bool uploaded = false;
            obtaining.WorkEndedEvent += (s, e) => ended.Set();
            obtaining.UploadingEndedEvent += (s, e) => uploaded = true;
            obtaining.Start(0.125, "A");
            // Stop while the recording is being waited for (the stand-in has been asked its state).
            DateTime waitUntil = DateTime.Now.AddMilliseconds(WAIT_MS);
            // Polls every 50 ms until ARECSTAT has been seen. Stop is called even if the deadline
            // passes first.
            while (!Commands(controller).Contains("ARECSTAT") && DateTime.Now < waitUntil)
                Thread.Sleep(50);
            obtaining.Stop();

            Assert.True(ended.WaitOne(WAIT_MS));
            Assert.False(uploaded);
            List<string> commands = Commands(controller);
            Assert.Contains("ARECSTOP", commands);
            Assert.Contains("AMOTORON=0", commands);
            Assert.DoesNotContain("ARECUPLOAD", commands);
        }
        finally
        {
            // Removing the handler restores the normal RECSTAT reply, so later tests can finish
            // their recordings.
            controller.Handlers.Remove("RECSTAT");
        }
    }
}
