/*
 * Checks for a microphone. Each Update rereads Microphone.Default, and Draw shows either a
 * no-microphone message with a horn sound or a detected message with a random melodic sound. Enter
 * moves to the main menu only while a microphone is present. OnActivated starts the microphone
 * known at that moment, and OnDeactivated stops that same device. Sounds and state changes are
 * raised as events on the shared sequenced event manager rather than played here.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xna.Common.Core.Events;
using Xna.Common.Core.Input;
using Xna.Common.Core.Interfaces;
using Xna.Common.Core.Managers;
using Xna.Common.Core.State;
using System;

namespace HeartBEATBoxV.GameStates
{
    class GameStateMicTest : GameStateBase
    {
        #region Members
        /// <summary>
        /// The buffer is sized when the state is constructed. It holds three seconds of samples
        /// from whatever default microphone exists then, or is empty if there is none.
        /// </summary>
        private byte[] buffer = Microphone.Default != null
            ? new byte[Microphone.Default.GetSampleSizeInBytes(new TimeSpan(0, 0, 3))]
            : new byte[0];
        private int bytesRead = 0, volume = 0;
        /// <summary>
        /// This flag is set by the first Draw that raises a sound and is not cleared in this class.
        /// At most one sound is raised for the life of the state, even if the microphone later
        /// appears or disappears.
        /// </summary>
        private bool playedSFX = false;
        readonly SpriteBatch m_SpriteBatch;

        Microphone m_Microphone;
        // The microphone that OnActivated started, so OnDeactivated stops that one.
        Microphone m_StartedMicrophone;
        SpriteFont m_SpriteFont;
        #endregion
        #region Properties
        #endregion
        #region Constructors

        /// <summary>
        /// player is accepted but not stored.
        /// </summary>
        public GameStateMicTest(int id, SequencedEventManager<IEvent> sequencedEventManager, SpriteBatch spriteBatch, Player player)
            : base(id, sequencedEventManager)
        {
            m_SpriteBatch = spriteBatch;
        }
        #endregion
        #region Public Methods

        public override void Load(ContentManager content)
        {

            // m_Background is inherited, and DrawBackground draws it.
            m_Background = content.Load<Texture2D>("Backgrounds/MicCheck");
            m_SpriteFont = content.Load<SpriteFont>("Fonts/Spritefont1");
             
            m_Microphone = Microphone.Default;
        }

        public override void Unload(ContentManager content)
        {

        }

        public override void Update(GameTime gameTime, InputState inputState)
        {

            // Rereading the default device every frame means a microphone plugged in or removed
            // while this screen is shown changes what Draw displays and whether Enter works.
            m_Microphone = Microphone.Default;
            if(m_Microphone != null && (inputState.KeyboardState.JustPressed(Keys.Enter)))
            {
                var e = m_SequencedEventManager.RaiseEvent<SystemEvents.ChangeGameState>((int)SystemEventsEnum.ChangeGameState, true);
                e.DestinationGameState = (int)ValidGameStates.MainMenuScreen;
            }

        }

        public override void Draw(GraphicsDevice graphicsDevice, GameTime gameTime)
        {
            if (m_Microphone == null)
            {
                DrawBackground(m_SpriteBatch);
                m_SpriteBatch.DrawString(m_SpriteFont, "The microphone is a lie",
                              new Vector2(470, 300),
                              Color.White);
                //Play a sfx to fit the situation
                if (!playedSFX)
                {
                    var sfxE = m_SequencedEventManager.RaiseEvent<SystemEvents.PlaySFX>((int)SystemEventsEnum.PlaySFX, true);
                    sfxE.soundType = (int)PlaySoundType.Horn;
                    playedSFX = true;
                }
            }


            else
            {
                if (!playedSFX)
                {
                    var rand = new Random();
                    var sfxE = m_SequencedEventManager.RaiseEvent<SystemEvents.PlaySFX>((int)SystemEventsEnum.PlaySFX, true);
                    sfxE.soundType = (int)PlaySoundType.Melodic;
                    // Random.Next excludes its upper bound, so soundId is 1 to 11.
                    sfxE.soundId = rand.Next(1, 12);
                    playedSFX = true;
                }
                DrawBackground(m_SpriteBatch);
                m_SpriteBatch.DrawString(m_SpriteFont, "Mad Props Mic detected press Enter to Drop a Sick Beat!",
                              new Vector2(300, 305),
                              Color.White);
            }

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

        public override void OnActivated()
        {
            base.OnActivated();
            // m_Microphone holds the value from Load or the latest Update. Copying it here means a
            // later Update that changes m_Microphone does not change which device gets stopped.
            m_StartedMicrophone = m_Microphone;
            if (m_StartedMicrophone != null)
                m_StartedMicrophone.Start();
        }

        public override void OnDeactivated()
        {
            base.OnDeactivated();
            if (m_StartedMicrophone != null)
                m_StartedMicrophone.Stop();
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
