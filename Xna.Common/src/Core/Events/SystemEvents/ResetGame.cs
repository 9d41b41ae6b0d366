/*
 * Event asking for a game restart; it carries no data, and assigning its Id throws
 * NotSupportedException.
 */
using System;
using Xna.Common.Core.Interfaces;

namespace Xna.Common.Core.Events.SystemEvents
{
    public class ResetGame : IEvent, IGameResource
    {
        public int Id
        {
            get { return (int)SystemEventsEnum.RestartGame; }
            set
            {
                throw new NotSupportedException();
            }
        }
    }
}
