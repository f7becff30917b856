// Stand-in for the AVPro Video plug-in's MediaPlayer component, its event and the control/info interfaces.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.Events;

namespace RenderHeads.Media.AVProVideo
{
    public interface IMediaControl
    {
        bool IsPlaying();
        bool IsPaused();
        bool IsFinished();
        void Pause();
        void Seek(float timeMs);
        float GetCurrentTimeMs();
    }

    public interface IMediaInfo
    {
        float GetDurationMs();
    }

    [Serializable]
    public class MediaPlayerEvent : UnityEvent<MediaPlayer, MediaPlayerEvent.EventType, ErrorCode>
    {
        public enum EventType
        {
            MetaDataReady,
            ReadyToPlay,
            Started,
            FirstFrameReady,
            FinishedPlaying,
            Closing,
            Error
        }
    }

    /// <summary>
    /// Keeps a player's state and raises its events on the frames after they happen. There is no
    /// decoder: opening reads the file's header (MP4/MOV or AVI) for the duration and frame size,
    /// playing advances the clock with real time, and the texture is a blank Texture2D of the
    /// frame size.
    /// </summary>
    public class MediaPlayer : MonoBehaviour
    {
        public enum FileLocation
        {
            AbsolutePathOrURL,
            RelativeToProjectFolder,
            RelativeToStreamingAssetsFolder
        }

        public FileLocation m_VideoLocation = FileLocation.RelativeToStreamingAssetsFolder;
        public string m_VideoPath;
        public bool m_AutoOpen = true;
        public bool m_AutoStart = true;
        public bool m_Loop;

        [SerializeField]
        private MediaPlayerEvent m_events;

        private readonly StandInMediaPlayer player = new StandInMediaPlayer();
        private bool firedMetaData;
        private bool firedReadyToPlay;
        private bool firedStarted;
        private bool firedFirstFrame;
        private bool firedFinished;
        private bool firedError;

        public IMediaControl Control
        {
            get { return player; }
        }

        public IMediaInfo Info
        {
            get { return player; }
        }

        public IMediaProducer TextureProducer
        {
            get { return player; }
        }

        public MediaPlayerEvent Events
        {
            get
            {
                if (m_events == null)
                {
                    m_events = new MediaPlayerEvent();
                }
                return m_events;
            }
        }

        /// <summary>
        /// The folder a location stands for ("" for an absolute path or URL).
        /// </summary>
        public static string GetPath(FileLocation location)
        {
            switch (location)
            {
                case FileLocation.RelativeToProjectFolder:
                    return Path.GetFullPath(Path.Combine(Application.dataPath, "..")).Replace('\\', '/');
                case FileLocation.RelativeToStreamingAssetsFolder:
                    return Application.streamingAssetsPath;
                default:
                    return string.Empty;
            }
        }

        public static string GetFilePath(string path, FileLocation location)
        {
            if (location == FileLocation.AbsolutePathOrURL || string.IsNullOrEmpty(path))
            {
                return path;
            }
            return Path.Combine(GetPath(location), path);
        }

        public bool OpenVideoFromFile(FileLocation location, string path, bool autoPlay = true)
        {
            m_VideoLocation = location;
            m_VideoPath = path;
            m_AutoStart = autoPlay;
            return OpenVideoFromFile();
        }

        public void CloseVideo()
        {
            if (player.HasMetaData() || player.IsOpening)
            {
                Events.Invoke(this, MediaPlayerEvent.EventType.Closing, ErrorCode.None);
            }
            player.CloseVideo();
            resetEvents();
        }

        /// <summary>
        /// Plays now if the video can play, otherwise as soon as it is ready.
        /// </summary>
        public void Play()
        {
            if (player.CanPlay())
            {
                player.Play();
            }
            else
            {
                m_AutoStart = true;
            }
        }

        public void Pause()
        {
            player.Pause();
        }

        public void Stop()
        {
            player.Stop();
        }

        /// <summary>
        /// A copy of the frame at timeSeconds (or the current one): blank, of the video's size. The
        /// target is reused when it has that size; without a frame the target is returned as is.
        /// </summary>
        public Texture2D ExtractFrame(Texture2D target, float timeSeconds = -1f, bool accurateSeek = true, int timeoutMs = 1000, int timeThresholdMs = 100)
        {
            if (timeSeconds >= 0f)
            {
                player.Seek(timeSeconds * 1000f);
            }
            int width = player.GetVideoWidth();
            int height = player.GetVideoHeight();
            if (player.GetTexture() == null || width <= 0 || height <= 0)
            {
                return target;
            }
            if (target != null && target.width == width && target.height == height)
            {
                return target;
            }
            return new Texture2D(width, height, TextureFormat.RGB24, false);
        }

        private bool OpenVideoFromFile()
        {
            CloseVideo();
            if (string.IsNullOrEmpty(m_VideoPath))
            {
                return false;
            }
            string fullPath = GetFilePath(m_VideoPath.Trim(), m_VideoLocation);
            bool isUrl = fullPath.Contains("://");
            if (!isUrl && !File.Exists(fullPath))
            {
                Debug.LogError("[AVProVideo] File not found: " + fullPath);
            }
            player.SetLooping(m_Loop);
            return player.OpenVideoFromFile(fullPath);
        }

        private void Start()
        {
            if (m_AutoOpen && !string.IsNullOrEmpty(m_VideoPath) && !player.HasMetaData() && !player.IsOpening)
            {
                OpenVideoFromFile();
            }
        }

        private void Update()
        {
            player.SetLooping(m_Loop);
            player.Update();
            updateEvents();
        }

        private void OnDestroy()
        {
            player.CloseVideo();
        }

        private void resetEvents()
        {
            firedMetaData = false;
            firedReadyToPlay = false;
            firedStarted = false;
            firedFirstFrame = false;
            firedFinished = false;
            firedError = false;
        }

        private void updateEvents()
        {
            ErrorCode error = player.GetLastError();
            if (error != ErrorCode.None && !firedError)
            {
                firedError = true;
                Debug.LogError("[AVProVideo] Error: " + error + " opening " + m_VideoPath);
                Events.Invoke(this, MediaPlayerEvent.EventType.Error, error);
                return;
            }
            if (!firedMetaData && player.HasMetaData())
            {
                firedMetaData = true;
                Events.Invoke(this, MediaPlayerEvent.EventType.MetaDataReady, ErrorCode.None);
            }
            if (!firedReadyToPlay && player.CanPlay())
            {
                firedReadyToPlay = true;
                Events.Invoke(this, MediaPlayerEvent.EventType.ReadyToPlay, ErrorCode.None);
                if (m_AutoStart)
                {
                    player.Play();
                }
                // Started and FirstFrameReady follow on later frames.
                return;
            }
            if (!firedStarted && player.IsPlaying())
            {
                firedStarted = true;
                Events.Invoke(this, MediaPlayerEvent.EventType.Started, ErrorCode.None);
            }
            if (!firedFirstFrame && player.GetTextureFrameCount() > 0)
            {
                firedFirstFrame = true;
                Events.Invoke(this, MediaPlayerEvent.EventType.FirstFrameReady, ErrorCode.None);
            }
            if (player.IsFinished())
            {
                if (!firedFinished)
                {
                    firedFinished = true;
                    Events.Invoke(this, MediaPlayerEvent.EventType.FinishedPlaying, ErrorCode.None);
                }
            }
            else
            {
                firedFinished = false;
            }
        }
    }

    public static class Helper
    {
        /// <summary>
        /// "mm:ss", or "h:mm:ss" from an hour on; with milliseconds ".fff" is added.
        /// </summary>
        public static string GetTimeString(float totalSeconds, bool showMilliseconds = false)
        {
            if (totalSeconds < 0f)
            {
                totalSeconds = 0f;
            }
            int hours = (int)(totalSeconds / 3600f);
            int minutes = (int)((totalSeconds - hours * 3600f) / 60f);
            int seconds = (int)(totalSeconds - hours * 3600f - minutes * 60f);
            string result = hours > 0
                ? string.Format("{0}:{1:00}:{2:00}", hours, minutes, seconds)
                : string.Format("{0:00}:{1:00}", minutes, seconds);
            if (showMilliseconds)
            {
                int milliseconds = (int)((totalSeconds - (int)totalSeconds) * 1000f);
                result += string.Format(".{0:000}", milliseconds);
            }
            return result;
        }
    }
}
