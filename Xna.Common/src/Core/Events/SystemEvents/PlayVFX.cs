/*
 * An event with no data; its Id and pool key are PlayVFX (-7), and setting Id throws.
 */
using System;
using Xna.Common.Core.Interfaces;

namespace Xna.Common.Core.Events.SystemEvents
{
    public class PlayVFX : IEvent, IGameResource
    {
        public int Id
        {
            get { return (int)SystemEventsEnum.PlayVFX; }
            set { throw new NotSupportedException(); }
        }
    }
}
