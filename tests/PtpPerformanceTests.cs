/*
 * Exercises PtpPerformanceLib: saving and loading test lists as XML, the text form of a
 * MotionData, and runs of test lists, motion lists, single tests and single motions against
 * ControllerStandIn. Motion and Test fill every field with fixed values except the ones a test
 * varies, and every test gets one start position on axis A at -300. ConnectForMotionsOf250Samples
 * sets the controller so each motion ends in target after 250 samples at 1000 samples a second, so
 * each repetition appears as 250 in MotionsTimeList. The run tests hook
 * ControllerStandIn.Handlers["BEGIN"] to pause or stop a runner at a chosen begin, count begins
 * with Interlocked, and remove the hook in finally.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using CanCommunicator;
using GeneralServicesForTools;
using PtpPerformanceLib;
using Xunit;

namespace Tests
{
    /// <summary>
    /// 024 PtpPerformanceLib jobs: the PTP performance test list file, and a test list run
    /// against the controller stand-in.
    /// </summary>
    [Collection("Controller")]
    public class PtpPerformanceTests
    {
        /// <summary>
        /// Only name, distance, repetitions and maximal time vary between motions; velocity,
        /// accelerations, jerk, tolerance and target time are the same for all of them.
        /// </summary>
        internal static MotionData Motion(string name, int distance, int repetitions, double maximalTime)
        {
            return new MotionData
            {
                Name = name, Axis = "A", RelativeDistanceToMove = distance, Velocity = 5000, Acceleration = 100000,
                Deceleration = 90000, Jerk = 2, TargetTolerance = 10, TargetTime = 2, MaximalAllowedMotionTime = maximalTime,
                NumberOfRepetitions = repetitions, WaitTimeBetweenRepetitions = 0
            };
        }

        /// <summary>
        /// Every test starts from absolute position -300 on axis A, which the run test later reads
        /// back as AbsTrgt.
        /// </summary>
        internal static PtpPerformanceTestData Test(string name, params MotionData[] motions)
        {
            return new PtpPerformanceTestData
            {
                m_Name = name,
                m_MotionDataList = new List<MotionData>(motions),
                m_StartPositionDataList = new List<StartPositionData>
                {
                    new StartPositionData { Axis = "A", StartPosition = -300, Acceleration = 1000, Deceleration = 2000, Speed = 300, Jerk = 1 }
                }
            };
        }

        [Fact]
        public void TestList_SaveLoadAndAppend()
        {
            string first = Path.Combine(Path.GetTempPath(), "PtpPerformanceTests_1.xml");
            string second = Path.Combine(Path.GetTempPath(), "PtpPerformanceTests_2.xml");
            try
            {
                TestListFileHandler.WriteList(new List<PtpPerformanceTestData> { Test("T1", Motion("M1", 1000, 3, 250.5), Motion("M2", -40, 1, 20)) }, first);
                // The second list ends with a null entry; after reading, only T2 comes back from
                // this file, as the name check below shows.
                TestListFileHandler.WriteList(new List<PtpPerformanceTestData> { Test("T2", Motion("M3", 7, 2, 1)), null }, second);

                // Load, then load-append the second file, as the define page does.
                List<PtpPerformanceTestData> list = TestListFileHandler.ReadListFromFile(first);
                // AddRange needs a list here; a file with no tests reads as null, as the next test
                // shows.
                list.AddRange(TestListFileHandler.ReadListFromFile(second));

                Assert.Equal(new[] { "T1", "T2" }, list.ConvertAll(t => t.m_Name));
                MotionData m1 = list[0].m_MotionDataList[0];
                // The loaded motion is compared through its text form, including the fractional
                // maximal time 250.5.
                Assert.Equal(Motion("M1", 1000, 3, 250.5).ToString(), m1.ToString());
                Assert.Equal("M1", m1.Name);
                Assert.Equal("M2", list[0].m_MotionDataList[1].Name);
                Assert.Equal(-40, list[0].m_MotionDataList[1].RelativeDistanceToMove);
                StartPositionData start = list[1].m_StartPositionDataList[0];
                Assert.Equal("A", start.Axis);
                Assert.Equal(-300, start.StartPosition);
                Assert.Equal(2000, start.Deceleration);
            }
            finally
            {
                File.Delete(first);
                File.Delete(second);
            }
        }

        [Fact]
        public void TestList_FileWithNoTests_ReadsAsNull()
        {
            string file = Path.Combine(Path.GetTempPath(), "PtpPerformanceTests_Empty.xml");
            try
            {
                TestListFileHandler.WriteList(new List<PtpPerformanceTestData>(), file);
                // An empty list is written, but it reads back as null rather than as an empty
                // list, so callers must check the result before using it.
                Assert.Null(TestListFileHandler.ReadListFromFile(file));
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void MotionDescription_ParsesBack_AndRejectsText()
        {
            MotionData motion = Motion("M", 123, 4, 77.25);
            // FromString parses the output of ToString, keeping the fractional 77.25.
            MotionData parsed = MotionData.FromString(motion.ToString());

            Assert.Equal(motion.ToString(), parsed.ToString());
            Assert.Equal(77.25, parsed.MaximalAllowedMotionTime);
            // A distance that is not a number gives null instead of an exception.
            Assert.Null(MotionData.FromString("Axis: A; Distance: far"));
        }
    
        // Connects to the controller stand-in, set so that each motion ends in target and
        // reports 250 samples, at 1000 samples a second.
        private static ControllerStandIn ConnectForMotionsOf250Samples()
        {
            CommunicationTestHelper.Connect();
            ControllerStandIn controller = ControllerStandIn.Instance;
            controller.SetValue(0, "InTargetStat", -1, 4);
            controller.SetValue(0, "MotionReason", -1, 0);
            controller.SetValue(0, "MotionStat", -1, 0);
            // At the 1000 samples a second set next, 250 samples is a motion time of 250, the
            // value each repetition reports in MotionsTimeList.
            controller.SetValue(0, "MotionSamples", 2, 250);
            // The sample rate lives on a process-wide singleton, so it stays set for later tests.
            ControllerIdentityContainer.Instance.CurrentLoopSampleRate = 1000;
            return controller;
        }

        [Fact]
        public void TestListRun_OnStandIn_PassedFailedPerMotion_PauseResumeStop()
        {
            ControllerStandIn controller = ConnectForMotionsOf250Samples();

            TestListRunner runner = new TestListRunner();
            List<MotionEndedEvent_Args> ended = new List<MotionEndedEvent_Args>();
            ManualResetEvent listEnded = new ManualResetEvent(false);
            ManualResetEvent stopped = new ManualResetEvent(false);
            List<string> errors = new List<string>();
            runner.MotionRunningEndedEvent += (s, e) => { lock (ended) ended.Add(e); };
            runner.TestListRunningEndedEvent += (s, e) => listEnded.Set();
            runner.StopedEvent += (s, e) => stopped.Set();
            runner.ErrorEvent += (s, e) => errors.Add(e.Message);

            // The second Begin is the first test motion (the first one moves to the start
            // position): pause there, while the motion runs.
            int begins = 0;
            // The first begin is the move to the start position and the second is M1's first
            // motion, so the pause lands while M1 is running.
            controller.Handlers["BEGIN"] = request =>
            {
                if (Interlocked.Increment(ref begins) == 2)
                {
                    runner.Pause();
                }
                return false;
            };
            try
            {
                runner.StartRunningTestList(new List<PtpPerformanceTestData> { Test("T1", Motion("M1", 1000, 2, 300), Motion("M2", -500, 1, 100)) });

                // After 3 seconds paused, there have been only those two begins and no motion has
                // ended, so the pause holds the run inside M1.
                Thread.Sleep(3000);
                Assert.Equal(2, begins);
                Assert.Empty(ended);
                runner.Resume();

                Assert.True(listEnded.WaitOne(60000), "test list did not end");
                Assert.Empty(errors);
                // Each of M1's two repetitions takes 250, within its 300, so M1 passes; M2 takes
                // 250, over its limit of 100, so it fails.
                Assert.Equal(new[] { "Passed", "Failed" }, ended.ConvertAll(e => e.MotionEndingStatus));
                Assert.Equal(new List<double> { 250, 250 }, ended[0].MotionsTimeList);
                // The absolute target is still the -300 start position, and the last relative
                // target is 500, the return move after M2's -500.
                Assert.Equal(-300, controller.GetValue(0, "AbsTrgt", -1));
                Assert.Equal(500, controller.GetValue(0, "RelTrgt", -1));
                // The target time of 2 set by Motion is sent as AINTARGETTIME.
                Assert.Contains("AINTARGETTIME=2", controller.ReceivedCommands);

                // Stop during the first motion of a new run: the run reports the stop and never
                // ends the list.
                begins = 0;
                // listEnded is reset so the check below sees only the second run.
                listEnded.Reset();
                controller.Handlers["BEGIN"] = request =>
                {
                    if (Interlocked.Increment(ref begins) == 2)
                    {
                        runner.Stop();
                    }
                    return false;
                };
                runner.StartRunningTestList(new List<PtpPerformanceTestData> { Test("T2", Motion("M3", 100, 3, 300)) });
                Assert.True(stopped.WaitOne(30000), "stop was not reported");
                // After the stop, the list-ended event stays unset for at least 3 seconds.
                Assert.False(listEnded.WaitOne(3000));
            }
            finally
            {
                controller.Handlers.Remove("BEGIN");
            }
        }
    
        [Fact]
        public void MotionPausedAfterItsForwardMove_ResumesWithTheReturnMove()
        {
            ControllerStandIn controller = ConnectForMotionsOf250Samples();
            MotionListRunner runner = new MotionListRunner();
            ManualResetEvent paused = new ManualResetEvent(false), listEnded = new ManualResetEvent(false);
            List<double> times = null;
            runner.PausedEvent += (s, e) => paused.Set();
            runner.MotionRunningEndedEvent += (s, e) => times = e.MotionsTimeList;
            runner.MotionListRunningEndedEvent += (s, e) => listEnded.Set();
            int begins = 0, sentBefore = controller.ReceivedCommands.Count;
            // A MotionListRunner has no start position, so its first begin is M1's forward move,
            // where the runner is paused.
            controller.Handlers["BEGIN"] = request =>
            {
                if (Interlocked.Increment(ref begins) == 1) runner.Pause();
                return false;
            };
            try
            {
                runner.StartRunningTestList(new List<MotionData> { Motion("M1", 100, 2, 300) });
                Assert.True(paused.WaitOne(30000), "no pause");
                runner.Resume();

                Assert.True(listEnded.WaitOne(30000), "list did not end");
                List<string> sent = controller.ReceivedCommands.GetRange(sentBefore, controller.ReceivedCommands.Count - sentBefore);
                // Two repetitions produce two ARELTRGT=100 commands, so the forward move was not
                // sent again after the resume.
                Assert.Equal(2, sent.FindAll(c => c == "ARELTRGT=100").Count);
                // Both repetitions still report 250 despite the pause.
                Assert.Equal(new List<double> { 250, 250 }, times);
            }
            finally
            {
                controller.Handlers.Remove("BEGIN");
            }
        }

        [Fact]
        public void PauseAndResumeWhileMovingToTheStartPosition_MovesThereOnceThenRunsTheTest()
        {
            ControllerStandIn controller = ConnectForMotionsOf250Samples();
            // The move to the start position has not reached its target yet.
            controller.SetValue(0, "InTargetStat", -1, 0);
            TestRunner runner = new TestRunner();
            ManualResetEvent ended = new ManualResetEvent(false);
            runner.TestRunningEndedEvent += (s, e) => ended.Set();
            int begins = 0;
            controller.Handlers["BEGIN"] = request => { Interlocked.Increment(ref begins); return false; };
            try
            {
                runner.StartRunningTest(Test("T", Motion("M1", 100, 1, 300)));
                Thread.Sleep(1000);
                // Pausing and resuming while that move is still under way must neither repeat it
                // nor start the test motion.
                runner.Pause();
                runner.Resume();
                Thread.Sleep(1000);
                // Neither a second move to the start position nor the test motion has begun.
                Assert.Equal(1, begins);

                controller.SetValue(0, "InTargetStat", -1, 4);
                Assert.True(ended.WaitOne(30000), "test did not end");
                // The move to the start position, then the motion there and back.
                Assert.Equal(3, begins);
            }
            finally
            {
                controller.Handlers.Remove("BEGIN");
            }
        }

        [Fact]
        public void MotionThatNeverEnds_TimesOutAfterItsMaximalTime()
        {
            CommunicationTestHelper.Connect();
            ControllerStandIn controller = ControllerStandIn.Instance;
            // With InTargetStat 0 the motion never ends in target, so only its timeout can end it.
            controller.SetValue(0, "InTargetStat", -1, 0);
            // MotionExcute is the single motion MotionRunner runs (internal; reached by reflection).
            Type type = typeof(MotionRunner).Assembly.GetType("PtpPerformanceLib.MotionExcute");
            object motion = Activator.CreateInstance(type, true);
            ManualResetEvent timedOut = new ManualResetEvent(false);
            type.GetEvent("TimeoutEvent").AddEventHandler(motion, (SimpleEvent)((s, e) => timedOut.Set()));
            type.GetMethod("Start").Invoke(motion, new object[] { "A", 100, 500d });

            Assert.True(timedOut.WaitOne(10000), "no timeout");
            // The command count is sampled twice, 500 ms apart, to check that the motion sends
            // nothing more once it has timed out.
            Thread.Sleep(300);
            int count = controller.ReceivedCommands.Count;
            Thread.Sleep(500);
            Assert.Equal(count, controller.ReceivedCommands.Count);
        }

        [Fact]
        public void MotionListRunner_PauseAndStopBetweenMotions_RaiseTheirOwnEvents()
        {
            CommunicationTestHelper.Connect();
            ControllerStandIn controller = ControllerStandIn.Instance;
            controller.SetValue(0, "InTargetStat", -1, 4);
            controller.SetValue(0, "MotionReason", -1, 0);
            ControllerIdentityContainer.Instance.CurrentLoopSampleRate = 1000;

            // The same two-motion list is run twice: once pausing and once stopping right after M1
            // ends.
            foreach (bool isStop in new[] { false, true })
            {
                MotionListRunner runner = new MotionListRunner();
                int paused = 0, stops = 0, motionsEnded = 0;
                ManualResetEvent listEnded = new ManualResetEvent(false);
                runner.PausedEvent += (s, e) => Interlocked.Increment(ref paused);
                runner.StopEvent += (s, e) => Interlocked.Increment(ref stops);
                runner.MotionListRunningEndedEvent += (s, e) => listEnded.Set();
                runner.MotionRunningEndedEvent += (s, e) =>
                {
                    if (Interlocked.Increment(ref motionsEnded) == 1)
                    {
                        if (isStop) runner.Stop(); else runner.Pause();
                    }
                };

                runner.StartRunningTestList(new List<MotionData> { Motion("M1", 10, 1, 300), Motion("M2", 20, 1, 300) });

                // With a stop, StopEvent is raised and the list does not end within 5 seconds;
                // with a pause, PausedEvent is counted twice and the list still ends, although
                // Resume is never called.
                Assert.Equal(!isStop, listEnded.WaitOne(isStop ? 5000 : 30000));
                Assert.Equal(isStop ? 0 : 2, paused);
                Assert.Equal(isStop, stops > 0);
            }
        }
    }
}
