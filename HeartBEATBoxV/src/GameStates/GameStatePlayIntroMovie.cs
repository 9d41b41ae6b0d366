/*
 * Plays the intro video full screen, then hands off to the BattleA state. The first Update starts
 * playback and sets m_IsPlayingVideo; later Updates raise a state change once the player reports
 * Stopped. Enter skips ahead at any time. OnDeactivated stops the player and clears the flag, so
 * the next activation plays the video again from the start. Load must run first, because it
 * creates the VideoPlayer that Update, Draw and OnDeactivated use.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Xna.Common.Core.Events;
using Xna.Common.Core.Input;
using Xna.Common.Core.Interfaces;
using Xna.Common.Core.Managers;
using Xna.Common.Core.State;

namespace HeartBEATBoxV.GameStates
{
    class GameStatePlayIntroMovie : GameStateBase
    {
        #region Members
        readonly SpriteBatch m_SpriteBatch;
        readonly int m_ScreenWidth;
        readonly int m_ScreenHeight;
        VideoPlayer videoPlayer;
        Video video;
        /// <summary>
        /// The flag is false until an Update after activation starts the video. Because of the
        /// else-if, the stopped check is skipped on the frame playback begins.
        /// </summary>
        bool m_IsPlayingVideo;
        #endregion
        #region Properties

        #endregion
        #region Constructors

        public GameStatePlayIntroMovie(int id, SequencedEventManager<IEvent> sequencedEventManager, SpriteBatch spriteBatch, int screenWidth, int screenHeight, Player player)
            : base(id, sequencedEventManager)
        {
            m_SpriteBatch = spriteBatch;
            m_ScreenWidth = screenWidth;
            m_ScreenHeight = screenHeight;
        }
        #endregion
        #region Public Methods

        public override void Load(ContentManager content)
        {
            video = content.Load<Video>("Wildlife");
            //Start this shit up
            videoPlayer = new VideoPlayer();

        }

        public override void Unload(ContentManager content)
        {

        }

        public override void Update(GameTime gameTime, InputState inputState)
        {
            //Need to start the video player
            if (!m_IsPlayingVideo)
            {
                videoPlayer.Play(video);
                m_IsPlayingVideo = true;
            }
            //If the video has stopped playing move on to the speech check
            else if (videoPlayer.State == MediaState.Stopped)
            {
                // This event is raised on every Update that sees Stopped, until the state change
                // deactivates this state. The return keeps Enter from raising a second event in
                // the same frame.
                var e = m_SequencedEventManager.RaiseEvent<SystemEvents.ChangeGameState>((int)SystemEventsEnum.ChangeGameState, true);
                e.DestinationGameState = (int)ValidGameStates.BattleA;
                return;
            }
            // Enter is checked even on the frame playback starts.
            if (inputState.KeyboardState.JustPressed(Keys.Enter))
            {
                var e = m_SequencedEventManager.RaiseEvent<SystemEvents.ChangeGameState>((int)SystemEventsEnum.ChangeGameState, true);
                e.DestinationGameState = (int)ValidGameStates.BattleA;
            }

        }

        public override void Draw(GraphicsDevice graphicsDevice, GameTime gameTime)
        {
            // GetTexture is only called while the player is not Stopped, and a null frame is
            // skipped. Each frame is stretched to the screen size given to the constructor.
            if (videoPlayer.State != MediaState.Stopped)
            {
                var videoTexture = videoPlayer.GetTexture();
                if (videoTexture != null)
                {
                    m_SpriteBatch.Draw(videoTexture,
                                       new Microsoft.Xna.Framework.Rectangle(0, 0, m_ScreenWidth, m_ScreenHeight),
                                       Color.White);
                }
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

        public override void OnDeactivated()
        {
            base.OnDeactivated();
            // Stopping here matters when Enter leaves before the video ends.
            videoPlayer.Stop();
            m_IsPlayingVideo = false;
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
