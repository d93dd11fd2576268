/*
 * Tests the animation timeline and player. Timelines come either from an XML bank through the node
 * loader or are built in code by Build. PlayAnimation starts a timeline at a game time, and each
 * later Update, given an absolute time, moves the frame position and writes the animated
 * properties onto an AnimTarget. Most tests pass Record as the callback; it appends "context state
 * frame" strings to _log, so the asserts check the exact order of trigger and finish reports.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Xml;
using Fensavex.Framework.Animation;
using Fensavex.Framework.Core;
using Fensavex.Framework.Serialization.Xml;
using Microsoft.Xna.Framework;
using Xunit;

namespace Fensavex.Tests
{
    /// <summary>
    /// What the animations play on: its Timeline is loaded from the test bank file.
    /// </summary>
    public class AnimTarget
    {
        /// <summary>
        /// Set by property name from the animated parameters: the Slide timeline drives Position
        /// and Text, and Build's timelines drive X and Text.
        /// </summary>
        public Vector2 Position { get; set; }
        public string Text { get; set; }
        public float X { get; set; }
        /// <summary>
        /// Filled by the loader from the Timeline child element in LoadTarget's XML; two loads of
        /// the same bank timeline get different instances.
        /// </summary>
        public AnimationTimeline Timeline { get; set; }
    }

    [Collection("Game")]
    public class AnimationTests
    {
        private const string BankFile = "data\\animation\\testbank.xml";

        private readonly GameFixture _game;
        /// <summary>
        /// Shared by Record and the asserts; xUnit makes a new test class instance for each test,
        /// so each test starts with an empty log.
        /// </summary>
        private readonly List<string> _log = new List<string>();

        public AnimationTests(GameFixture game)
        {
            _game = game;
        }

        /// <summary>
        /// A null or empty frame name adds nothing after the last space, which is how the
        /// unknown-frame case yields "t Finished ".
        /// </summary>
        private void Record(object context, AnimationState state, string frameName)
        {
            _log.Add(context + " " + state + " " + frameName);
        }

        private static AnimTarget LoadTarget(string timelineName, string file = BankFile)
        {
            XmlDocument doc = new XmlDocument();
            // The path and timeline name are pasted into attributes unescaped, so they must hold
            // no quote or angle bracket; the type attribute names AnimTarget in this test assembly
            // for the loader to create.
            doc.LoadXml("<Target type='Fensavex.Tests.AnimTarget, Fensavex.Tests'><Timeline path='" + file +
                "' timelineName='" + timelineName + "'/></Target>");
            // Loaded with no parent and a fresh context; the cast holds because the root's type
            // attribute names AnimTarget.
            return (AnimTarget)new GenericNodeLoader().LoadNode(null, doc.DocumentElement, new NodeLoadingContext());
        }

        /// <summary>
        /// Timeline of frames "name:number:type", each with an X parameter that moves linearly.
        /// </summary>
        private static AnimationTimeline Build(params string[] frames)
        {
            AnimationBuilder builder = new AnimationBuilder();
            // The tests' times show frame number 4 being reached one second after play starts; for
            // example, Update(1f) after a start at 0 lands on B:4 in the Goto test.
            builder.BeginTimeline(4);
            foreach (string frame in frames)
            {
                string[] parts = frame.Split(':');
                int number = int.Parse(parts[1]);
                // An optional fourth part is the frame number a Goto jumps to, as in
                // "B:4:Goto:12"; without it -1 is passed. Enum.Parse here is case-sensitive, so
                // the type must match a member name exactly.
                builder.BeginFrame(parts[0], number, (AnimationFrameType)Enum.Parse(typeof(AnimationFrameType), parts[2]), parts.Length > 3 ? int.Parse(parts[3]) : -1);
                // X takes the frame's number (linear) and Text its name (step), so X shows the
                // interpolated frame position and Text the last frame passed.
                builder.AddProperty("X", (float)number, AnimInterpolationType.Linear);
                builder.AddProperty("Text", parts[0], AnimInterpolationType.Step);
                builder.EndFrame();
            }
            return builder.EndTimeline();
        }

        [Fact]
        public void BankTimelineAndItsClonePlayOnTargetsLinearAndStepWithTriggerAndEnd()
        {
            IAnimationBank bank = _game.Service<IAnimationBank>();
            AnimTarget first = LoadTarget("Slide");
            AnimTarget second = LoadTarget("Slide");
            try
            {
                Assert.True(bank.IsTimelineLoaded(BankFile, "Slide"));
                // Each load gets its own timeline object, so the two can run from different start
                // times.
                Assert.NotSame(first.Timeline, second.Timeline);

                // first starts at 100 and second at 100.5. At 100.5, first is half a second in
                // with (4, 2) and "a", while second is still at its start with Position zero.
                AnimPlayer.PlayAnimation(100f, first.Timeline, "Start", Record, "first");
                AnimPlayer.PlayAnimation(100.5f, second.Timeline, "Start", Record, "second");
                AnimPlayer.Update(100.5f, first.Timeline, first);
                AnimPlayer.Update(100.5f, second.Timeline, second);
                Assert.Equal(new Vector2(4, 2), first.Position);
                Assert.Equal("a", first.Text);
                Assert.Equal(Vector2.Zero, second.Position);

                AnimPlayer.Update(101f, first.Timeline, first);
                Assert.Equal(new Vector2(8, 4), first.Position);
                Assert.Equal("b", first.Text);
                AnimPlayer.Update(101.5f, first.Timeline, first);
                Assert.Equal(new Vector2(8, 8), first.Position);
                Assert.Equal("b", first.Text);
                AnimPlayer.Update(102f, first.Timeline, first);
                Assert.Equal(new Vector2(8, 12), first.Position);
                Assert.Equal("c", first.Text);
                // Past the end, 103 changes nothing. The log holds first's trigger at Mid and its
                // finish at End; second, not yet finished, has logged nothing.
                AnimPlayer.Update(103f, first.Timeline, first);
                Assert.Equal(new Vector2(8, 12), first.Position);
                Assert.Equal(new[] { "first FrameTriggered Mid", "first Finished End" }, _log);

                // Half a second after its own start, second shows the state first had at 100.5, so
                // each timeline runs on its own start time.
                AnimPlayer.Update(101f, second.Timeline, second);
                Assert.Equal(new Vector2(4, 2), second.Position);
                Assert.Equal("a", second.Text);
            }
            finally
            {
                // Both registrations are released before the check after the block; the finally
                // keeps the bank clear for later tests when an assert fails.
                bank.UnregisterAnimation(second.Timeline);
                bank.UnregisterAnimation(first.Timeline);
            }
            Assert.False(bank.IsTimelineLoaded(BankFile, "Slide"));
        }

        [Fact]
        public void TimelineFileWithoutXmlDeclarationLoads()
        {
            AnimTarget target = LoadTarget("Plain", "data\\animation\\plainbank.xml");
            // Unregistered before the assert, so a failing assert still leaves the bank clear.
            _game.Service<IAnimationBank>().UnregisterAnimation(target.Timeline);

            Assert.Equal("End", Assert.Single(target.Timeline.Frames).Name);
        }

        [Fact]
        public void GotoFrameJumpsAndStopFrameEndsPlayback()
        {
            AnimationTimeline timeline = Build("A:0:Regular", "B:4:Goto:12", "C:8:Regular", "D:12:Stop");
            AnimTarget target = new AnimTarget();

            AnimPlayer.PlayAnimation(0f, timeline, "A", Record, "t");
            AnimPlayer.Update(0f, timeline, target);
            // Time 1 reaches B:4, a Goto to frame 12, so play jumps to D:12, a Stop. X becomes 12
            // and Text "D", and only the finish is logged, with no report for the Goto.
            AnimPlayer.Update(1f, timeline, target);
            // Repeating the same time adds no second finish report: the log holds one entry after
            // both updates.
            AnimPlayer.Update(1f, timeline, target);
            Assert.Equal("D", target.Text);
            Assert.Equal(12f, target.X);
            Assert.Equal(new[] { "t Finished D" }, _log);

            // An unknown start frame is reported finished at once, before any Update, with no
            // frame name.
            AnimPlayer.PlayAnimation(0f, timeline, "NoSuchFrame", Record, "t");
            Assert.Equal("t Finished ", _log[1]);

            // Playing from the Goto frame itself jumps as well.
            AnimPlayer.PlayAnimation(0f, timeline, "B", Record, "t");
            AnimPlayer.Update(0f, timeline, target);
            AnimPlayer.Update(1f, timeline, target);
            Assert.Equal("t Finished D", _log[2]);
            // AddProperty on a builder with no timeline or frame begun throws.
            Assert.Throws<InvalidOperationException>(() => new AnimationBuilder().AddProperty("X", 1f, AnimInterpolationType.Linear));
        }

        [Fact]
        public void NearestFrameIsTheLastOneAtOrBeforeTheNumber()
        {
            AnimationTimeline timeline = Build("A:0:Regular", "B:4:Regular", "C:8:Stop");

            // Returns an index, not a frame number: 5 falls between B:4 and C:8 and gives index 1;
            // an exact 8 gives index 2; -1 lies before A:0 and gives -1.
            Assert.Equal(1, timeline.FindFrameIndexByNearestFrameNumber(5));
            Assert.Equal(2, timeline.FindFrameIndexByNearestFrameNumber(8));
            Assert.Equal(-1, timeline.FindFrameIndexByNearestFrameNumber(-1));
        }

        [Fact]
        public void TriggerOnLastFrameIsReportedOnceThenTheEnd()
        {
            AnimationTimeline timeline = Build("A:0:Regular", "H:4:Trigger");
            // Used directly with no target: Update still advances play and makes the reports.
            timeline.PlayAnimation(0f, "A", Record, "t");
            timeline.Update(0f);
            // At time 1 the last frame, H:4, is a Trigger; it is reported as triggered and then as
            // the finish, both under its name.
            timeline.Update(1f);
            Assert.Equal(new[] { "t FrameTriggered H", "t Finished H" }, _log);
            // Once finished, Update returns null and logs nothing more.
            Assert.Null(timeline.Update(2f));
            Assert.Equal(2, _log.Count);

            _log.Clear();
            // Starting on the Trigger frame itself gives both reports on the first Update.
            timeline.PlayAnimation(0f, "H", Record, "t");
            timeline.Update(0f);
            Assert.Equal(new[] { "t FrameTriggered H", "t Finished H" }, _log);
        }

        [Fact]
        public void FastForwardToEndPassesFramesOfEveryTypeAndStopsOnGotoLoops()
        {
            AnimationTimeline timeline = Build("A:0:Regular", "N:4:None", "S:8:Stop");
            timeline.PlayAnimation(0f, "A", Record, "t");

            // Run on a pool thread with a five-second wait, so a fast-forward that never ends
            // fails the test instead of blocking it. On the way to the Stop it passes the None
            // frame.
            Assert.True(Task.Run(() => timeline.FastForwardToEnd()).Wait(TimeSpan.FromSeconds(5)));
            // After an Update at the game clock's time plus one second, the log holds just the
            // finish at S.
            timeline.Update(_game.Service<IGameTimeService>().GetCurrentGameTimeFloat() + 1f);
            Assert.Equal(new[] { "t Finished S" }, _log);

            // A forward Goto, then a loop that never comes back to its target.
            AnimationTimeline loop = Build("A:0:Regular", "G:4:Goto:8", "B:8:Regular", "C:12:Regular", "L:16:Goto:12");
            // G:4 jumps forward to B:8, then play passes C:12 to L:16, whose Goto to 12 sends it
            // back to C each time; FastForwardToEnd must still return within the wait.
            loop.PlayAnimation(0f, "A", Record, "loop");
            Assert.True(Task.Run(() => loop.FastForwardToEnd()).Wait(TimeSpan.FromSeconds(5)));
        }

        [Fact]
        public void PlayAnimationFromTheFinishedCallbackStartsAgain()
        {
            AnimationTimeline timeline = Build("A:0:Regular", "S:4:Stop");
            AnimTarget target = new AnimTarget();
            // The first Finished call restarts the timeline from A at time 1 with no callback, so
            // the restarted run logs nothing.
            timeline.PlayAnimation(0f, "A", delegate(object context, AnimationState state, string frame)
            {
                _log.Add(state + " " + frame);
                if (_log.Count == 1)
                {
                    timeline.PlayAnimation(1f, "A", null, null);
                }
            }, null);

            AnimPlayer.Update(0f, timeline, target);
            AnimPlayer.Update(1f, timeline, target);
            // Time 1 reached the Stop S:4 and restarted play at 1, so at 1.5 the new run is half a
            // second in and X is 2, halfway from A:0 to S:4.
            AnimPlayer.Update(1.5f, timeline, target);
            Assert.Equal(new[] { "Finished S" }, _log);
            Assert.Equal(2f, target.X);
        }

        [Fact]
        public void ParamsLoaderSkipsComments()
        {
            XmlDocument doc = new XmlDocument();
            // The comment node comes before the Param and must be skipped rather than read as a
            // parameter.
            doc.LoadXml("<Params><!-- text --><Param><ParameterName>Text</ParameterName>" +
                "<ParameterValue type='System.String'>a</ParameterValue>" +
                "<InterpolationType>Fensavex.Framework.Animation.AnimInterpolationType.Step</InterpolationType></Param></Params>");
            // The loader adds what it reads to the KeyFrame passed as the parent.
            KeyFrame frame = new KeyFrame();

            new XmlParamsLoader().LoadNode(frame, doc.DocumentElement, new NodeLoadingContext());

            AnimationParam param = Assert.Single(frame.Params);
            Assert.Equal("Text", param.ParameterName);
            // ParameterValue's type attribute decides the value's type, and InterpolationType is
            // given as the full enum path.
            Assert.Equal("a", param.ParameterValue);
            Assert.Equal(AnimInterpolationType.Step, param.InterpolationType);
        }
    }
}
