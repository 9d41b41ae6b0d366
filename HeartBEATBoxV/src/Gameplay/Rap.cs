#region Using Statements
using System.Collections.Generic;
#endregion

namespace HeartBEATBoxV.Gameplay
{
    /// <summary>
    /// One rap: its phrases in the order they are battled.
    /// </summary>
    public class Rap
    {
        #region Properties
        public int Id { get; set; }
        public List<RapPhrase> RapPhrases { get; set; }
        #endregion
    }
}
