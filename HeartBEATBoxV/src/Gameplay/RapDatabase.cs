/*
 * Holds the list of raps. The constructor creates an empty list, so Raps is not null unless a
 * caller replaces it.
 */
#region Using Statements
using System.Collections.Generic;
#endregion

namespace HeartBEATBoxV.Gameplay
{
    public class RapDatabase
    {
        #region Fields and Properties

        public List<Rap> Raps { get; set; }

        #endregion       
        
        #region Constructor
        
        public RapDatabase()
        {
            this.Raps = new List<Rap>();
        }
        #endregion
    }
}
