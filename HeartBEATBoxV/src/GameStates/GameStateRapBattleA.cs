/*
 * Runs the rap battle. It plays one music track per phrase of the current rap, shows the lyric
 * line that matches the track position, and moves to the next phrase when Enter is pressed or
 * speech recognition hears one of that phrase's recognizable words. OnActivated resets everything
 * to the first rap and phrase, loads the first track, and builds a speech engine whose grammar
 * holds every phrase's words. The recognition callback runs on the engine's thread and only sets a
 * volatile flag, which Update reads to advance on the game thread. After the last phrase
 * DetectWord sets the won flag, and Update then requests the score screen. Most state is static so
 * the static callback can reach it, which means all instances share it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;

using Xna.Common.Core.State;
using Xna.Common.Core.Managers;
using Xna.Common.Core.Input;
using Xna.Common.Core.Events;
using Xna.Common.Core.Interfaces;

using Xna.Common.UI;
using Xna.Common.UI.Interfaces;

namespace HeartBEATBoxV.GameStates
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;

    using Microsoft.Xna.Framework.Media;
    using System.Speech.Recognition;

    using HeartBEATBoxV.Gameplay;

    class GameStateRapBattleA : GameStateBase
    {
        public override IEnumerable<IUIElement> UserInterfaceElements { get; set; }

        // Params from the main constructor
        private readonly Microsoft.Xna.Framework.Graphics.SpriteBatch m_SpriteBatch;
        /// <summary>
        /// This is static so the static speech callback and DetectWord can read and advance the
        /// phrase. The player passed to the most recently constructed instance is the one used.
        /// </summary>
        private static Player m_Player;

        // Local variables
        Color m_LightColorA = new Color(128, 128, 128, 128);
        Color m_LightColorB = new Color(128, 0, 128, 128);
        Color m_LightColorC = new Color(128, 128, 0, 128);

        // Speech
        private readonly RapDatabase m_RapDatabase;

        /// <summary>
        /// Static like the player, rap and phrase state, which the static speech callback and
        /// DetectWord reach only through these fields.
        /// </summary>
        private static SequencedEventManager<IEvent> m_SequencedEventManager;

        // Speech engine.
        private static SpeechRecognitionEngine m_SpeechRecognitionEngine;

        // Music
        private static Microsoft.Xna.Framework.Media.Song m_SoundTrack;

        /// <summary>
        /// A false value means Update will start m_SoundTrack on its next call. DetectWord and
        /// OnActivated clear it whenever the track changes.
        /// </summary>
        private static bool m_SoundTrackIsPlaying;

        // Font
        private SpriteFont m_SpriteFont2;
        private SpriteFont m_SpriteFontRap;

        // Current rap used in the game
        private static Rap m_CurrentRap;

        // Has the player won the rap
        private static bool HasWonRap;

        /// <summary>
        /// Set by the speech callback on the recognizer's thread when the current phrase's final
        /// word is heard; Update then moves on to the next phrase on the game's thread.
        /// </summary>
        private static volatile bool m_FinalWordHeard;

        // Phases
        private static int CurrentTimeStampIndex;

        /// <summary>
        /// Each of the three animations (speakers, robot and player) keeps its own millisecond
        /// timer and frame counter. Update advances them and Draw reads them.
        /// </summary>
        private int speakersTimer = 0;
        private int speakerFrame = 0;
        // Textures
        // Other
        private Texture2D m_Prompt;

        // Lighting
        private Texture2D m_LightingA;
        private Texture2D m_LightingB;
        private Texture2D m_LightingC;

        // Speakers
        private Texture2D m_SpeakersA;
        private Texture2D m_SpeakersB;
        private Texture2D m_SpeakersShadow;


        // ROBO
        private int roboTimer = 0;
        private int roboFrame = 0;
        private Texture2D m_RoboTexture;

        // PLAYER
        private int playerTimer = 0;
        private int playerFrame = 0;
        private  Texture2D m_playerTexture;
        private Texture2D m_playerTexture2;


        private Texture2D m_SpeechBubble;
        private static ContentManager m_Content;

        public GameStateRapBattleA(int id, SequencedEventManager<IEvent> sequencedEventManager, Microsoft.Xna.Framework.Graphics.SpriteBatch spriteBatch, Player player, RapDatabase rapDatabase)
            : base(id, sequencedEventManager)
        {
            // init all base values
            m_SequencedEventManager = sequencedEventManager;
            m_SpriteBatch = spriteBatch;
            m_Player = player;

            m_RapDatabase = rapDatabase;
            // The rap is picked at construction so Load can choose the first track. OnActivated
            // resets the id to 0 and picks the rap again.
            m_CurrentRap = m_RapDatabase.Raps[player.CurrentRapId];

            // initialise speech; with no recognizer installed there is no engine, and Enter alone
            // moves the battle on.
            try
            {
                m_SpeechRecognitionEngine = new SpeechRecognitionEngine();
            }
            catch (System.PlatformNotSupportedException)
            {
                // A null engine is checked in InitaliseSpeechEngines and OnDeactivated, and
                // everything else runs without it.
                m_SpeechRecognitionEngine = null;
            }
        }

        public override void Load(ContentManager content)
        {
            // Kept in a static field because DetectWord and OnActivated load each phrase's track
            // through it later. Load must therefore run before the first activation.
            m_Content = content;

            m_Background = content.Load<Texture2D>("Backgrounds/Battlescreen");

            // Music
            m_SoundTrack = content.Load<Microsoft.Xna.Framework.Media.Song>("music/" + m_CurrentRap.RapPhrases[m_Player.CurrentRapPhrase].AudioFile);

            // Menu fonts
            m_SpriteFont2 = content.Load<SpriteFont>("fonts/spritefont2");
            m_SpriteFontRap = content.Load<SpriteFont>("fonts/spritefont3");

            // Lighting
            m_LightingA = content.Load<Texture2D>("sprites/light_left");
            m_LightingB = content.Load<Texture2D>("sprites/light_middle");
            m_LightingC = content.Load<Texture2D>("sprites/light_right");

            // Textures
            m_SpeakersA = content.Load<Texture2D>("Sprites/speakers1");
            m_SpeakersB = content.Load<Texture2D>("Sprites/speakers2");
            m_SpeakersShadow = content.Load<Texture2D>("Sprites/shadows");

            m_playerTexture = content.Load<Texture2D>("sprites/bal_strip_a");
            m_playerTexture2 = content.Load<Texture2D>("sprites/bal_strip_b");

            m_RoboTexture = content.Load<Texture2D>("sprites/rob_strip4");
            m_Prompt = content.Load<Texture2D>("sprites/speech_bubble");
        }

        public override void Unload(ContentManager content)
        {
        }

        public override void Update(GameTime gameTime, InputState inputState)
        {
            speakersTimer += gameTime.ElapsedGameTime.Milliseconds;

            // With 16 ms frames, for example, the timer passes 100 after seven frames (112 ms), so
            // each animation steps roughly nine times a second. Any time over 100 is dropped when
            // the timer resets to 0.
            if (speakersTimer > 100)
            {
                speakerFrame++;
                // The speakers alternate between two textures, the robot cycles through four strip
                // columns, and the player cycles through six frames across two strips.
                speakerFrame %= 2;
                speakersTimer = 0;
            }


            roboTimer += gameTime.ElapsedGameTime.Milliseconds;
            
            if (roboTimer > 100)
            {
                roboFrame++;
                roboFrame %= 4;
                roboTimer = 0;
            }

            playerTimer += gameTime.ElapsedGameTime.Milliseconds;

            if (playerTimer > 100)
            {
                playerFrame++;
                playerFrame %= 6;
                playerTimer = 0;
            }

            // Skip to the next phrase
            if (inputState.KeyboardState.JustPressed(Microsoft.Xna.Framework.Input.Keys.Enter))
            {
                // Enter advances to the next phrase directly, without the VFX event that a heard
                // word also raises.
                DetectWord();
            }

            // Reading and clearing the flag here keeps DetectWord, content loading and event
            // raising on the game thread. A word heard twice before this check still advances only
            // one phrase.
            if (m_FinalWordHeard)
            {
                m_FinalWordHeard = false;
                DetectWord();
                m_SequencedEventManager.RaiseEvent<SystemEvents.PlayVFX>((int)SystemEventsEnum.PlayVFX, true);
            }

            // Phases

            if (inputState.KeyboardState.JustPressed(Microsoft.Xna.Framework.Input.Keys.C))
            {
                m_SequencedEventManager.RaiseEvent<SystemEvents.PlayVFX>((int)SystemEventsEnum.PlayVFX, true);
            }

            // VO and Music
            if (!m_SoundTrackIsPlaying)
            {
                // Starts the phrase's track from the beginning. When DetectWord has just swapped
                // in the next track and cleared the flag, that track starts in this same Update.
                MediaPlayer.Play(m_SoundTrack);
                m_SoundTrackIsPlaying = true;
            }

            // HasWonRap stays true until OnActivated, so the state change is requested on every
            // Update until this state is left. W requests it at once.
            if (inputState.KeyboardState.JustPressed(Microsoft.Xna.Framework.Input.Keys.W) || HasWonRap)
            {
                System.Console.WriteLine("raise won rap event");
                var e = m_SequencedEventManager.RaiseEvent<SystemEvents.ChangeGameState>((int)SystemEventsEnum.ChangeGameState, true);

                e.DestinationGameState = (int)ValidGameStates.ScoreScreen;
            }

        }

        public override void Draw(GraphicsDevice graphicsDevice, GameTime gameTime)
        {
                base.DrawBackground(m_SpriteBatch);

                var nextLyric = m_RapDatabase.Raps[m_Player.CurrentRapId].RapPhrases[m_Player.CurrentRapPhrase].TimeStampsMs[CurrentTimeStampIndex];
                var audioTick = MediaPlayer.PlayPosition.TotalMilliseconds;

                // The index stops at the last timestamp, so Sentances must hold at least as many
                // entries as TimeStampsMs. Until Update starts this phrase's track, the position is
                // where the previous track stopped, so the index waits for the track.
                if (m_SoundTrackIsPlaying && (audioTick > nextLyric) && (CurrentTimeStampIndex < m_RapDatabase.Raps[m_Player.CurrentRapId].RapPhrases[m_Player.CurrentRapPhrase].TimeStampsMs.Count - 1))
                {
                    // The index moves at most one step per Draw, so after a jump in track position
                    // the lines catch up over consecutive frames.
                    CurrentTimeStampIndex++;
                }

                var sentance = m_RapDatabase.Raps[m_Player.CurrentRapId].RapPhrases[m_Player.CurrentRapPhrase].Sentances[CurrentTimeStampIndex];
                m_SpriteBatch.DrawString(m_SpriteFont2, sentance, new Vector2(10, 10), Color.WhiteSmoke);

                // speaker shall not rest
                m_SpriteBatch.End();
                m_SpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.Additive);
                m_SpriteBatch.End();
                // Leaves the batch begun with default settings for the draws below. Since End
                // needs a begun batch, the caller must have begun it before calling Draw.
                m_SpriteBatch.Begin();

                // The shadow is drawn first so the speakers drawn next cover it.
                m_SpriteBatch.Draw(m_SpeakersShadow, Vector2.Zero, Color.White);


                if (speakerFrame == 0)
                {
                    m_SpriteBatch.Draw(m_SpeakersA, Vector2.Zero, Color.White);

                }
                else
                {
                    m_SpriteBatch.Draw(m_SpeakersB, Vector2.Zero, Color.White);

                }

                // The source rectangle selects one quarter of the strip. For a 400 px wide strip,
                // frame 2 reads x from 200 to 300.
                Rectangle roboRect = new Rectangle(roboFrame * (m_RoboTexture.Width / 4), 0, m_RoboTexture.Width / 4, m_RoboTexture.Height);


                m_SpriteBatch.Draw(m_RoboTexture, new Vector2(0, 50), roboRect, Color.White);



                // The bubble with the phrase's FinalWord appears only once the lyric index has
                // reached the last timestamp, that is, during the phrase's last line.
                if (CurrentTimeStampIndex >= m_RapDatabase.Raps[m_Player.CurrentRapId].RapPhrases[m_Player.CurrentRapPhrase].TimeStampsMs.Count - 1)
                {
                    // Place the bubble behind the player
                    Vector2 promptPos = new Vector2(540, 80);

                    m_SpriteBatch.Draw(m_Prompt, promptPos, Color.White);

                    // Display the text
                    string txt = m_RapDatabase.Raps[m_Player.CurrentRapId].RapPhrases[m_Player.CurrentRapPhrase].FinalWord;
                    m_SpriteBatch.DrawString(m_SpriteFontRap, txt, new Vector2(50 + promptPos.X, 50 + promptPos.Y), Color.Red);

                }

                if (playerFrame < 3)
                {
                    // The first strip holds frames 0 to 2 in three equal columns. The destination
                    // keeps the column's own size at a fixed screen position.
                    Rectangle playerRect = new Rectangle(playerFrame * (m_playerTexture.Width / 3), 0, m_playerTexture.Width / 3, m_playerTexture.Height);
                    m_SpriteBatch.Draw(m_playerTexture, new Rectangle(760, 110, m_playerTexture.Width / 3, m_playerTexture.Height), playerRect, Color.White);


                }
                else
                {
                    // Frames 3 to 5 map back to columns 0 to 2 of the second strip.
                    Rectangle playerRect = new Rectangle((playerFrame - 3) * (m_playerTexture2.Width / 3), 0, m_playerTexture2.Width / 3, m_playerTexture2.Height);
                    m_SpriteBatch.Draw(m_playerTexture2, new Rectangle(760, 110, m_playerTexture2.Width / 3, m_playerTexture2.Height), playerRect, Color.White);


                }
        }

        public override void OnEvent(IEvent myEvent) {}

        public override void RegisterForEvents() {}

        public override void RestartGame() {}

        private static void InitaliseSpeechEngines(IEnumerable<string> insults)
        {
            var gb = CreateCustomGrammar(insults);

            // The previous engine is disposed before a new one is built, so each activation
            // listens with a single engine; with no recognizer installed, there is none.
            if (m_SpeechRecognitionEngine == null) return;
            m_SpeechRecognitionEngine.Dispose();
            m_SpeechRecognitionEngine = new SpeechRecognitionEngine();

            // Input is set before RecognizeAsync starts, which needs it in place.
            m_SpeechRecognitionEngine.SetInputToDefaultAudioDevice();
            m_SpeechRecognitionEngine.UnloadAllGrammars();
            m_SpeechRecognitionEngine.LoadGrammar(gb);

            m_SpeechRecognitionEngine.SpeechRecognized += m_SpeechRecognitionEngine_SpeechRecognized;

            // Multiple mode keeps recognizing after each result, so any listed word can fire the
            // callback until the engine is disposed.
            m_SpeechRecognitionEngine.RecognizeAsync(RecognizeMode.Multiple);

            foreach (var insult in insults)
            {
                System.Console.WriteLine("");
                System.Console.WriteLine("Current Grammer");
                System.Console.WriteLine(" " + insult);
            }
        }

        private static Grammar CreateCustomGrammar(IEnumerable<string> insults)
        {
            // The grammar takes the culture of the thread that calls OnActivated.
            var ci = Thread.CurrentThread.CurrentCulture;
            var gb = new GrammarBuilder();
            gb.Culture = ci;
                // The grammar accepts any single one of the listed words, so e.Result.Text in the
                // callback is one of them.
                gb.Append(new Choices(insults.ToArray()));
            return new Grammar(gb);
        }

        /// <summary>
        /// Raised by the recognizer on its own thread, so it only flags the final word, and Update
        /// moves on to the next phrase.
        /// </summary>
        private static void m_SpeechRecognitionEngine_SpeechRecognized(object sender, SpeechRecognizedEventArgs e)
        {
            // DEBUG OUTPUT
            System.Console.WriteLine(string.Format("Recognized:{0}", e.Result.Text));

            // Guards the index after the last phrase, when CurrentRapPhrase equals the phrase
            // count.
            if (m_Player.CurrentRapPhrase < m_CurrentRap.RapPhrases.Count())
            {
                // Only words of the current phrase count. A word from another phrase still matches
                // the grammar but is ignored here.
                if (m_CurrentRap.RapPhrases[m_Player.CurrentRapPhrase].RecognizableWords.Contains(e.Result.Text))
                {
                    m_FinalWordHeard = true;
                }
            }
        }

        private static void DetectWord()
        {
            System.Console.WriteLine("Next phrase");
            // Advances the phrase counter held on the player, which Load, Draw and the callback
            // all use to index phrases.
            m_Player.CurrentRapPhrase += 1;
            // Resets the lyric line so Draw starts the new phrase at its first sentence.
            CurrentTimeStampIndex = 0;
            m_SoundTrackIsPlaying = false;

            // Check if we have won the rap
            if (m_Player.CurrentRapPhrase >= m_CurrentRap.RapPhrases.Count)
            {
                System.Console.WriteLine("won rap");
                HasWonRap = true;
            }
            else
            {
                m_SoundTrack = m_Content.Load<Microsoft.Xna.Framework.Media.Song>("music/" + m_CurrentRap.RapPhrases[m_Player.CurrentRapPhrase].AudioFile);
            }
        }

        public override void OnDeactivated()
        {
            System.Console.WriteLine("Rap battle deactivated");
            base.OnDeactivated();
            // Stops the music so the phrase track does not keep playing under the next state.
            MediaPlayer.Stop();
            // The engine stops listening here, and OnActivated builds a new one.
            m_SpeechRecognitionEngine?.Dispose();
        }

        public override void OnActivated()
        {
            base.OnActivated();

            // Flags from the previous battle are cleared first, so a stale win or heard word
            // cannot end or advance the new one.
            m_SoundTrackIsPlaying = false;
            HasWonRap = false;
            m_FinalWordHeard = false;

            // Every activation starts again from the first rap, its first phrase and its first
            // lyric line.
            m_Player.CurrentRapId = 0;
            m_Player.CurrentRapPhrase = 0;
            CurrentTimeStampIndex = 0;
            m_CurrentRap = m_RapDatabase.Raps[m_Player.CurrentRapId];

            // Music
            m_SoundTrack = m_Content.Load<Microsoft.Xna.Framework.Media.Song>("music/" + m_CurrentRap.RapPhrases[m_Player.CurrentRapPhrase].AudioFile);
            
            // Stops any track left playing. The flag cleared above makes the first Update start
            // the newly loaded first track.
            MediaPlayer.Stop();

            // The grammar holds the words of all phrases, while the callback accepts only the
            // current phrase's words.
            var recWords = new List<string>();
            foreach (var item in m_CurrentRap.RapPhrases)
            {
                recWords.AddRange(item.RecognizableWords);
            }

            // Runs last, after the phrase state is reset, because the engine starts listening here
            // and its callback reads that state.
            InitaliseSpeechEngines(recWords);
        }
    }
}
