/*
 * Event raised to switch game states, carrying the state left and the state entered; its Id is
 * fixed and cannot be assigned.
 */
using System;
using Xna.Common.Core.Interfaces;

namespace Xna.Common.Core.Events.SystemEvents
{
    public class ChangeGameState : IEvent, IGameResource
    {

        public int PreviousGameState { get; set; }
        public int DestinationGameState { get; set; }
        public int Id
        {
            get { return (int)SystemEventsEnum.ChangeGameState; }
            set
            {
                throw new NotSupportedException();
            }
        }
    }
}
