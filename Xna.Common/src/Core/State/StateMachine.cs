/*
 * Keeps the screens of the game by id and sends each frame's update and draw only to the current
 * one. LoadContent and RestartGame reach every added state, current or not, so a state added after
 * LoadContent is never loaded by it.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Xna.Common.Core.Input;

namespace Xna.Common.Core.State
{
    /// <summary>
    /// Holds the states by id; only the current state is updated and drawn.
    /// </summary>
    public class StateMachine
    {
        private readonly Dictionary<int, GameStateBase> m_States = new Dictionary<int, GameStateBase>();
        /// <summary>
        /// This is null until the first SetState, and Update and Draw do nothing while it is null.
        /// </summary>
        private GameStateBase m_CurrentState;

        public void AddState(GameStateBase state)
        {
            // Dictionary.Add throws ArgumentException on a duplicate id.
            m_States.Add(state.Id, state);
        }

        public void SetState(int id)
        {
            if (m_CurrentState != null)
            {
                m_CurrentState.OnDeactivated();
            }

            // An unknown id throws KeyNotFoundException after the old state has already been
            // deactivated. Setting the current id again deactivates the state and then reactivates
            // it.
            m_CurrentState = m_States[id];
            m_CurrentState.OnActivated();
        }

        public void LoadContent(ContentManager content)
        {
            foreach (var state in m_States.Values)
            {
                state.Load(content);
            }
        }

        public void Update(GameTime gameTime, InputState inputState)
        {
            if (m_CurrentState != null)
            {
                m_CurrentState.Update(gameTime, inputState);
            }
        }

        public void Draw(GraphicsDevice graphicsDevice, GameTime gameTime)
        {
            if (m_CurrentState != null)
            {
                m_CurrentState.Draw(graphicsDevice, gameTime);
            }
        }

        public void RestartGame()
        {
            foreach (var state in m_States.Values)
            {
                state.RestartGame();
            }
        }
    }
}
