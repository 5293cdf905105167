// Stand-in for the XNA Framework 3.1 video playback: decodes nothing; the player prints each
// change of state as "video playing|paused|stopped".
using System;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.Media
{
    public enum MediaState { Stopped, Playing, Paused }

    // The stand-in decodes no video, so every .wmv asset reports 640x360.
    public class Video
    {
        internal Video() { }
        public int Width { get { return 640; } }
        public int Height { get { return 360; } }
    }

    public class VideoPlayer : IDisposable
    {
        Video video;
        MediaState state = MediaState.Stopped;
        bool isLooped;
        float volume = 1f;
        public bool IsLooped { get { return isLooped; } set { isLooped = value; } }
        public float Volume { get { return volume; } set { volume = value; } }
        public MediaState State { get { return state; } }

        void SetState(MediaState newState)
        {
            if (newState != state) { state = newState; Host.Print("video " + newState.ToString().ToLowerInvariant()); }
        }

        public void Play(Video video)
        {
            if (video == null) throw new ArgumentNullException("video");
            this.video = video;
            SetState(MediaState.Playing);
        }

        public void Pause() { if (state == MediaState.Playing) SetState(MediaState.Paused); }
        public void Resume() { if (state == MediaState.Paused) SetState(MediaState.Playing); }
        public void Stop() { SetState(MediaState.Stopped); }

        /// <summary>
        /// Here each call makes a new blank texture of the fixed 640x360 size with no graphics
        /// device, whereas XNA returns the texture of the video's current frame.
        /// </summary>
        public Texture2D GetTexture()
        {
            if (video == null) throw new InvalidOperationException("no video has been played");
            return new Texture2D(null, video.Width, video.Height);
        }
        public void Dispose() { Stop(); }
    }
}
