/*
 * Describes one rap phrase: an audio file, sentences with millisecond timestamps, recognizable
 * words and a final word. Sentances and TimeStampsMs start empty, while RecognizableWords starts
 * null.
 */
#region Using Statements
using System.Collections.Generic;
#endregion

namespace HeartBEATBoxV.Gameplay
{
    public class RapPhrase
    {
        #region Members
        #endregion
        #region Properties  
        public string AudioFile { get; set; }
        public List<string> Sentances { get; set; }
        public List<string> RecognizableWords { get; set; }
        public List<int> TimeStampsMs { get; set; }
        public string FinalWord { get; set; }
        #endregion
        #region Constructors
        public RapPhrase()
        {
            Sentances    = new List<string>();
            TimeStampsMs = new List<int>();
        }
        #endregion    
    }
}
