/*
 * Unit tests for the shared library's event managers, resource pool, state machine, input state,
 * particle manager and XML serialization helper. Small helper types record what the library does:
 * Recorder logs every event it hears and can react during dispatch, and RecordingState appends
 * each lifecycle call, tagged with its id, to a list that several states share, so the order of
 * calls across states can be asserted. Each test builds its own objects and checks results only
 * through their public members and what the helpers recorded.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Shmup.Engine.Interfaces;
using Xna.Common.Core.Events;
using Xna.Common.Core.Events.SystemEvents;
using Xna.Common.Core.Graphics;
using Xna.Common.Core.Input;
using Xna.Common.Core.Interfaces;
using Xna.Common.Core.Managers;
using Xna.Common.Core.Serialization;
using Xna.Common.Core.State;
using Xna.Common.Core.Vfx;
using Xna.Common.UI.Interfaces;
using Xunit;

namespace HeartBEATBoxV.Tests
{
    /// <summary>
    /// Events are routed by Id, so a test chooses the listeners that will hear it by setting this.
    /// </summary>
    public class TestEvent : IEvent
    {
        public int Id { get; set; }
    }

    /// <summary>
    /// Keeps every event in the order it arrived, then runs Then, which lets a test act in the
    /// middle of dispatch.
    /// </summary>
    public class Recorder : IEventListener<IEvent>
    {
        public readonly List<IEvent> Heard = new List<IEvent>();
        /// <summary>
        /// A no-op default lets OnEvent call Then without a null check.
        /// </summary>
        public Action<IEvent> Then = e => { };

        public void OnEvent(IEvent myEvent)
        {
            Heard.Add(myEvent);
            Then(myEvent);
        }
    }

    public class RecordingState : GameStateBase
    {
        /// <summary>
        /// Both states in a test get the same list, so their calls interleave in one order.
        /// </summary>
        public readonly List<string> Calls;

        public RecordingState(int id, List<string> calls) : base(id, null)
        {
            Calls = calls;
        }

        public override IEnumerable<IUIElement> UserInterfaceElements { get; set; }
        public override void Load(Microsoft.Xna.Framework.Content.ContentManager content) { Calls.Add("load " + Id); }
        public override void Unload(Microsoft.Xna.Framework.Content.ContentManager content) { }
        public override void Update(GameTime gameTime, InputState inputState) { Calls.Add("update " + Id); }
        public override void Draw(GraphicsDevice graphicsDevice, GameTime gameTime) { Calls.Add("draw " + Id); }
        public override void OnEvent(IEvent myEvent) { }
        public override void RegisterForEvents() { }
        public override void RestartGame() { Calls.Add("restart " + Id); }
        public override void OnActivated() { Calls.Add("activated " + Id); }
        public override void OnDeactivated() { Calls.Add("deactivated " + Id); }
    }

    public class SerializedScore
    {
        public string Name { get; set; }
        public int Points { get; set; }
    }

    public class LibraryTests
    {
        /// <summary>
        /// Raised events wait in a queue and reach listeners only on Update, and only listeners
        /// registered for the event's Id hear them.
        /// </summary>
        [Fact]
        public void EventManagerDeliversQueuedEventsToTheListenersOfTheirIdOnUpdate()
        {
            var manager = new EventManager<IEvent>();
            var one = new Recorder();
            var two = new Recorder();
            manager.RegisterListener(one, 1);
            manager.RegisterListener(two, 2);
            var sent = new TestEvent { Id = 1 };

            manager.RaiseEvent(sent);
            // Raising alone delivers nothing before Update.
            Assert.Empty(one.Heard);
            manager.Update(16);

            Assert.Same(sent, Assert.Single(one.Heard));
            Assert.Empty(two.Heard);
            // Update empties the queue once it has delivered.
            Assert.Equal(0, manager.NumberOfQueuedEvents());
        }

        [Fact]
        public void EventsRaisedDuringDispatchAreDeliveredInTheSameUpdate()
        {
            var manager = new EventManager<IEvent>();
            var first = new Recorder();
            var second = new Recorder();
            // Raising during dispatch: the id 2 event must still reach the second listener in this
            // same Update.
            first.Then = e => manager.RaiseEvent(new TestEvent { Id = 2 });
            manager.RegisterListener(first, 1);
            manager.RegisterListener(second, 2);

            manager.RaiseEvent(new TestEvent { Id = 1 });
            manager.Update(16);

            Assert.Single(second.Heard);
        }

        [Fact]
        public void AListenerRegisteredTwiceForOneIdIsRejected()
        {
            var listener = new Recorder();
            var plain = new EventManager<IEvent>();
            var sequenced = new SequencedEventManager<IEvent>();
            plain.RegisterListener(listener, 1);
            sequenced.RegisterListener(listener, 1);

            // Assert.Throws matches the exact type, so both managers must throw Exception itself,
            // not a subclass.
            Assert.Throws<Exception>(() => plain.RegisterListener(listener, 1));
            Assert.Throws<Exception>(() => sequenced.RegisterListener(listener, 1));
        }

        [Fact]
        public void SequencedEventManagerDispatchesPooledEventsThenReturnsThemToTheirPool()
        {
            var manager = new SequencedEventManager<IEvent>();
            var listener = new Recorder();
            manager.RegisterListener(listener, (int)SystemEventsEnum.ChangeGameState);

            // The generic RaiseEvent returns the pooled event so the caller can fill it in before
            // Update; five succeed here.
            var raised = Enumerable.Range(0, 5).Select(i => manager.RaiseEvent<ChangeGameState>(-2, false)).ToList();
            // Setting a field after raising still reaches the listener, since the same instance is
            // delivered.
            raised[0].DestinationGameState = 4;
            // A sixth request without growth gives null, as the pool is spent.
            Assert.Null(manager.RaiseEvent<ChangeGameState>(-2, false));
            manager.Update(16);

            Assert.Equal(4, ((ChangeGameState)listener.Heard[0]).DestinationGameState);
            Assert.Equal(5, listener.Heard.Count);
            // All five are back in the pool, so five more can be had without growing it.
            Assert.All(Enumerable.Range(0, 5), i => Assert.NotNull(manager.RaiseEvent(-2, false)));
        }

        [Fact]
        public void AnExhaustedPoolGivesNullOrGrowsAsAsked()
        {
            // A pool of one item: the first request without growth succeeds, the second gets null,
            // and asking to grow gives a new item.
            var pool = new ResourcePool<TestEvent>(() => new TestEvent(), 1);

            Assert.NotNull(pool.RequestPoolItem(false));
            Assert.Null(pool.RequestPoolItem(false));
            Assert.NotNull(pool.RequestPoolItem(true));
        }

        [Fact]
        public void AListenerForAllSystemEventsHearsEachAndIsUnregisteredFromAll()
        {
            var manager = new SequencedEventManager<IEvent>();
            var listener = new Recorder();
            manager.RegisterListenerForAllGameSystemEvents(listener);
            // Registering for all system events registers the listener under seven ids.
            Assert.Equal(7, manager.NumberOfRegisteredEvents(listener));

            // Casting each boxed enum value to int in foreach works because the enum's values
            // unbox to int.
            foreach (int id in Enum.GetValues(typeof(SystemEventsEnum)))
            {
                manager.RaiseEvent(id, false);
            }
            manager.Update(16);
            // Events are delivered in the order they were raised, one for each enum value.
            Assert.Equal(Enum.GetValues(typeof(SystemEventsEnum)).Cast<SystemEventsEnum>().Select(e => (int)e), listener.Heard.Select(e => e.Id));

            manager.UnregisterAll(listener);
            manager.RaiseEvent(-1, false);
            manager.Update(16);
            Assert.Equal(0, manager.NumberOfRegisteredEvents(listener));
            // After UnregisterAll no further event arrives, so the count stays at seven.
            Assert.Equal(7, listener.Heard.Count);
        }

        /// <summary>
        /// LoadContent loads states in the order they were added, SetState deactivates the old
        /// state before activating the new one, Update and Draw reach only the current state, and
        /// RestartGame reaches every state.
        /// </summary>
        [Fact]
        public void StateMachineRunsOnlyTheCurrentStateAndHandsOver()
        {
            var calls = new List<string>();
            var machine = new StateMachine();
            machine.AddState(new RecordingState(1, calls));
            machine.AddState(new RecordingState(2, calls));

            machine.LoadContent(null);
            // The first SetState has no previous state, so the list gains only "activated 1".
            machine.SetState(1);
            machine.Update(new GameTime(), new InputState());
            machine.SetState(2);
            machine.Update(new GameTime(), new InputState());
            machine.Draw(null, new GameTime());
            machine.RestartGame();

            // Expected trace: both loads, then activation and update of 1, the handover to 2 with
            // its update and draw, then restart of both in order.
            Assert.Equal(new[] { "load 1", "load 2", "activated 1", "update 1", "deactivated 1", "activated 2", "update 2", "draw 2", "restart 1", "restart 2" }, calls);
        }

        /// <summary>
        /// Frames: S goes down (true), S stays down (false), S released (false), S down again with
        /// Enter (true).
        /// </summary>
        [Fact]
        public void JustPressedHoldsOnlyOnTheFirstFrameAKeyIsDown()
        {
            var input = new InputState();
            Func<Keys[], bool> frame = keys =>
            {
                // The last argument divides pointer coordinates; it is 1 here, and keys are
                // unaffected.
                input.Update(new TouchCollection(), new MouseState(), new KeyboardState(keys), 1f);
                return input.KeyboardState.JustPressed(Keys.S);
            };

            Assert.True(frame(new[] { Keys.S }));
            Assert.False(frame(new[] { Keys.S }));
            Assert.False(frame(new Keys[0]));
            Assert.True(frame(new[] { Keys.S, Keys.Enter }));
        }

        [Fact]
        public void AClickCountsOnItsFirstFrameADragGivesItsDeltaAndTouchComesFirst()
        {
            var input = new InputState();
            // Left button held at (300, 200); with a scale of 2 this reads as X 150.
            var held = new MouseState(300, 200, 0, ButtonState.Pressed, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released);
            var dragged = new MouseState(340, 200, 0, ButtonState.Pressed, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released);

            input.Update(new TouchCollection(), held, new KeyboardState(), 2f);
            Assert.Equal(ButtonState.Pressed, input.MouseState.LeftButton);
            Assert.Equal(150, input.MouseState.X);
            // The first frame has no earlier position, so DeltaX is 0.
            Assert.Equal(0f, input.MouseState.DeltaX);
            input.Update(new TouchCollection(), dragged, new KeyboardState(), 2f);
            // The button is still physically held, but a click counts as Pressed only on its first
            // frame.
            Assert.Equal(ButtonState.Released, input.MouseState.LeftButton);
            // The drag from 300 to 340 is 40 pixels, divided by 2 to give 20.
            Assert.Equal(20f, input.MouseState.DeltaX);

            var touch = new TouchCollection(new[] { new TouchLocation(1, TouchLocationState.Pressed, new Vector2(40, 60)) });
            input.Update(touch, held, new KeyboardState(), 2f);
            Assert.Equal(ButtonState.Pressed, input.MouseState.LeftButton);
            // A touch wins over the held mouse: (40, 60) divided by 2 is (20, 30), and it reads as
            // Pressed.
            Assert.Equal(new Point(20, 30), new Point(input.MouseState.X, input.MouseState.Y));
            input.Update(new TouchCollection(new[] { new TouchLocation(1, TouchLocationState.Moved, new Vector2(50, 60)) }), held, new KeyboardState(), 2f);
            // A moved touch is no longer a first frame, so it reads as Released.
            Assert.Equal(ButtonState.Released, input.MouseState.LeftButton);
        }

        /// <summary>
        /// Returns min and counts its calls, so a change in the count shows that a spawn drew
        /// random numbers.
        /// </summary>
        private class CountingRandomizer : IRandomizer
        {
            public int Calls;

            public int GetRandomNumber(int min, int max)
            {
                Calls++;
                return min;
            }
        }

        [Fact]
        public void ParticleExplosionsComeFromAPoolOf50AndExpireWhenTheirTimeIsOut()
        {
            var randomizer = new CountingRandomizer();
            var particles = new SimpleParticleManager(null, randomizer);
            // Fifty explosions take the whole pool.
            for (int i = 0; i < 50; i++) particles.SpawnExplosion(10, 10);
            var calls = randomizer.Calls;

            particles.SpawnExplosion(10, 10);
            // With the pool spent, a 51st spawn draws no random numbers.
            Assert.Equal(calls, randomizer.Calls);
            // 1999 ms is just short of the explosions' lifetime, so none is freed yet.
            particles.Update(1999);
            particles.SpawnExplosion(10, 10);
            Assert.Equal(calls, randomizer.Calls);

            // One more millisecond makes 2000 in all, the explosions expire, and a spawn draws
            // random numbers again.
            particles.Update(1);
            particles.SpawnExplosion(10, 10);
            Assert.True(randomizer.Calls > calls);
        }

        [Fact]
        public void SerializationHelperRoundTripsThroughAStringAndAFile()
        {
            var score = new SerializedScore { Name = "Archie", Points = 42 };
            var xml = SerializationHelper.XmlSerialize(score);
            // The XML string is turned into UTF-8 bytes so it can be read back through a stream.
            var fromString = SerializationHelper.XmlDeserialize<SerializedScore>(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(xml)));
            // GetTempFileName creates an empty file, which XmlWriteToFile then writes over.
            var path = Path.GetTempFileName();
            SerializationHelper.XmlWriteToFile(score, path);
            var fromFile = SerializationHelper.XmlLoadFromFile<SerializedScore>(path);
            // The file is deleted before the assertions run.
            File.Delete(path);

            // Comparing object arrays checks both fields in one assertion.
            Assert.Equal(new object[] { "Archie", 42 }, new object[] { fromString.Name, fromString.Points });
            Assert.Equal(new object[] { "Archie", 42 }, new object[] { fromFile.Name, fromFile.Points });
        }
    }
}
