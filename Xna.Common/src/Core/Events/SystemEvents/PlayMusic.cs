/*
 * An event carrying a trackId; its Id and pool key are fixed at PlayMusic (-6), and setting Id
 * throws.
 */
using System;
using Xna.Common.Core.Interfaces;

namespace Xna.Common.Core.Events.SystemEvents
{
    public class PlayMusic : IEvent, IGameResource
    {
        public int Id
        {
            get { return (int)SystemEventsEnum.PlayMusic; }
            set { throw new NotSupportedException(); }
        }

        public int trackId { get; set; }
    }
}
