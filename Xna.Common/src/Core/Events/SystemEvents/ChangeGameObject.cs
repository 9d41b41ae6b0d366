/*
 * An event whose Id, and so its pool key, is always ChangeGameObject (-3); setting Id throws.
 */
using System;
using Xna.Common.Core.Interfaces;

namespace Xna.Common.Core.Events.SystemEvents
{
    public class ChangeGameObject : IEvent, IGameResource
    {
        public int Id
        {
            get { return (int)SystemEventsEnum.ChangeGameObject; }
            set { throw new NotSupportedException(); }
        }
    }
}
