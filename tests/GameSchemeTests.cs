/*
 * Tests the scheme loader and the state machine using a minimal game and a minimal logic.
 * SchemeTestGame counts what the holder asks of it. SchemeTestLogic, as an IDelegateProvider,
 * hands out state-machine callbacks by name; each callback appends to Log, so a test can read back
 * the order in which nodes were entered, run and left. The tests load the scheme file, queue
 * transitions on a hand-built FSM, and give the loader malformed XML built from a fixed head and
 * tail.
 */
using System;
using System.Collections.Generic;
using Fensavex.Framework.Core;
using Fensavex.Framework.FSM;
using Fensavex.Framework.GameLogic;
using Fensavex.Framework.Players;
using Xunit;

namespace Fensavex.Tests
{
    /// <summary>
    /// The smallest game that tests/data/rules/testgame.xml names: it records what the holder
    /// asks of it.
    /// </summary>
    public class SchemeTestGame : BaseTurnGame
    {
        public int Freezes;
        public int UnFreezes;
        /// <summary>
        /// Stays null until Terminate is called; after that it holds the force flag that was
        /// passed.
        /// </summary>
        public bool? Terminated;

        public override bool Initialize(object context)
        {
            // Initialising is handed to the logic, so the game reports success only when the
            // context is "go".
            return GameLogic.Initialize(context);
        }

        public override void Freeze()
        {
            Freezes++;
        }

        public override void UnFreeze()
        {
            UnFreezes++;
        }

        public override void Terminate(bool force)
        {
            Terminated = force;
        }
    }

    /// <summary>
    /// The scheme's logic: hands out the state machine's callbacks by name and logs their calls.
    /// </summary>
    public class SchemeTestLogic : BaseLogic, IDelegateProvider
    {
        public readonly List<string> Log = new List<string>();
        public bool IsReady;
        public int Updates;

        public override void Update()
        {
            Updates++;
        }

        public override bool Initialize(object context)
        {
            // Equals is called on the literal, so a null or non-string context gives false instead
            // of throwing.
            IsReady = "go".Equals(context);
            return IsReady;
        }

        public override void OnPlayerWriteStats(IPlayer player)
        {
        }

        public Delegate GetDelegateByName(string name)
        {
            switch (name)
            {
                case "Wait":
                    // Each activity logs only its own name, so the count of entries shows how many
                    // updates ran in each node.
                    return new ActivityFsmDelegate(delegate { Log.Add("Wait"); return false; });
                case "Play":
                    return new ActivityFsmDelegate(delegate { Log.Add("Play"); return true; });
                case "Enter":
                    return new EnterStateFsmDelegate(delegate(FSMNode node, FSMNode prev, object context)
                    {
                        // The first entry logs "enter Wait<:" because there is no previous node
                        // and the null context adds nothing to the string.
                        Log.Add("enter " + node.Name + "<" + (prev == null ? "" : prev.Name) + ":" + context);
                    });
                case "Leave":
                    return new LeaveStateFsmDelegate(delegate(FSMNode node, FSMNode next, object context)
                    {
                        // A move from Wait to Play under the Ready condition logs "leave
                        // Wait>Play:ready".
                        Log.Add("leave " + node.Name + ">" + next.Name + ":" + context);
                    });
                case "Never":
                    return new ConditionalFsmDelegate(Never);
                case "Ready":
                    return new ConditionalFsmDelegate(Ready);
            }
            // Any name not listed above gives null.
            return null;
        }

        private bool Never(out object context)
        {
            context = "never";
            return false;
        }

        private bool Ready(out object context)
        {
            context = "ready";
            // "ready" is the context the state machine passes to Leave and Enter when this
            // condition fires, as the expected log shows.
            return IsReady;
        }
    }

    [Collection("Game")]
    public class GameSchemeTests
    {
        private readonly GameFixture _game;

        public GameSchemeTests(GameFixture game)
        {
            _game = game;
        }

        private static GameScheme Load(string xml)
        {
            GameScheme scheme = new GameScheme();
            // Both loaders are registered on the scheme before Load reads the XML.
            scheme.RegisterLoader(new ObjectNodeLoader(scheme));
            scheme.RegisterLoader(new FSMNodeLoader(scheme));
            scheme.Load(xml);
            return scheme;
        }

        [Fact]
        public void SchemeFileBuildsGameAndStateMachineThatMovesThroughItsConditions()
        {
            string xml = _game.Service<IFileService>().ReadAsString("data\\rules\\testgame.xml");
            GameScheme scheme = Load(xml);
            SchemeTestGame game = Assert.IsType<SchemeTestGame>(scheme.RootObject);
            SchemeTestLogic logic = Assert.IsType<SchemeTestLogic>(game.GameLogic);
            Assert.Same(logic, scheme.GetVariable("_logic"));
            Assert.Same(game.FSM, scheme.GetVariable("_fsm"));

            // Across five updates, the log shows Wait entered and run three times. The two updates
            // before Initialize cannot leave Wait, because Ready is false. After "go", the Ready
            // condition moves the machine to Play with context "ready", and Play then runs twice.
            game.FSM.Update();
            game.FSM.Update();
            Assert.True(game.Initialize("go"));
            game.FSM.Update();
            game.FSM.Update();
            game.FSM.Update();

            Assert.Equal(new[] { "enter Wait<:", "Wait", "Wait", "Wait", "leave Wait>Play:ready", "enter Play<Wait:ready", "Play", "Play" }, logic.Log);
            Assert.Same(game.FSM.GetNode("Play"), game.FSM.ActiveNode);

            // Without its XML declaration the file loads the same root.
            Assert.IsType<SchemeTestGame>(Load(xml.Substring(xml.IndexOf("?>") + 2)).RootObject);
        }

        [Fact]
        public void QueuedTransitionsEnterAndLeaveEachNodeInOrder()
        {
            List<string> log = new List<string>();
            FSM fsm = new FSM();
            foreach (string name in new[] { "A", "B" })
            {
                fsm.AddNode(new FSMNode(name, fsm, null,
                    delegate(FSMNode node, FSMNode prev, object context) { log.Add("enter " + node.Name + ":" + context); },
                    delegate(FSMNode node, FSMNode next, object context) { log.Add("leave " + node.Name + ":" + context); }));
            }

            // NavigateTo only queues the move, so nothing is logged until Update.
            fsm.NavigateTo(fsm.GetNode("A"), 1);
            fsm.NavigateTo(fsm.GetNode("B"), 2);
            Assert.Empty(log);
            fsm.Update();

            // Update handles both queued moves in order. The leave carries the context of the
            // navigation that causes it: entering A with 1, leaving A with 2, entering B with 2.
            Assert.Equal(new[] { "enter A:1", "leave A:2", "enter B:2" }, log);
            Assert.Same(fsm.GetNode("B"), fsm.ActiveNode);
        }

        [Fact]
        public void MalformedSchemesAreRejected()
        {
            string head = "<?xml version='1.0'?><object type='Fensavex.Tests.SchemeTestGame, Fensavex.Tests'>" +
                "<object type='Fensavex.Tests.SchemeTestLogic, Fensavex.Tests' variable='_logic'/><fsm type='Fensavex.Framework.FSM.FSM' variable='_fsm'>";
            string tail = "</fsm></object>";

            // Each malformed node differs from a valid one in one place; this one lacks onLeave.
            Assert.ThrowsAny<Exception>(() => Load(head + "<node id='A' activity='_logic.Wait' onEnter='_logic.Enter'/>" + tail));
            // Here the activity name has no variable prefix.
            Assert.ThrowsAny<Exception>(() => Load(head + "<node id='A' activity='Wait' onEnter='_logic.Enter' onLeave='_logic.Leave'/>" + tail));
            // Here the prefix names the FSM variable, which provides no such callback.
            Assert.ThrowsAny<Exception>(() => Load(head + "<node id='A' activity='_fsm.Wait' onEnter='_logic.Enter' onLeave='_logic.Leave'/>" + tail));
            // The transition targets node B, which the scheme never declares, so loading fails
            // with KeyNotFoundException.
            Assert.Throws<KeyNotFoundException>(() => Load(head +
                "<node id='A' activity='_logic.Wait' onEnter='_logic.Enter' onLeave='_logic.Leave'><transitions><condition transition='B'/></transitions></node>" + tail));
        }
    }
}
