using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;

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

    /// <summary>
    /// Score screen: shows a changing hex number and raises a crowd sound every 2.5 seconds, then
    /// moves to the win movie.
    /// </summary>
    class GameStateScore : GameStateBase
    {
        public override IEnumerable<IUIElement> UserInterfaceElements { get; set; }

        // Params from the main constructor
        private readonly SpriteBatch m_SpriteBatch;

        // Local variables
        private long score;

        // Menu font
        private SpriteFont SpriteFont;
        private int craycounter = 0;

        int craySoundId = 1;
        string text = "0";

        public GameStateScore(int id, SequencedEventManager<IEvent> sequencedEventManager, Microsoft.Xna.Framework.Graphics.SpriteBatch spriteBatch, Player player)
            : base(id, sequencedEventManager)
        {
            m_SpriteBatch = spriteBatch;
        }

        // Load content for the score screen
        public override void Load(ContentManager content)
        {
            SpriteFont = content.Load<SpriteFont>("fonts/spritefont4");

            m_Background = content.Load<Texture2D>("backgrounds/scores");
        }

        public override void Unload(ContentManager content)
        {
        }

        public override void Update(GameTime gameTime, InputState inputState)
        {
            craycounter += gameTime.ElapsedGameTime.Milliseconds;

            // Once craySoundId exceeds 11 the timer is never reset, so the state change is raised
            // on each Update until the state is left.
            if (craycounter > 2500)
            {
                if (craySoundId > 11)
                {
                    var e = m_SequencedEventManager.RaiseEvent<SystemEvents.ChangeGameState>((int)SystemEventsEnum.ChangeGameState, true);
                    e.DestinationGameState = (int)ValidGameStates.PlayWinMovie;
                }
                else
                {

                    craycounter = 0;
                    // Sound effect
                    var sfxE = m_SequencedEventManager.RaiseEvent<SystemEvents.PlaySFX>((int)SystemEventsEnum.PlaySFX, true);
                    sfxE.soundType = (int)PlaySoundType.Melodic;
                    // craySoundId goes from 1 to 11, giving one sound id per 2.5 s step, which is
                    // about 27.5 s before the change.
                    sfxE.soundId = craySoundId;

                    craySoundId++;


                }
                
            }

            // Next state if enter is pressed
            if (inputState.KeyboardState.JustPressed(Microsoft.Xna.Framework.Input.Keys.Enter))
            {
                var e = m_SequencedEventManager.RaiseEvent<SystemEvents.ChangeGameState>((int)SystemEventsEnum.ChangeGameState, true);
                e.DestinationGameState = (int)ValidGameStates.PlayWinMovie;
            }


            // The score grows with elapsed time.
            score += gameTime.ElapsedGameTime.Milliseconds;
        }

        public override void Draw(GraphicsDevice graphicsDevice, GameTime gameTime)
        {
            base.DrawBackground(m_SpriteBatch);

            // Refreshes only when the millisecond counter is a multiple of 12, so the number
            // updates in irregular bursts.
            if (craycounter % 12 == 0)
            {
                // Hex of score times 25768 plus the sound id, e.g. score 2 and id 1 gives 51537,
                // written as C951.
                text = ((score * 25768) + craySoundId).ToString("X");

            }

            Vector2 size = SpriteFont.MeasureString(text);
            // Centers the text on a 1366-pixel-wide screen, a width fixed here rather than taken
            // from the device.
            float x = (1366 - size.X) / 2;  
            // Draw the scores
            m_SpriteBatch.DrawString(SpriteFont, text, new Vector2(x-1, 299), Color.LightGreen);
            m_SpriteBatch.DrawString(SpriteFont, text, new Vector2(x, 300), Color.Green);

            

        }

        public override void OnEvent(IEvent myEvent) { }

        public override void RegisterForEvents() { }

        public override void RestartGame() { }

        public override void OnActivated()
        {
            base.OnActivated();
            System.Console.WriteLine("Activated score");
            // Each visit starts its timer, crowd sounds and score again from the beginning.
            craycounter = 0;
            craySoundId = 1;
            text = "0";
            score = 0;
        }
    }
}
