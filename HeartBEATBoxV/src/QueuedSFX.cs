
namespace HeartBEATBoxV
{
    public class QueuedSFX
    {
        private readonly int m_SoundId;
        private int m_QueueTime;

        public QueuedSFX(int soundId, int queueTime)
        {
            m_SoundId = soundId;
            m_QueueTime = queueTime;
        }

        public int SoundId
        {
            get
            {
                return m_SoundId;
            }
        }

        public int QueueTime 
        { 
            get
            {
                return m_QueueTime; 
            }
        }


        /// <summary>
        /// QueueTime counts down by the elapsed milliseconds and can go below zero; for example,
        /// 500 after Update(16) becomes 484. SoundId never changes after construction.
        /// </summary>
        public void Update(int deltaInMilliseconds)
        {
            m_QueueTime -= deltaInMilliseconds;
        }
    }
}
