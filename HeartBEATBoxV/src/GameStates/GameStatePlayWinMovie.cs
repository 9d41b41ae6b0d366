/*
 * Shows the closing video full screen and then returns control to the main menu. Update starts
 * playback on its first call after activation, and on later calls watches the player's state: once
 * playback has stopped, or on an Enter press, it raises a ChangeGameState event aimed at the main
 * menu. Draw copies the current video frame to a screen-sized rectangle while playback is not
 * stopped. OnDeactivated clears the playing flag and stops the player, so the next activation
 * plays the video from the start. Load must run before Update, Draw or OnDeactivated, since it
 * creates the player they all use.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Media;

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

    using HeartBEATBoxV.Gameplay;

    /// <summary>
    /// Plays the closing movie once per activation, then returns to the main menu when the movie
    /// ends or Enter is pressed.
    /// </summary>
    class GameStatePlayWinMovie : GameStateBase
    {
        public override IEnumerable<IUIElement> UserInterfaceElements { get; set; }

        // Params from the main constructor
        private readonly SpriteBatch m_SpriteBatch;
        private readonly int m_ScreenWidth;
        private readonly int m_ScreenHeight;

        // local variables
        private VideoPlayer videoPlayer;

        private Video video;

        /// <summary>
        /// Stays false until Update starts playback, which keeps Update from calling Play on every
        /// frame.
        /// </summary>
        private bool m_IsPlayingVideo;

        // Menu font
        private SpriteFont m_SpriteFont;

        public GameStatePlayWinMovie(int id, SequencedEventManager<IEvent> sequencedEventManager, Microsoft.Xna.Framework.Graphics.SpriteBatch spriteBatch, int screenWidth, int screenHeight, Player player)
            : base(id, sequencedEventManager)
        {
            // init all base values
            m_SpriteBatch = spriteBatch;
            m_ScreenWidth = screenWidth;
            m_ScreenHeight = screenHeight;
        }

        public override void Load(ContentManager content)
        {
            video = content.Load<Video>("Wildlife2");

            // Create a video player.
            videoPlayer = new VideoPlayer();

            // Menu fonts
            m_SpriteFont = content.Load<SpriteFont>("fonts/spritefont1");
        }

        public override void Unload(ContentManager content)
        {
        }

        public override void Update(GameTime gameTime, InputState inputState)
        {
            // Play the correct video
            if (!m_IsPlayingVideo)
            {
                videoPlayer.Play(video);
                m_IsPlayingVideo = true;
            }
            else
            {
                // This is checked only on Updates after the one that called Play. A stopped state
                // then means the video has ended or was stopped, and the change to the main menu
                // is requested.
                if (videoPlayer.State == MediaState.Stopped)
                {
                    var e = m_SequencedEventManager.RaiseEvent<SystemEvents.ChangeGameState>((int)SystemEventsEnum.ChangeGameState, true);
                    e.DestinationGameState = (int)ValidGameStates.MainMenuScreen;
                    // Returning skips the Enter check below, so a single Update never raises two
                    // state-change events.
                    return;
                }
            }

            // Next state if enter is pressed
            if (inputState.KeyboardState.JustPressed(Microsoft.Xna.Framework.Input.Keys.Enter))
            {
                var e = m_SequencedEventManager.RaiseEvent<SystemEvents.ChangeGameState>((int)SystemEventsEnum.ChangeGameState, true);
                e.DestinationGameState = (int)ValidGameStates.MainMenuScreen;
            }

        }

        public override void Draw(GraphicsDevice graphicsDevice, GameTime gameTime)
        {
            // Once playback stops, this method draws nothing at all.
            if (videoPlayer.State != MediaState.Stopped)
            {
                // Get the active frame in the video.
                Texture2D vidFrame = videoPlayer.GetTexture();

                if (vidFrame != null)
                {
                    // The frame is stretched to the screen size given to the constructor, whatever
                    // the video's own resolution. The batch is used here without Begin, so the
                    // caller must have begun it.
                    m_SpriteBatch.Draw(vidFrame, new Rectangle(0, 0, m_ScreenWidth, m_ScreenHeight), Color.White);
                }
            }
        }

        public override void OnEvent(IEvent myEvent) { }

        public override void RegisterForEvents() { }

        public override void RestartGame() { }

        public override void OnActivated()
        {
            base.OnActivated();
        }

        public override void OnDeactivated()
        {
            base.OnDeactivated();
            // Clearing the flag makes the next activation's first Update call Play again, which
            // restarts the video after the Stop below.
            m_IsPlayingVideo = false;
            videoPlayer.Stop();
        }
    }
}
