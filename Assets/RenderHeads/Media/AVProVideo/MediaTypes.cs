/*
 * Shared AVPro Video types: packing and mapping layouts for the decoded frames, platform-specific
 * options, error codes, stream formats, and the player, producer and subtitle interfaces that a
 * platform player implements.
 */
using UnityEngine;

namespace RenderHeads.Media.AVProVideo
{
    public enum AlphaPacking : int
    {
        None,
        TopBottom,
        LeftRight
    }

    /// <summary>
    /// These static classes only group platform options, so values read as
    /// Android.VideoApi.ExoPlayer.
    /// </summary>
    public static class Android
    {
        public enum VideoApi : int
        {
            MediaPlayer = 1,
            ExoPlayer = 2
        }
    }

    /// <summary>
    /// Codes are spaced by 100, and None is 0, so a default value means no error.
    /// </summary>
    public enum ErrorCode : int
    {
        None = 0,
        LoadFailed = 100,
        DecodeFailed = 200
    }

    public enum FileFormat : int
    {
        Unknown,
        HLS,
        DASH,
        SmoothStreaming
    }

    /// <summary>
    /// The player methods are driven each frame: OnEnable once, then Update and Render.
    /// </summary>
    public interface IMediaPlayer
    {
        void OnEnable();
        void Update();
        void Render();
    }

    /// <summary>
    /// GetTexture defaults to index 0; GetTextureCount gives the valid range.
    /// </summary>
    public interface IMediaProducer
    {
        int GetTextureCount();
        Texture GetTexture(int index = 0);
        int GetTextureFrameCount();
        bool SupportsTextureFrameCount();
        long GetTextureTimeStamp();
        bool RequiresVerticalFlip();
        Matrix4x4 GetYpCbCrTransform();
    }

    public interface IMediaSubtitles
    {
        bool LoadSubtitlesSRT(string data);
        int GetSubtitleIndex();
        string GetSubtitleText();
    }

    public enum Orientation : int
    {
        Landscape,
        LandscapeFlipped,
        Portrait,
        PortraitFlipped
    }

    public enum StereoEye : int
    {
        Both,
        Left,
        Right
    }

    public enum StereoPacking : int
    {
        None,
        TopBottom,
        LeftRight,
        CustomUV
    }

    /// <summary>
    /// Holds a start and a duration, not an end time; the end is startTime + duration.
    /// </summary>
    public struct TimeRange
    {
        public float startTime;
        public float duration;
    }

    public enum VideoMapping : int
    {
        Unknown,
        Normal,
        EquiRectangular360,
        EquiRectangular180,
        CubeMap3x2
    }

    /// <summary>
    /// Names the external JavaScript library used for streaming under WebGL, or Custom.
    /// </summary>
    public static class WebGL
    {
        public enum ExternalLibrary : int
        {
            None,
            DashJs,
            HlsJs,
            Custom
        }
    }
}
