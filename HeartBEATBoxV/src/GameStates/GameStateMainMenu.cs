/*
 * Shows the title screen: three background layers scroll right at different speeds and wrap
 * around, a fourth layer pulses in size, and a start prompt fades in step with that pulse. Update
 * turns keys into events on the shared sequenced event manager: S or Enter asks for the intro
 * movie state, and Q or Escape asks to quit. Draw advances the scroll and pulse state as well as
 * rendering. It draws into the SpriteBatch given to the constructor and never calls Begin or End
 * itself. Load must run before Draw, since Load fetches every texture.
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
using System;

namespace HeartBEATBoxV.GameStates
{
    class GameStateMainMenu : GameStateBase
    {
        #region Members
        readonly SpriteBatch m_SpriteBatch;
        readonly Player m_Player;

        Texture2D m_Background1;
        Texture2D m_Background2;
        Texture2D m_Background3;
        Texture2D m_Background4;

        /// <summary>
        /// These are pixels per 8 ms step. paralax2speed drives m_Background1, paralax3speed drives
        /// m_Background2 and paralax4speed drives m_Background3. Each is cast to int before use, so
        /// a fractional speed would be truncated.
        /// </summary>
        float paralax2speed = 1.0f;
        float paralax3speed = 2.0f;
        float paralax4speed = 3.0f;

        /// <summary>
        /// Only the X of rectA, rectB and rectC is read, as each layer's scroll offset. rectA gets
        /// its value in Load, while rectB and rectC start at zero.
        /// </summary>
        Rectangle rectA;
        Rectangle rectB;
        Rectangle rectC;
        Rectangle rectD;

        Texture2D pressStart;

        /// <summary>
        /// The angle grows on every Draw and is never wrapped back.
        /// </summary>
        float pulseAngle = 0;
        #endregion
        #region Properties

        #endregion
        #region Constructors

        /// <summary>
        /// spriteBatch is required, while player is stored for OnActivated.
        /// </summary>
        public GameStateMainMenu(int id, SequencedEventManager<IEvent> sequencedEventManager, SpriteBatch spriteBatch, Player player)
            : base(id, sequencedEventManager)
        {
            if (spriteBatch == null)
                throw new ArgumentNullException("spriteBatch");

            m_SpriteBatch = spriteBatch;
            m_Player = player;
        }
        #endregion
        #region Public Methods

        public override void Load(ContentManager content)
        {

            m_Background1 = content.Load<Texture2D>("Backgrounds/title1");
            m_Background2 = content.Load<Texture2D>("Backgrounds/title2");
            m_Background3 = content.Load<Texture2D>("Backgrounds/title3");
            m_Background4 = content.Load<Texture2D>("Backgrounds/title4");
            rectA = new Rectangle(0, 0, 683, 768);
            pressStart = content.Load<Texture2D>("sprites/start");
        }

        public override void Unload(ContentManager content)
        {

        }

        public override void Update(GameTime gameTime, InputState inputState)
        {
            // The start and quit checks are independent, so a frame with both a start key and a
            // quit key raises both events.
            if (inputState.KeyboardState.JustPressed(Keys.S) ||
               inputState.KeyboardState.JustPressed(Keys.Enter))
            {
                // The destination state is set on the event object that RaiseEvent returns.
                var e = m_SequencedEventManager.RaiseEvent<SystemEvents.ChangeGameState>((int)SystemEventsEnum.ChangeGameState, true);
                e.DestinationGameState = (int)ValidGameStates.PlayIntroMovie;
            }

            if (inputState.KeyboardState.JustPressed(Keys.Q) ||
               inputState.KeyboardState.JustPressed(Keys.Escape))
            {
                m_SequencedEventManager.RaiseEvent<SystemEvents.QuitGame>((int)SystemEventsEnum.QuitGame, true);
            }
        }

        public override void Draw(GraphicsDevice graphicsDevice, GameTime gameTime)
        {

            // Movement is in whole pixels because elapsed ms / 8 truncates. A 16 ms frame moves
            // rectC by 3 * 2 = 6 pixels, and a frame under 8 ms moves nothing. Once X passes 1366
            // it restarts at 0.
            rectC.X += (int)paralax4speed * (gameTime.ElapsedGameTime.Milliseconds / 8);
            if (rectC.X > 1366)
            {
                rectC.X = 0;
            }
            rectB.X += (int)paralax3speed * (gameTime.ElapsedGameTime.Milliseconds / 8);
            if (rectB.X > 1366)
            {
                rectB.X = 0;
            }
            rectA.X += (int)paralax2speed * (gameTime.ElapsedGameTime.Milliseconds / 8);
            if (rectA.X > 1366)
            {
                rectA.X = 0;
            }
            
            // Each layer is drawn twice so it wraps without a gap. First the full 1366-wide image
            // is drawn shifted right by X, then its rightmost X columns are placed at the left
            // edge. With X = 100, source columns 1266 to 1365 fill screen columns 0 to 99.
            m_SpriteBatch.Draw(m_Background1, new Vector2(rectA.X, 0), new Rectangle(0, 0, 1366, 768), Color.White);
            m_SpriteBatch.Draw(m_Background1, new Rectangle(0, 0, rectA.X, 768), new Rectangle(1366-rectA.X, 0, rectA.X, 768), Color.White);
            
            m_SpriteBatch.Draw(m_Background2, new Vector2(rectB.X, 0), new Rectangle(0, 0, 1366, 768), Color.White);
            m_SpriteBatch.Draw(m_Background2, new Rectangle(0, 0, rectB.X, 768), new Rectangle(1366-rectB.X, 0, rectB.X, 768), Color.White);
            
            m_SpriteBatch.Draw(m_Background3, new Vector2(rectC.X, 0), new Rectangle(0, 0, 1366, 768), Color.White);
            m_SpriteBatch.Draw(m_Background3, new Rectangle(0, 0, rectC.X, 768), new Rectangle(1366-rectC.X, 0, rectC.X, 768), Color.White);

            // The pulse angle is in degrees, growing by elapsed ms / 1.5, so one full sine cycle
            // takes 360 * 1.5 = 540 ms.
            pulseAngle += gameTime.ElapsedGameTime.Milliseconds / 1.5f;

            // offset runs from -20 to 20. The layer is inset by offset / 2 on each side, so it
            // stays centred: at 20 it is (10, 10, 1346, 748), and at -20 it is (-10, -10, 1386,
            // 788).
            double offset = System.Math.Sin(pulseAngle * (System.Math.PI / 180.0)) * 20.0f;

            m_SpriteBatch.Draw(m_Background4, new Rectangle((int)(offset / 2.0f), (int)(offset / 2.0f), 1366 - (int)offset, 768 - (int)offset), new Rectangle(0, 0,1366, 768), Microsoft.Xna.Framework.Color.White);

            // The prompt's alpha uses the same angle as the zoom, so the fade follows the pulse.
            double alpha = System.Math.Sin(pulseAngle * (System.Math.PI / 180.0)) * 255.0f;

            Microsoft.Xna.Framework.Color c = new Microsoft.Xna.Framework.Color(255, 255, 255, (int)alpha);

            m_SpriteBatch.Draw(pressStart, new Vector2(480, 660), c);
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
            // Each time the menu becomes active, the player's rap id and phrase return to 0.
            m_Player.CurrentRapPhrase = 0;
            m_Player.CurrentRapId = 0;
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
