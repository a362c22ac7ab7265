// Stand-in for the Unity engine's UnityEngine.Video: a VideoPlayer that keeps its settings and play state;
// preparing a non-empty url completes on the next frame. No picture is decoded.
namespace UnityEngine.Video
{
    public enum VideoSource { VideoClip, Url }

    public enum VideoAspectRatio { NoScaling, FitVertically, FitHorizontally, FitInside, FitOutside, Stretch }

    public enum VideoAudioOutputMode { None, AudioSource, Direct, APIOnly }

    public class VideoPlayer : Behaviour
    {
        int prepareFrame = -1;
        bool muted;

        public VideoSource source;
        public string url;
        public bool isLooping;
        public bool playOnAwake = true;
        public VideoAspectRatio aspectRatio = VideoAspectRatio.FitHorizontally;
        public VideoAudioOutputMode audioOutputMode = VideoAudioOutputMode.AudioSource;
        public RenderTexture targetTexture;
        public long frame;

        public bool isPlaying { get; private set; }
        public bool isPrepared => prepareFrame >= 0 && Time.frameCount > prepareFrame && !string.IsNullOrEmpty(url);

        public void Prepare()
        {
            if (prepareFrame < 0) prepareFrame = Time.frameCount;
        }

        public void SetDirectAudioMute(ushort trackIndex, bool mute) => muted = mute;

        /// <summary>Plays once prepared (Play prepares first when needed).</summary>
        public void Play()
        {
            Prepare();
            isPlaying = true;
        }

        public void Pause() => isPlaying = false;
    }
}
