/*
 * An event whose Id and pool key are QuitGame (-1); setting Id throws NotSupportedException.
 */
using System;
using Xna.Common.Core.Interfaces;

namespace Xna.Common.Core.Events.SystemEvents
{
    public class QuitGame : IEvent, IGameResource
    {
        public int Id
        {
            get { return (int)SystemEventsEnum.QuitGame; }
            set { throw new NotSupportedException(); }
        }
    }
}
