using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Reflection;
using System.Threading;
using HeartBEATBoxV;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xna.Common.Core.Interfaces;
using Xna.Common.Core.Managers;
using Xna.Common.Core.State;
using Xunit;

namespace HeartBEATBoxV.Tests
{
    /// <summary>
    /// Game1 run frame by frame: its own Update and Draw, with the elapsed time and the keys held
    /// that a test chooses. Standard input, the recognizer's microphone, is a pipe the test writes.
    /// </summary>
    public sealed class TestGame : Game1
    {
        private const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
        private static readonly MethodInfo s_SetKeys = typeof(Keyboard).GetMethod("SetKeys", Any);
        private static readonly StreamWriter s_Microphone;
        private TimeSpan m_Total;

        static TestGame()
        {
            var pipe = new AnonymousPipeServerStream(PipeDirection.Out);
            Console.SetIn(new StreamReader(new AnonymousPipeClientStream(PipeDirection.In, pipe.ClientSafePipeHandle)));
            s_Microphone = new StreamWriter(pipe) { AutoFlush = true };
        }

        public TestGame()
        {
            // Disposing a game clears MonoGame's reader registrations: register the video reader
            // again, as the game's module initializer does once.
            typeof(Game1).Assembly.GetType("Microsoft.Xna.Framework.Media.VideoReader").GetMethod("Register", Any).Invoke(null, null);
            RunOneFrame();
        }

        public static void Say(string words)
        {
            s_Microphone.WriteLine(words);
        }

        /// <summary>
        /// Runs frames of at most 100 ms for the given time, the keys held down. The game reads
        /// the milliseconds part of a frame's time, so a frame of a second or more would not do.
        /// </summary>
        public void Step(int ms, params Keys[] keys)
        {
            s_SetKeys.Invoke(null, new object[] { new List<Keys>(keys) });
            for (var frame = Math.Min(ms, 100); ms > 0; ms -= frame, frame = Math.Min(ms, 100))
            {
                m_Total += TimeSpan.FromMilliseconds(frame);
                var gameTime = new GameTime(m_Total, TimeSpan.FromMilliseconds(frame));
                Update(gameTime);
                Draw(gameTime);
            }
        }

        public void Press(Keys key)
        {
            Step(16, key);
            Step(16);
        }

        /// <summary>Steps until the state changes or the wall-clock time runs out.</summary>
        public void StepUntil(Func<bool> done, int seconds = 10)
        {
            var end = DateTime.UtcNow.AddSeconds(seconds);
            while (!done() && DateTime.UtcNow < end)
            {
                Thread.Sleep(16);
                Step(16);
            }
        }

        public static T Get<T>(object owner, string name)
        {
            var type = owner as Type ?? owner.GetType();
            FieldInfo field = null;
            for (; field == null && type != null; type = type.BaseType) field = type.GetField(name, Any);
            return (T)field.GetValue(owner is Type ? null : owner);
        }

        public GameStateBase CurrentState
        {
            get { return Get<GameStateBase>(Get<StateMachine>(this, "m_StateMachine"), "m_CurrentState"); }
        }

        public string State
        {
            get { return CurrentState.GetType().Name; }
        }

        public SequencedEventManager<IEvent> Events
        {
            get { return Get<SequencedEventManager<IEvent>>(this, "m_SequencedEventManager"); }
        }

        public Player Player
        {
            get { return Get<Player>(this, "m_Player"); }
        }

        public bool ExitRequested
        {
            get { return Get<bool>(this, "_shouldExit"); }
        }

        /// <summary>The back buffer's pixels in the given rectangle, as drawn by the last Step.</summary>
        public Color[] Pixels(Rectangle area)
        {
            var pixels = new Color[area.Width * area.Height];
            GraphicsDevice.GetBackBufferData(area, pixels, 0, pixels.Length);
            return pixels;
        }

        public static bool AnyRed(Color[] pixels)
        {
            return pixels.Any(p => p.R > 100 && p.G < 60 && p.B < 60);
        }

        /// <summary>Runs the action with the console's output kept, and gives what was written.</summary>
        public static string CaptureConsole(Action<Func<string>> act)
        {
            var text = new StringWriter();
            var writer = TextWriter.Synchronized(text);
            var before = Console.Out;
            Func<string> written = () => { lock (writer) return text.ToString(); };
            Console.SetOut(writer);
            try
            {
                act(written);
            }
            finally
            {
                Console.SetOut(before);
            }
            return written();
        }

        public bool Loaded(string asset)
        {
            return Get<Dictionary<string, object>>(Content, "loadedAssets").ContainsKey(asset);
        }

        protected override void Dispose(bool disposing)
        {
            // The battle's recognizer is static: stop it, so it does not hear for the next game.
            var battle = typeof(Game1).Assembly.GetType("HeartBEATBoxV.GameStates.GameStateRapBattleA");
            Get<IDisposable>(battle, "m_SpeechRecognitionEngine")?.Dispose();
            base.Dispose(disposing);
        }
    }
}
