/*
 * Shows the opening story as a crawl that scrolls up for 17.5 seconds, then fades a mask in and
 * the crawl out. It moves to the main menu at 20 seconds, or sooner when S or Enter is pressed.
 * Update keeps a running millisecond timer and the crawl's y position. Draw derives every alpha
 * from that timer and puts the vignette over everything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xna.Common.Core.Events;
using Xna.Common.Core.Input;
using Xna.Common.Core.Interfaces;
using Xna.Common.Core.Managers;
using Xna.Common.Core.State;

using Xna.Common.UI.Interfaces;
using Microsoft.Xna.Framework.Media;

namespace HeartBEATBoxV.GameStates
{
    class GameStateBackstory : GameStateBase
    {        
        private readonly SpriteBatch m_SpriteBatch;

        private Texture2D crawl;
        private Texture2D vinette;
        private Texture2D mask;

        private double timer = 0;

        private SpriteFont spriteFont;

        private IEnumerable<IUIElement> m_UserInterfaceElements;

        /// <summary>
        /// The crawl starts 700 px down. At elapsed / 8 px per frame, 17.5 s of scrolling moves it
        /// about 2187 px, ending near y = -1487.
        /// </summary>
        private float y = 700;
        public GameStateBackstory(int id, SequencedEventManager<IEvent> sequencedEventManager, SpriteBatch spriteBatch) : base(id, sequencedEventManager)
        {
            m_SpriteBatch = spriteBatch;            
        }
	
        public override IEnumerable<IUIElement> UserInterfaceElements
        {
            get { return m_UserInterfaceElements; }
            set { m_UserInterfaceElements = value; }
        }

        public override void Load(ContentManager content)
        {
            crawl = content.Load<Texture2D>("crawl");
            vinette = content.Load<Texture2D>("backgrounds/vinette");
            spriteFont = content.Load<SpriteFont>("fonts/spritefont1");
            mask = content.Load<Texture2D>("backgrounds/mask1");
        }

        public override void Unload(ContentManager content)
        {
        }

        public override void Update(GameTime gameTime, InputState inputState)
        {

            timer += gameTime.ElapsedGameTime.TotalMilliseconds;

            // Scrolling stops at 17500 ms, but the crawl keeps being drawn at its last position.
            if (timer < 17500)
            {
                y -= (float)(gameTime.ElapsedGameTime.TotalMilliseconds/8);
            }
            

            // Raised on each Update where S or Enter was just pressed or the timer is past 20000.
            // The destination is written onto the event object RaiseEvent returns.
            if (inputState.KeyboardState.JustPressed(Keys.S) || inputState.KeyboardState.JustPressed(Keys.Enter) || timer > 20000)  
            {
                SystemEvents.ChangeGameState systemEvent = m_SequencedEventManager.RaiseEvent<SystemEvents.ChangeGameState>((int)SystemEventsEnum.ChangeGameState, true);
                systemEvent.DestinationGameState = (int)ValidGameStates.MainMenuScreen;
            }
        }

        public override void Draw(GraphicsDevice graphicsDevice, GameTime gameTime)
        {

            if (timer < 18000)
            {
                m_SpriteBatch.Draw(crawl, new Vector2(0, y), Color.White);
            }

            else
            {
                // Crawl alpha drops by one per millisecond after 18000: 255 - 100 = 155 at 18100,
                // reaching 0 at 18255.
                double centerAlpha = Math.Min(255, timer - 18000);
                var color = new Color(255, 255, 255, (255 - (int)centerAlpha));
                m_SpriteBatch.Draw(crawl, new Vector2(0, y), color);
            }
            

            if (timer > 17500 )
            {
                // Mask alpha rises by one every 2 ms from 17500: 50 at 17600, reaching the full
                // 255 at 18010.
                double maskAlpha = Math.Min(255, (timer - 17500) / 2);
                var color = new Color(255, 255, 255, (int)maskAlpha);
                m_SpriteBatch.Draw(mask, Vector2.Zero, color);
            }

            // Drawn last each frame, so the vignette sits over both the crawl and the mask.
            m_SpriteBatch.Draw(vinette, Vector2.Zero, Color.White);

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

    }
}
