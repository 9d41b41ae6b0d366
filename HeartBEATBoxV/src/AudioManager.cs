/*
 * Plays the game's sound effects and music in response to events from the shared event manager,
 * and runs a timed queue of thunder effects. OnEvent reads each event's Id and sends PlayMusic
 * events to PlayMusic. It sends PlaySFX events to either the numbered cray sound or the horn
 * sound. QueueThunder adds timers that Update counts down each frame, and each timer that comes
 * due plays one randomized thunder sound and is dropped. Music volume lives on the static
 * MediaPlayer, so SetVolume, GetVolume and PlayMusic all act on one value shared by the whole
 * game.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Media;
using Xna.Common.Core.Events;
using Xna.Common.Core.Interfaces;

namespace HeartBEATBoxV
{
    enum GameEvents
    {
        None,
        PlayCray = 1,
    }

    /// <summary>
    /// The soundType a PlaySFX event carries: Melodic plays the cray sound its soundId names,
    /// Horn plays checkyourself.
    /// </summary>
    enum PlaySoundType
    {
        Melodic = 1,
        Horn = 2,
    }

    /// <summary>
    /// Ids for the game states. Game1 registers a state under eight of these values, and
    /// ChangeGameState events carry one of them as their destination.
    /// </summary>
    enum ValidGameStates
    {
        None = -1,
        MainMenuScreen = 1,
        PlayIntroMovie = 2,
        ScoreScreen = 3,
        BattleA = 4,
        BattleB = 5,
        BattleC = 6,
        PlayWinMovie = 7,
        PlayFailMoview = 8,
        MicTest = 9,
        Backstory = 10,
        NoSpeech = 11,
    }

	public class AudioManager : IEventListener<IEvent>
	{
		private readonly ContentManager m_ContentManager;
        private SoundEffectInstance instance;
        private SoundEffectInstance instance2;  
        private Random randomizer;
        private List<QueuedSFX> m_QueuedSFX;
        private Dictionary<int, string> SoundEffects = new Dictionary<int, string>();
        private Dictionary<int, string> MusicTracks = new Dictionary<int, string>();
        private Song m_Music;
        
		public AudioManager(ContentManager contentManager)
		{
			m_ContentManager = contentManager;

            randomizer = new Random();
            m_QueuedSFX = new List<QueuedSFX>();
        }

		public void LoadContent()
		{

		}

        /// <summary>
        /// The id is appended straight after "SFX/cray0", so 3 loads SFX/cray03 and 11 loads
        /// SFX/cray011. The sound plays at full volume with no pitch shift or pan.
        /// </summary>
        public void PlayCray(int n)
        {

            SoundEffect cray = m_ContentManager.Load<SoundEffect>("SFX/cray0" + n);
            cray.Play(1f,0.0f,0.0f);
        }

        public void PlayThunder()
        {
            // Next(0, 200) gives 0 to 199, so pitch runs from -1.00 to 0.99 in steps of 0.01; a
            // draw of 150 gives (150 - 100) / 100 = 0.5.
            var randomPitch = (float)(randomizer.Next(0, 200) - 100) / 100;
            var volume = 1.0f;
            // Pan runs from -0.20 to 0.19; a draw of 5 gives (5 - 20) / 100 = -0.15, slightly
            // left.
            var panning = (randomizer.Next(0, 40) - 20)/100f;

            // Selection is 0 to 3. ThunderClap takes two of the four values and plays half the
            // time, while ThunderRoll and ThunderClap2 each play a quarter of the time.
            var selection = randomizer.Next(0, 4);
            SoundEffect thunder;

            if (selection == 0 || selection == 1)
            {
                thunder = m_ContentManager.Load<SoundEffect>("SFX/ThunderClap");
                thunder.Play(volume,randomPitch,panning);
            }

            if (selection == 2)
            {
                thunder = m_ContentManager.Load<SoundEffect>("SFX/ThunderRoll");
                thunder.Play(volume, randomPitch, panning);
            }

            if (selection == 3)
            {
                thunder = m_ContentManager.Load<SoundEffect>("SFX/ThunderClap2");
                thunder.Play(volume, randomPitch, panning);
            }
            
        }

        public void QueueThunder(int queueTime)
        {
            // Update reads only QueueTime, so every entry that comes due plays thunder whatever
            // its first argument is.
            m_QueuedSFX.Add(new QueuedSFX (1, queueTime));
        }

        public void Update(GameTime gameTime)
        {

            // Every timer is counted down first and removed in a second loop, because removing
            // from the list inside this foreach would make its enumerator throw.
            foreach (QueuedSFX q in m_QueuedSFX)
            {
                q.Update(gameTime.ElapsedGameTime.Milliseconds);
            }

            for (int i = 0; i < m_QueuedSFX.Count; i++)
            {
                if (m_QueuedSFX[i].QueueTime <= 0)
                {
                    PlayThunder();
                    m_QueuedSFX.Remove(m_QueuedSFX[i]);
                    // Stepping i back makes the next pass read the entry that slid into slot i.
                    // Without it, a due entry right after a removed one would wait until the next
                    // frame.
                    i--;
                }
            }
           
        }

		private void PlaySFX(string filename)
		{
			try
			{
                SoundEffect SFX = m_ContentManager.Load<SoundEffect>(filename);
                SFX.Play(1.0f,0.0f, 0.0f);
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex);
				throw;
			}
		}
       
		public void PlayMusic(int trackId)
		{
			try
			{
                // Only ids present in MusicTracks play. Any other id is reported to the console,
                // and the current music is left as it is.
                if(MusicTracks.ContainsKey(trackId))
                {
                    string filename = MusicTracks[trackId];
                    m_Music = m_ContentManager.Load<Song>(filename);
                    // scale the volume to make loud files more quiet
                    MediaPlayer.Volume = 0.5f;
                    // The volume is set on every call, so a level chosen through SetVolume lasts
                    // only until the next track starts.
                    MediaPlayer.Play(m_Music);
                }
                else
                {
                    Console.WriteLine("Music track not in dictionary");
                }
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex);
				throw;
			}
		}
        public void OnEvent(IEvent myEvent)
        {
            // The event is cast on its Id alone. An event whose Id says PlayMusic or PlaySFX but
            // is of another type gives null and throws below.
            var systemEventId = (SystemEventsEnum)myEvent.Id;
            switch (systemEventId)
            {
                case SystemEventsEnum.PlayMusic:
                    var playMusicEvent = myEvent as SystemEvents.PlayMusic;
                    PlayMusic(playMusicEvent.trackId);
                    break;
                case SystemEventsEnum.PlaySFX:
                    var playSFXEvent = myEvent as SystemEvents.PlaySFX;
                    if(playSFXEvent.soundType == (int)PlaySoundType.Melodic)
                    {
                        // Melodic plays SFX/cray0 plus the id. Game1 also shows the matching
                        // sprite for the same event.
                        PlayCray(playSFXEvent.soundId);
                    }

                    // The two checks are independent, and a soundType that is neither 1 nor 2
                    // plays nothing.
                    if( playSFXEvent.soundType == (int)PlaySoundType.Horn)
                    {
                        PlaySFX("SFX/checkyourself");
                    }
                    break;
            }
        }

        /**
         * Set volume for background music on a scale from 0
         * to 1 where 0 is silence and 1 is full blast.
         */
         public void SetVolume (float volume) {
             MediaPlayer.Volume = volume;
         }

         /**
          * Gets current volume for background music.
          */
         public float GetVolume () {
             return MediaPlayer.Volume;
         }
	}
}
