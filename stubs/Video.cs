// Stand-in for XNA's Video and VideoPlayer, which MonoGame's DesktopGL platform does not have; it
// holds just the members the game calls. A Video is read from the .xnb that mgcb's
// VideoProcessor writes; the player has no decoder behind it: it is Playing for the video's
// duration, then Stopped, and GetTexture gives no frame (null).
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.Media
{
    public sealed class Video
    {
        internal Video(TimeSpan duration)
        {
            Duration = duration;
        }

        internal TimeSpan Duration { get; private set; }
    }

    public sealed class VideoPlayer
    {
        private readonly Stopwatch m_Clock = new Stopwatch();
        private Video m_Video;

        public MediaState State
        {
            get
            {
                return m_Video != null && m_Clock.IsRunning && m_Clock.Elapsed < m_Video.Duration
                    ? MediaState.Playing
                    : MediaState.Stopped;
            }
        }

        public void Play(Video video)
        {
            m_Video = video;
            m_Clock.Restart();
        }

        public void Stop()
        {
            m_Clock.Reset();
        }

        public Texture2D GetTexture()
        {
            return null;
        }
    }

    internal sealed class VideoReader : ContentTypeReader<Video>
    {
        [ModuleInitializer]
        internal static void Register()
        {
            ContentTypeReaderManager.AddTypeCreator("Microsoft.Xna.Framework.Content.VideoReader", () => new VideoReader());
        }

        protected override Video Read(ContentReader input, Video existingInstance)
        {
            input.ReadObject<string>(); // file name, beside the .xnb
            var durationMs = input.ReadObject<int>();
            input.ReadObject<int>(); // width
            input.ReadObject<int>(); // height
            input.ReadObject<float>(); // frames per second
            input.ReadObject<int>(); // soundtrack type
            return new Video(TimeSpan.FromMilliseconds(durationMs));
        }
    }
}
