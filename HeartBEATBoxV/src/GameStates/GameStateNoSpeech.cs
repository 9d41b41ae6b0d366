/*
 * Error screen for speech settings. It reports the current thread's culture next to the installed
 * speech recognizer's culture and tells the user how to make them match. Load gathers both
 * cultures once, and Draw writes them and fixed instructions over the background using two fonts.
 * Update lets Escape raise a quit event or Enter raise a change to the MicTest state. The keys are
 * checked separately, so pressing both in one frame raises both events.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xna.Common.Core.Events;
using Xna.Common.Core.Input;
using Xna.Common.Core.Interfaces;
using Xna.Common.Core.Managers;
using Xna.Common.Core.State;
using System.Speech.Recognition;
using System.Threading;

namespace HeartBEATBoxV.GameStates
{
    class GameStateNoSpeech : GameStateBase
    {
        #region Members
        readonly SpriteBatch m_SpriteBatch;

        SpriteFont m_SpriteFont;
        SpriteFont m_SpriteFont1;

        /// <summary>
        /// RegionCulture is the thread's CurrentCulture as read in Load. SpeechCulture is the
        /// recognizer's culture and stays null when Load cannot create the engine.
        /// </summary>
        System.Globalization.CultureInfo RegionCulture;
        System.Globalization.CultureInfo SpeechCulture;
        #endregion
        #region Properties
        #endregion
        #region Constructors

        public GameStateNoSpeech(int id, SequencedEventManager<IEvent> sequencedEventManager, SpriteBatch spriteBatch)
            : base(id, sequencedEventManager)
        {
            m_SpriteBatch = spriteBatch;
        }
        #endregion
        #region Public Methods

        public override void Load(ContentManager content)
        {

            // Assigns the inherited m_Background that DrawBackground draws.
            m_Background = content.Load<Texture2D>("backgrounds/error");
            m_SpriteFont = content.Load<SpriteFont>("fonts/spritefont2");
            m_SpriteFont1 = content.Load<SpriteFont>("fonts/spritefont1");
            // Read on the thread that calls Load, so the region shown is that thread's culture.
            RegionCulture = Thread.CurrentThread.CurrentCulture;
            // The engine is created only to read its recognizer culture and is disposed at once;
            // if no recognizer is installed, the constructor throws and the speech setting stays
            // empty.
            try
            {
                // Only PlatformNotSupportedException is caught here, so any other exception from
                // creating the engine leaves Load.
                using (SpeechRecognitionEngine engine = new SpeechRecognitionEngine())
                {
                    SpeechCulture = engine.RecognizerInfo.Culture;
                }
            }
            catch (System.PlatformNotSupportedException)
            {
            }
        }

        public override void Unload(ContentManager content)
        {

        }

        public override void Update(GameTime gameTime, InputState inputState)
        {
            if (inputState.KeyboardState.JustPressed(Keys.Escape))
            {
                m_SequencedEventManager.RaiseEvent<SystemEvents.QuitGame>((int)SystemEventsEnum.QuitGame, true);
            }

            // Enter goes on to the MicTest (device check) state rather than retrying, and Escape
            // quits.
            if (inputState.KeyboardState.JustPressed(Keys.Enter))
            {
                var e = m_SequencedEventManager.RaiseEvent<SystemEvents.ChangeGameState>((int)SystemEventsEnum.ChangeGameState, true);
                e.DestinationGameState = (int)ValidGameStates.MicTest;
            }
        }

        public override void Draw(GraphicsDevice graphicsDevice, GameTime gameTime)
        {
            DrawBackground(m_SpriteBatch);
            // Both cultures are read in Load, so Draw assumes Load has run first.
            m_SpriteBatch.DrawString(m_SpriteFont, "Region Setting: " + RegionCulture.DisplayName,
                                                    new Vector2(100, 140), Color.White);
            // The null-conditional gives null when SpeechCulture is unset. Concatenating null adds
            // nothing, so the line ends after the label instead of throwing.
            m_SpriteBatch.DrawString(m_SpriteFont, "Speech Setting: " + SpeechCulture?.DisplayName,
                                                    new Vector2(100, 220), Color.White);
            m_SpriteBatch.DrawString(m_SpriteFont1, "Please ensure that your region and speech settings are identical",
                                                    new Vector2(100, 300), Color.White);
            m_SpriteBatch.DrawString(m_SpriteFont1, "TRY Control Panel->Speech Recognition- Advanced->Language 'English-US'",
                                                    new Vector2(100, 340), Color.White);
            m_SpriteBatch.DrawString(m_SpriteFont1, "AND Control Panel->Region and Language->Format 'English-US'",
                                                    new Vector2(100, 380), Color.White);
            m_SpriteBatch.DrawString(m_SpriteFont, "You may also need to restart your computer.",
                                                    new Vector2(100, 480), Color.White);
        }

        public override void OnEvent(IEvent myEvent)
        {

        }

        public override void RegisterForEvents()
        {

        }

        public override void RestartGame()
        {

        }


        #endregion
        #region Non-Public Methods
        #endregion     

        #region UIElements
        /// <summary>
        /// User Interface Elements
        /// </summary>
        public override System.Collections.Generic.IEnumerable<Xna.Common.UI.Interfaces.IUIElement> UserInterfaceElements
        {
            get;
            set;
        }
        #endregion
    }
}
