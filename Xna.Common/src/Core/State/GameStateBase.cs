/*
 * A base for each screen of the game. A subclass loads and unloads its content, updates from
 * input, draws, and handles the events it registers for through the shared SequencedEventManager.
 * The StateMachine finds states by Id, calls OnActivated and OnDeactivated when it switches
 * between them, and calls RestartGame on every state.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Xna.Common.Core.Input;
using Xna.Common.Core.Interfaces;
using Xna.Common.Core.Managers;
using Xna.Common.UI.Interfaces;

namespace Xna.Common.Core.State
{
    /// <summary>
    /// One screen of the game, known to the StateMachine by its id.
    /// </summary>
    public abstract class GameStateBase : IEventListener<IEvent>
    {
        private readonly int m_Id;
        protected SequencedEventManager<IEvent> m_SequencedEventManager;
        protected Texture2D m_Background;

        /// <summary>
        /// The id must be unique among the states of one StateMachine, because AddState keys a
        /// dictionary by it and a duplicate throws.
        /// </summary>
        protected GameStateBase(int id, SequencedEventManager<IEvent> sequencedEventManager)
        {
            m_Id = id;
            m_SequencedEventManager = sequencedEventManager;
        }

        public int Id
        {
            get { return m_Id; }
        }

        public abstract IEnumerable<IUIElement> UserInterfaceElements { get; set; }

        public abstract void Load(ContentManager content);
        public abstract void Unload(ContentManager content);
        public abstract void Update(GameTime gameTime, InputState inputState);
        public abstract void Draw(GraphicsDevice graphicsDevice, GameTime gameTime);
        public abstract void OnEvent(IEvent myEvent);
        public abstract void RegisterForEvents();
        public abstract void RestartGame();

        public virtual void OnActivated()
        {
        }

        public virtual void OnDeactivated()
        {
        }

        /// <summary>
        /// Call this between the SpriteBatch's Begin and End. It draws m_Background untinted at the
        /// top-left corner, at the texture's own size, so a subclass must set the texture before
        /// drawing.
        /// </summary>
        protected void DrawBackground(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(m_Background, Vector2.Zero, Color.White);
        }
    }
}
