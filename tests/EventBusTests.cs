/*
 * Tests the event service and the EventID registry. Events sent with PostEvent are queued and
 * handed to subscribers on the next game update, by which point the game clock is already one step
 * ahead. The tests pump frames and compare each handler's recorded calls and times with the post
 * time plus whole TargetElapsedTime steps.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Fensavex.Framework.Core;
using Fensavex.Framework.Event;
using Xunit;

namespace Fensavex.Tests
{
    [Collection("Game")]
    public class EventBusTests
    {
        private readonly GameFixture _game;

        public EventBusTests(GameFixture game)
        {
            _game = game;
        }

        private TimeSpan Now()
        {
            return _game.Service<IGameTimeService>().GetCurrentGameTime().TotalGameTime;
        }

        [Fact]
        public void EveryEventIDFieldOfTheListedAssembliesIsNumberedOnceAndFoundByNameAndID()
        {
            SortedDictionary<int, string> ids = new SortedDictionary<int, string>();
            // Scans every type marked with EventIDAttribute in the listed assemblies, and every
            // public field of it typed EventID.
            foreach (Assembly assembly in TypeHelper.PrivateAssemblies)
            {
                foreach (Type type in assembly.GetTypes())
                {
                    if (type.GetCustomAttributes(typeof(EventIDAttribute), true).Length == 0)
                    {
                        continue;
                    }
                    foreach (FieldInfo field in type.GetFields())
                    {
                        if (field.FieldType != typeof(EventID))
                        {
                            continue;
                        }
                        // GetValue(null) reads the field as static.
                        EventID id = (EventID)field.GetValue(null);
                        Assert.NotNull(id);
                        // Dictionary Add throws on a repeated ID, so each ID must belong to a
                        // single field.
                        ids.Add(id.ID, id.Name);
                        // The cache returns the same instance by the type's full name plus the
                        // field name, and by its number.
                        Assert.Same(id, EventIDCache.GetEventIDByName(type.FullName + "." + field.Name));
                        Assert.Same(id, EventIDCache.GetEventIDByID(id.ID));
                    }
                }
            }
            Assert.Contains(GlobalGameEvent.RequestGameExit.ID, ids.Keys);
            // Read in ascending ID order, the names are already in ordinal order; of any two
            // names, the ordinally smaller one has the lower ID.
            List<string> ordinal = new List<string>(ids.Values);
            ordinal.Sort(string.CompareOrdinal);
            Assert.Equal(ordinal, ids.Values);

            string xml = _game.Service<IFileService>().ReadAsString("data\\networkeventlist.xml");
            // The network event list file names 13 events; LoadList resolves them to the
            // registered instances, the first being NetworkDataRulesEvent.
            EventID[] list = new EventListLoader().LoadList(xml);
            Assert.Equal(13, list.Length);
            Assert.Same(Fensavex.Framework.Networking.NetworkEvent.NetworkDataRulesEvent, list[0]);
        }

        [Fact]
        public void PostedEventReachesItsSubscriberOnTheNextUpdateWithSenderAndArgs()
        {
            IEventService events = _game.Service<IEventService>();
            EventID id = BaseEventIDs.ErrorInvalidEventID;
            List<Tuple<EventID, object, EventComponentArgs, TimeSpan>> calls = new List<Tuple<EventID, object, EventComponentArgs, TimeSpan>>();
            events.Subscribe(id, this, (e, s, a) => calls.Add(Tuple.Create(e, s, a, Now())));
            object sender = new object();
            EventComponentArgs args = new EventComponentArgs();

            TimeSpan postedAt = Now();
            events.PostEvent(id, sender, args);
            // Nothing is delivered at post time.
            Assert.Empty(calls);
            _game.Game.RunOneFrame();

            // The handler gets the same id, sender and args, at the post time plus one
            // TargetElapsedTime, the step the frame added to the clock.
            Assert.Equal(new[] { Tuple.Create(id, sender, args, postedAt + _game.Game.TargetElapsedTime) }, calls);
            events.UnsubscribeAll(this);
            _game.Game.RunOneFrame();
        }

        [Fact]
        public void SubscribingAgainRightAfterUnsubscribeAllKeepsTheNewSubscription()
        {
            IEventService events = _game.Service<IEventService>();
            EventID id = BaseEventIDs.ErrorInvalidEventID;
            int calls = 0;
            events.Subscribe(id, this, (e, s, a) => calls++);
            _game.Game.RunOneFrame();

            events.UnsubscribeAll(this);
            // Subscribing again right after UnsubscribeAll: the later post reaches exactly one
            // handler once, so the old handler is gone and the new one kept.
            events.Subscribe(id, this, (e, s, a) => calls++);
            _game.Game.RunOneFrame();
            events.PostEvent(id, this, null);
            _game.Game.RunOneFrame();
            events.UnsubscribeAll(this);
            _game.Game.RunOneFrame();

            Assert.Equal(1, calls);
        }

        [Fact]
        public void UnsubscribedOwnersAndRemovedEventsGetNothingAndCallbackPostsWaitForTheNextUpdate()
        {
            IEventService events = _game.Service<IEventService>();
            EventID first = BaseEventIDs.ErrorInvalidEventID;
            EventID second = Fensavex.Framework.Core.Leaderboards.LeaderboardEvent.Leaderboard_DataReady;
            object other = new object();
            List<string> calls = new List<string>();
            // The first handler posts the second event from inside its own callback.
            events.Subscribe(first, this, (e, s, a) => { calls.Add("first " + Now()); events.PostEvent(second, this, null); });
            events.Subscribe(second, this, (e, s, a) => calls.Add("second " + Now()));
            events.Subscribe(first, other, (e, s, a) => calls.Add("other"));
            // Only other's handler for first is removed; both of this object's handlers stay.
            events.Unsubscribe(first, other);

            events.PostEvent(first, this, null);
            TimeSpan postedAt = Now();
            _game.RunFrames(3);
            TimeSpan step = _game.Game.TargetElapsedTime;
            // first runs one step after the post, and second, posted during that update, runs one
            // step after that.
            Assert.Equal(new[] { "first " + (postedAt + step), "second " + (postedAt + step + step) }, calls);

            calls.Clear();
            events.PostEvent(second, this, null);
            // Drops the queued second before it is delivered; after UnsubscribeAll, neither post
            // reaches a handler over two frames.
            events.RemoveEventFromInactiveQueue(second);
            events.UnsubscribeAll(this);
            events.PostEvent(first, this, null);
            _game.RunFrames(2);
            Assert.Empty(calls);
            // A null event ID is refused with ArgumentNullException at post time.
            Assert.Throws<ArgumentNullException>(() => events.PostEvent(null, this, null));
        }
    }
}
