/*
 * Runs the game loop. It sets up the window, audio, state machine and event manager, fills the rap
 * database, and checks whether speech recognition can run before the first screen is chosen. Each
 * frame it updates input, the current state, the fade, the thunder queue and then the event
 * manager. It draws the state, an optional cray sprite and the fade in one sprite batch. As an
 * event listener it changes states, restarts, quits, and shows a short-lived, randomly placed cray
 * sprite for melodic sound and visual effect events.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xna.Common.Core.Input;
using Xna.Common.Core.Interfaces;
using Xna.Common.Core.Managers;
using Xna.Common.Core.Events;
using Xna.Common.Core.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Graphics.PackedVector;
using Microsoft.Xna.Framework.Audio;
using HeartBEATBoxV.Gameplay;
using HeartBEATBoxV.GameStates;

namespace HeartBEATBoxV
{
    public class Game1 : Microsoft.Xna.Framework.Game, IEventListener<IEvent>
    {

        private const int ScreenWidth = 1366;
        private const int ScreenHeight = 768;
        private readonly GraphicsDeviceManager m_Graphics;
        private SpriteBatch m_SpriteBatch;
        

        /// <summary>
        /// This one Player instance is passed to six of the states, which all share it.
        /// </summary>
        private readonly Player m_Player = new Player();

        private readonly AudioManager m_AudioManager;
        private readonly Xna.Common.Core.State.StateMachine m_StateMachine;
        private readonly SequencedEventManager<IEvent> m_SequencedEventManager;
        private readonly InputState m_InputState;

        private ColorFlash m_ColorFlash;

        /// <summary>
        /// While this is non-null it is drawn over the current state every frame. Update sets it
        /// back to null once CrayTimer runs out.
        /// </summary>
        private Texture2D SFXImage;
        /// <summary>
        /// A white tint with alpha 96 of 255, so the cray sprite is drawn partly see-through.
        /// </summary>
        private Color CrayColor = new Color(255, 255, 255, 96);

        /// <summary>
        /// Milliseconds the cray sprite has left. Events set it to 1500, and Update counts it down
        /// by each frame's elapsed time.
        /// </summary>
        private int CrayTimer = 0;
        private float CrayX;
        private float CrayY;
        private float rot;
        private Rectangle srcRect;

        /// <summary>
        /// When false, startup goes to the NoSpeech screen instead of the backstory.
        /// </summary>
        private bool validCulture;

        public Game1()
        {
            m_Graphics = new GraphicsDeviceManager(this);
            m_Graphics.PreferredBackBufferWidth = ScreenWidth;
            m_Graphics.PreferredBackBufferHeight = ScreenHeight;
            Content.RootDirectory = "Content";
            m_AudioManager = new AudioManager(Content);
            m_StateMachine = new Xna.Common.Core.State.StateMachine();
            m_SequencedEventManager = new SequencedEventManager<IEvent>();
            // Both listeners are on the same manager, so every event reaches Game1 and the
            // AudioManager alike. A melodic PlaySFX event therefore both plays a sound and shows a
            // sprite.
            m_SequencedEventManager.RegisterListenerForAllGameSystemEvents(this);
            m_SequencedEventManager.RegisterListenerForAllGameSystemEvents(m_AudioManager);
            m_InputState = new InputState();

            var cultureInfo = System.Threading.Thread.CurrentThread.CurrentCulture;
            Console.WriteLine("Region Culture:" + cultureInfo.DisplayName);

            // Starts as valid and is cleared only by the two checks below.
            validCulture = true;

            
            // The engine is created only to read its culture and is disposed straight away. If no
            // recognizer is installed, the constructor throws, and the NoSpeech screen is shown.
            try
            {
                using (var recognizer = new System.Speech.Recognition.SpeechRecognitionEngine())
                {
                    var recogCulture = recognizer.RecognizerInfo.Culture;
                    Console.WriteLine("Speech Recognition Culture:" + recogCulture.DisplayName);

                    // Only one mismatch is rejected: an en-GB recognizer under a thread culture
                    // other than en-GB. An en-US recognizer under de-DE stays valid, while an
                    // en-GB recognizer under en-US does not.
                    if (recogCulture.Name == "en-GB" && cultureInfo.Name != "en-GB")
                    {
                        validCulture = false;
                    }
                }
            }
            catch (PlatformNotSupportedException)
            {
                validCulture = false;
            }

        }
        

        protected override void Initialize()
        {
            base.Initialize();
        }

        protected override void LoadContent()
        {
            
            // One rap, with id 0 and eight phrases, is added here, and only the BattleA state is
            // given this database.
            var rapDB = new Gameplay.RapDatabase();

            var raps = rapDB.Raps;

            // In every phrase below, FinalWord is also the first entry of RecognizableWords.
            // TimeStampsMs holds one value per line of Sentances: two values, or one for line3.
            raps.Add(new Rap
            {
                Id = 0,
                RapPhrases = new List<RapPhrase>
                {
                    new RapPhrase
                    {
                        AudioFile = "line1",
                        FinalWord  = "face",
                        Sentances = new List<string>
                        {
                            "This aint over Archie",
                            "I'm gonna to get in your face"
                        },
                        RecognizableWords = new List<string>
                        {
                            "face",
                            "ace",
                            "faced",
                            "fayce",
                            "phace"
                        },
                        TimeStampsMs = new List<int>
                        {
                            1000, 2000
                        }
                    },
                    new RapPhrase
                    {
                        AudioFile = "line2",
                        FinalWord  = "place",
                        Sentances = new List<string>
                        {
                            "Gonna quick sort this out",
                            "modify you in place"
                        },
                        RecognizableWords = new List<string>
                        {
                            "place"
                        },
                        TimeStampsMs = new List<int>
                        {
                            1000, 2000
                        }
                    },
                    new RapPhrase
                    {
                        AudioFile = "line3",
                        FinalWord  = "taste",
                        Sentances = new List<string>
                        {
                            "If I spit a little it's coz you aint to my taste"
                        },
                        RecognizableWords = new List<string>
                        {
                            "taste"
                        },
                        TimeStampsMs = new List<int>
                        {
                            1000
                        }
                    },
                    new RapPhrase
                    {
                        AudioFile = "line4",
                        FinalWord  = "waste",
                        Sentances = new List<string>
                        {
                            "You're not needed, ",
                            "you're depleted like nuclear waste."
                        },                        
                        RecognizableWords = new List<string>
                        {
                            "waste", "waist"
                        },
                        TimeStampsMs = new List<int>
                        {
                            1000, 2000
                        }
                    },
                    new RapPhrase
                    {
                        AudioFile = "line5",
                        FinalWord  = "done",
                        Sentances = new List<string>
                        {
                            "I ain't finished yo",
                            "Listen up I'm not done"
                        },                        
                        RecognizableWords = new List<string>
                        {
                            "done","dun","don"
                        },
                        TimeStampsMs = new List<int>
                        {
                            1000, 2000
                        }
                    },
                    new RapPhrase
                    {
                        AudioFile = "line6",
                        FinalWord  = "sun",
                        Sentances = new List<string>
                        {
                            "but you're all out of fuel",
                            "like a red giant sun"
                        },
                        RecognizableWords = new List<string>
                        {
                            "sun","son"
                        },
                        TimeStampsMs = new List<int>
                        {
                            1000, 2000
                        }
                    },
                    new RapPhrase
                    {
                        AudioFile = "line7",
                        FinalWord  = "one",
                        Sentances = new List<string>
                        {
                            "If you're looking for a schooling",
                            "gotta say I'm the one"
                        },                        
                        RecognizableWords = new List<string>
                        {
                            "one", "won", "woon", "wan", "wone", 
                        },
                        TimeStampsMs = new List<int>
                        {
                            1000, 2000
                        }
                    },
                    new RapPhrase
                    {
                        AudioFile = "line8",
                        FinalWord  = "fun",
                        Sentances = new List<string>
                        {
                            "Beating you is too easy,",
                            "man it's not even fun"
                        },                        
                        RecognizableWords = new List<string>
                        {
                            "fun", "phon", "phun", "fon", 
                        },
                        TimeStampsMs = new List<int>
                        {
                            1000, 2000
                        }
                    },
                }
            });

            m_SpriteBatch = new SpriteBatch(GraphicsDevice);

            // create a 1x1 texture with white as the color
            var colors = new Color[] { Color.White };
            var texture = new Texture2D(m_Graphics.GraphicsDevice, 1, 1);
            texture.SetData(colors);

            m_ColorFlash = new ColorFlash(
                0, // x position in pixels
                0, // y position in pixels
                ScreenWidth, // width
                ScreenHeight, // height
                1500, // total time - miliseconds
                0, // alpha
                new Rectangle(0, 0, 1, 1), // scale rendering of 1 pixel
                texture); // texture used to render            

            // States are keyed by their ValidGameStates value, the same number that
            // ChangeGameState events carry as DestinationGameState. Every state is added before
            // the first SetState call.
            m_StateMachine.AddState(new GameStateMainMenu((int)ValidGameStates.MainMenuScreen, m_SequencedEventManager, m_SpriteBatch, m_Player));

            m_StateMachine.AddState(new GameStateMicTest((int)ValidGameStates.MicTest, m_SequencedEventManager, m_SpriteBatch, m_Player));            
            m_StateMachine.AddState(new GameStatePlayIntroMovie((int)ValidGameStates.PlayIntroMovie, m_SequencedEventManager, m_SpriteBatch, ScreenWidth, ScreenHeight, m_Player));
            m_StateMachine.AddState(new GameStateRapBattleA((int)ValidGameStates.BattleA, m_SequencedEventManager, m_SpriteBatch, m_Player, rapDB));
            m_StateMachine.AddState(new GameStatePlayWinMovie((int)ValidGameStates.PlayWinMovie, m_SequencedEventManager, m_SpriteBatch, ScreenWidth, ScreenHeight, m_Player));
            m_StateMachine.AddState(new GameStateScore((int)ValidGameStates.ScoreScreen, m_SequencedEventManager, m_SpriteBatch, m_Player));
            m_StateMachine.AddState(new GameStateBackstory((int)ValidGameStates.Backstory, m_SequencedEventManager, m_SpriteBatch));
            m_StateMachine.AddState(new GameStateNoSpeech((int)ValidGameStates.NoSpeech, m_SequencedEventManager, m_SpriteBatch));

            // The state is set only here and in OnEvent's ChangeGameState branch.
            if(validCulture)
                m_StateMachine.SetState((int)ValidGameStates.Backstory);
            else
                m_StateMachine.SetState((int)ValidGameStates.NoSpeech);

            m_AudioManager.LoadContent();
            m_StateMachine.LoadContent(Content);
            // OnEvent starts the same fade on every state change, so the first screen comes in the
            // same way later screens do.
            m_ColorFlash.StartReverseFade(Color.Black);
        }
        
        

        protected override void UnloadContent()
        {
        }

        protected override void Update(GameTime gameTime)
        {
            
            // Once the timer reaches zero it is pinned at 0 and the sprite is cleared. At about 16
            // ms a frame, a 1500 ms sprite lasts around 94 frames.
            CrayTimer -= gameTime.ElapsedGameTime.Milliseconds;
            if (CrayTimer <= 0)
            {
                CrayTimer = 0;
                SFXImage = null;
            }
                

            // Back on the first gamepad exits at once, before any state update this frame.
            if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed) Exit();
            
            m_InputState.Update(TouchPanel.GetState(), Mouse.GetState(), Keyboard.GetState(), 1.0f);

            m_StateMachine.Update(gameTime, m_InputState);
                        
            m_ColorFlash.Update(gameTime);
            m_AudioManager.Update(gameTime);

            // Advanced last in the frame, after the state, fade and thunder queue have updated,
            // using the same elapsed milliseconds.
            m_SequencedEventManager.Update(gameTime.ElapsedGameTime.Milliseconds);

            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);
            // Everything draws inside one Begin/End. The default Begin draws sprites in call
            // order, so the cray sprite covers the state and the color flash covers both.
            m_SpriteBatch.Begin();


            m_StateMachine.Draw(GraphicsDevice, gameTime);

            if (SFXImage != null)
            {
                // The origin (0,0) turns the sprite around its top-left corner, and srcRect spans
                // the whole texture. Layer depth has no effect in call-order drawing.
                m_SpriteBatch.Draw(SFXImage, new Vector2(CrayX, CrayY), srcRect, CrayColor,
               rot, new Vector2(0, 0), 1f, SpriteEffects.None, 1f);
            }

            m_ColorFlash.Draw(m_SpriteBatch);

            m_SpriteBatch.End();

            base.Draw(gameTime);
        }

        public void OnEvent(IEvent myEvent)
        {
            if (myEvent is SystemEvents.ChangeGameState)
            {
                var changeGameStateEvent = myEvent as SystemEvents.ChangeGameState;
                System.Console.WriteLine(String.Format("Change game state: {0}", (ValidGameStates)changeGameStateEvent.DestinationGameState));
                // Zeroing the timer makes the next Update clear any sprite, so a cray from the old
                // screen is not carried onto the new one.
                CrayTimer = 0;
                m_StateMachine.SetState(changeGameStateEvent.DestinationGameState);             
                m_ColorFlash.StartReverseFade(Color.Black);
            }
            else if (myEvent is SystemEvents.ResetGame)
            {
                // Only the state machine is restarted; the cray sprite and fade are left as they
                // are.
                m_StateMachine.RestartGame();                
            }
            else if(myEvent is SystemEvents.QuitGame)
            {
                this.Exit();
            }
            else if (myEvent is SystemEvents.PlaySFX)
            {
                var playSFX = myEvent as SystemEvents.PlaySFX;
                // Only melodic effects get a sprite; a Horn effect is only heard, through the
                // AudioManager.
                if(playSFX.soundType == (int)PlaySoundType.Melodic)
                {
                    var randomizer = new Random();
                    // X is 100 to 999 and Y is 400 to 499 pixels. The angle is -40 to 39 whole
                    // degrees, so a draw of 30 gives 30 × π / 180 ≈ 0.524 radians.
                    CrayX = randomizer.Next(100, 1000);
                    CrayY = randomizer.Next(400, 500);
                    rot = (float) (randomizer.Next(-40, 40) * (Math.PI / 180));
                    // Uses the same "cray0" plus id naming as the sound, so soundId 4 shows
                    // Sprites/cray04 while SFX/cray04 plays.
                    SFXImage = Content.Load<Texture2D>("Sprites/cray0" + playSFX.soundId);
                    srcRect = new Rectangle(0, 0, SFXImage.Width, SFXImage.Height);
                    CrayTimer = 1500;

                }
            }
            else if(myEvent is SystemEvents.PlayVFX)
            {
                var randomizer = new Random();
                CrayX = randomizer.Next(100, 1000);
                CrayY = randomizer.Next(400, 500);
                rot = (float)(randomizer.Next(-40, 40) * (Math.PI / 180));
                // Next(1, 12) gives 1 to 11, so the sprite is one of Sprites/cray01 to
                // Sprites/cray011. Game1 plays no sound for this event.
                int rand = randomizer.Next(1,12);
                SFXImage = Content.Load<Texture2D>("Sprites/cray0" + rand);
                srcRect = new Rectangle(0, 0, SFXImage.Width, SFXImage.Height);
                CrayTimer = 1500;
            }
        }
        
    }
}
