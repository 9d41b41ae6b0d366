/*
 * Event asking for a sound effect, carrying a sound type and a sound id; its Id is fixed and
 * read-only.
 */
using System;
using Xna.Common.Core.Interfaces;

namespace Xna.Common.Core.Events.SystemEvents
{
    public class PlaySFX : IEvent, IGameResource
    {
        public int Id
        {
            get { return (int) SystemEventsEnum.PlaySFX; }
            set { throw new NotSupportedException(); }
        }

        public int soundType { get; set; }
        public int soundId { get; set; }
    }
}
