// Stand-in for the AVPro Video plug-in's platform player: playback state and clock, no decoder.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using UnityEngine;

namespace RenderHeads.Media.AVProVideo
{
    /// <summary>
    /// Opening reads the video's header on a worker thread (VideoProbe); on the next Update after
    /// it is read the video has its metadata, can play, and gets a blank Texture2D of its frame
    /// size as its first frame. A file that cannot be read as MP4/MOV or AVI fails with LoadFailed.
    /// While playing the clock moves with real time, one texture frame per Update; at the end the
    /// video loops or stops as finished.
    /// </summary>
    internal sealed class StandInMediaPlayer : IMediaPlayer, IMediaControl, IMediaInfo, IMediaProducer
    {
        private sealed class ProbeJob
        {
            public volatile bool Done;
            public bool Ok;
            public float DurationMs;
            public int Width;
            public int Height;
        }

        private ProbeJob job;
        private bool hasMetaData;
        private bool looping;
        private bool playing;
        private bool paused;
        private bool finished;
        private float currentMs;
        private float durationMs;
        private int width;
        private int height;
        private int frameCount;
        private Texture2D texture;
        private ErrorCode lastError = ErrorCode.None;

        public bool IsOpening
        {
            get { return job != null; }
        }

        public bool OpenVideoFromFile(string path)
        {
            CloseVideo();
            ProbeJob newJob = new ProbeJob();
            job = newJob;
            ThreadPool.QueueUserWorkItem(delegate
            {
                try
                {
                    newJob.Ok = VideoProbe.TryProbe(path, out newJob.DurationMs, out newJob.Width, out newJob.Height);
                }
                catch (Exception)
                {
                    newJob.Ok = false;
                }
                newJob.Done = true;
            });
            return true;
        }

        public void CloseVideo()
        {
            job = null;
            hasMetaData = false;
            playing = false;
            paused = false;
            finished = false;
            currentMs = 0f;
            durationMs = 0f;
            width = 0;
            height = 0;
            frameCount = 0;
            lastError = ErrorCode.None;
            if (texture != null)
            {
                UnityEngine.Object.Destroy(texture);
                texture = null;
            }
        }

        public void OnEnable()
        {
        }

        public void Update()
        {
            if (job != null && job.Done)
            {
                ProbeJob done = job;
                job = null;
                if (!done.Ok)
                {
                    lastError = ErrorCode.LoadFailed;
                    return;
                }
                hasMetaData = true;
                durationMs = done.DurationMs;
                width = done.Width;
                height = done.Height;
                currentMs = clampTime(currentMs);
                if (width > 0 && height > 0)
                {
                    // The texture is created empty and nothing writes to it afterwards, so it
                    // never shows a picture, unlike the plug-in's texture, which receives each
                    // decoded frame.
                    texture = new Texture2D(width, height, TextureFormat.RGB24, false);
                    frameCount = 1;
                }
                return;
            }
            if (!playing)
            {
                return;
            }
            currentMs += Time.unscaledDeltaTime * 1000f;
            if (texture != null)
            {
                // This counts Updates rather than video frames. At 60 Updates a second, a 25 fps
                // video still gains 60 frames a second here, whereas the plug-in's count rises
                // only when a new decoded frame reaches the texture.
                frameCount++;
            }
            if (durationMs > 0f && currentMs >= durationMs)
            {
                if (looping)
                {
                    currentMs %= durationMs;
                }
                else
                {
                    currentMs = durationMs;
                    playing = false;
                    finished = true;
                }
            }
        }

        public void Render()
        {
            // Drawing decoded frames is the decoder's work; there is none here.
        }

        public void SetLooping(bool looping)
        {
            this.looping = looping;
        }

        public bool HasMetaData()
        {
            return hasMetaData;
        }

        public bool CanPlay()
        {
            return hasMetaData;
        }

        public bool IsPlaying()
        {
            return playing;
        }

        public bool IsPaused()
        {
            return paused;
        }

        public bool IsFinished()
        {
            return finished;
        }

        /// <summary>
        /// A finished video starts again from the beginning.
        /// </summary>
        public void Play()
        {
            if (!hasMetaData)
            {
                return;
            }
            if (finished)
            {
                finished = false;
                currentMs = 0f;
            }
            playing = true;
            paused = false;
        }

        public void Pause()
        {
            if (playing)
            {
                playing = false;
                paused = true;
            }
        }

        public void Stop()
        {
            playing = false;
            paused = false;
        }

        public void Seek(float timeMs)
        {
            currentMs = clampTime(timeMs);
            finished = false;
        }

        public float GetCurrentTimeMs()
        {
            return currentMs;
        }

        public ErrorCode GetLastError()
        {
            return lastError;
        }

        public float GetDurationMs()
        {
            return durationMs;
        }

        public int GetVideoWidth()
        {
            return width;
        }

        public int GetVideoHeight()
        {
            return height;
        }

        public int GetTextureCount()
        {
            return texture != null ? 1 : 0;
        }

        public Texture GetTexture(int index = 0)
        {
            return index == 0 ? texture : null;
        }

        public int GetTextureFrameCount()
        {
            return frameCount;
        }

        public bool SupportsTextureFrameCount()
        {
            return true;
        }

        /// <summary>
        /// The value comes from the playback clock, not from the presentation time of a decoded
        /// frame as in the plug-in, so it can change on an Update that adds no new picture.
        /// </summary>
        public long GetTextureTimeStamp()
        {
            // In 100-nanosecond units.
            return (long)(currentMs * 10000.0);
        }

        public bool RequiresVerticalFlip()
        {
            return false;
        }

        public Matrix4x4 GetYpCbCrTransform()
        {
            return Matrix4x4.identity;
        }

        private float clampTime(float timeMs)
        {
            if (timeMs < 0f)
            {
                return 0f;
            }
            if (hasMetaData && durationMs > 0f && timeMs > durationMs)
            {
                return durationMs;
            }
            return timeMs;
        }
    }

    /// <summary>
    /// Reads a video's duration and frame size from its header: the 'mvhd' and 'tkhd' boxes of
    /// an MP4/MOV file, or the 'avih' chunk of an AVI file. Works on local paths, file:// and
    /// http(s):// URLs; a non-seekable stream is read through to the header.
    /// </summary>
    internal static class VideoProbe
    {
        private sealed class Reader
        {
            private readonly Stream stream;
            public long Position;

            public Reader(Stream stream)
            {
                this.stream = stream;
            }

            public byte[] Read(long count)
            {
                if (count < 0 || count > 64 * 1024 * 1024)
                {
                    return null;
                }
                byte[] buffer = new byte[count];
                int offset = 0;
                while (offset < count)
                {
                    int n = stream.Read(buffer, offset, (int)count - offset);
                    if (n <= 0)
                    {
                        return null;
                    }
                    offset += n;
                }
                Position += count;
                return buffer;
            }

            public bool Skip(long count)
            {
                if (count < 0)
                {
                    return false;
                }
                if (stream.CanSeek)
                {
                    if (stream.Position + count > stream.Length)
                    {
                        return false;
                    }
                    stream.Seek(count, SeekOrigin.Current);
                    Position += count;
                    return true;
                }
                byte[] scratch = new byte[64 * 1024];
                while (count > 0)
                {
                    int n = stream.Read(scratch, 0, (int)Math.Min(scratch.Length, count));
                    if (n <= 0)
                    {
                        return false;
                    }
                    count -= n;
                    Position += n;
                }
                return true;
            }
        }

        public static bool TryProbe(string path, out float durationMs, out int width, out int height)
        {
            durationMs = 0f;
            width = 0;
            height = 0;
            using (Stream stream = open(path))
            {
                Reader reader = new Reader(stream);
                byte[] head = reader.Read(8);
                if (head == null)
                {
                    return false;
                }
                if (ascii(head, 0) == "RIFF")
                {
                    return probeAvi(reader, out durationMs, out width, out height);
                }
                string type = ascii(head, 4);
                if (type == "ftyp" || type == "moov" || type == "mdat" || type == "free" || type == "wide" || type == "skip")
                {
                    return probeMp4(reader, head, out durationMs, out width, out height);
                }
                // Any other container, such as WebM or MKV, fails to open here and ends in
                // LoadFailed, while the plug-in passes the file to the platform's own decoder and
                // plays whatever that decoder supports.
                return false;
            }
        }

        private static Stream open(string path)
        {
            if (path.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || path.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                WebRequest request = WebRequest.Create(path);
                request.Timeout = 10000;
                return request.GetResponse().GetResponseStream();
            }
            if (path.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                path = new Uri(path).LocalPath;
            }
            return new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
        }

        private static bool probeMp4(Reader reader, byte[] head, out float durationMs, out int width, out int height)
        {
            durationMs = 0f;
            width = 0;
            height = 0;
            while (head != null)
            {
                long size = bigEndian(head, 0, 4);
                string type = ascii(head, 4);
                long headerLength = 8;
                if (size == 1)
                {
                    byte[] large = reader.Read(8);
                    if (large == null)
                    {
                        return false;
                    }
                    size = bigEndian(large, 0, 8);
                    headerLength = 16;
                }
                if (type == "moov")
                {
                    long length = size == 0 ? long.MaxValue : size - headerLength;
                    bool found = false;
                    readMoovChildren(reader, length, ref durationMs, ref width, ref height, ref found);
                    return found;
                }
                if (size == 0 || !reader.Skip(size - headerLength))
                {
                    return false;
                }
                head = reader.Read(8);
            }
            return false;
        }

        private static void readMoovChildren(Reader reader, long length, ref float durationMs, ref int width, ref int height, ref bool found)
        {
            long end = length == long.MaxValue ? long.MaxValue : reader.Position + length;
            while (reader.Position + 8 <= end)
            {
                byte[] head = reader.Read(8);
                if (head == null)
                {
                    return;
                }
                long size = bigEndian(head, 0, 4);
                string type = ascii(head, 4);
                long bodyLength = size - 8;
                if (size == 1)
                {
                    byte[] large = reader.Read(8);
                    if (large == null)
                    {
                        return;
                    }
                    bodyLength = bigEndian(large, 0, 8) - 16;
                }
                else if (size == 0)
                {
                    bodyLength = end - reader.Position;
                }
                if (type == "trak")
                {
                    readMoovChildren(reader, bodyLength, ref durationMs, ref width, ref height, ref found);
                    continue;
                }
                if (type == "mvhd" || type == "tkhd")
                {
                    byte[] body = reader.Read(bodyLength);
                    if (body == null || body.Length < 4)
                    {
                        return;
                    }
                    bool v1 = body[0] == 1;
                    if (type == "mvhd" && body.Length >= (v1 ? 32 : 20))
                    {
                        long timescale = bigEndian(body, v1 ? 20 : 12, 4);
                        long duration = bigEndian(body, v1 ? 24 : 16, v1 ? 8 : 4);
                        if (timescale > 0)
                        {
                            durationMs = (float)(duration * 1000.0 / timescale);
                        }
                        found = true;
                    }
                    else if (type == "tkhd" && width == 0 && body.Length >= (v1 ? 96 : 84))
                    {
                        width = (int)(bigEndian(body, v1 ? 88 : 76, 4) >> 16);
                        height = (int)(bigEndian(body, v1 ? 92 : 80, 4) >> 16);
                        if (width == 0 || height == 0)
                        {
                            // An audio track: no picture size.
                            width = 0;
                            height = 0;
                        }
                    }
                    continue;
                }
                if (!reader.Skip(bodyLength))
                {
                    return;
                }
            }
        }

        private static bool probeAvi(Reader reader, out float durationMs, out int width, out int height)
        {
            durationMs = 0f;
            width = 0;
            height = 0;
            byte[] form = reader.Read(4);
            if (form == null || ascii(form, 0) != "AVI ")
            {
                return false;
            }
            while (true)
            {
                byte[] head = reader.Read(8);
                if (head == null)
                {
                    return false;
                }
                string id = ascii(head, 0);
                long size = littleEndian(head, 4);
                if (id == "LIST")
                {
                    byte[] listType = reader.Read(4);
                    if (listType == null)
                    {
                        return false;
                    }
                    if (ascii(listType, 0) == "hdrl")
                    {
                        // The header list's chunks follow directly.
                        continue;
                    }
                    if (!reader.Skip(size - 4 + (size & 1)))
                    {
                        return false;
                    }
                    continue;
                }
                if (id == "avih")
                {
                    byte[] body = reader.Read(size);
                    if (body == null || body.Length < 40)
                    {
                        return false;
                    }
                    long microSecondsPerFrame = littleEndian(body, 0);
                    long totalFrames = littleEndian(body, 16);
                    width = (int)littleEndian(body, 32);
                    height = (int)littleEndian(body, 36);
                    durationMs = (float)(microSecondsPerFrame * totalFrames / 1000.0);
                    return true;
                }
                if (!reader.Skip(size + (size & 1)))
                {
                    return false;
                }
            }
        }

        private static string ascii(byte[] data, int offset)
        {
            return Encoding.ASCII.GetString(data, offset, 4);
        }

        private static long bigEndian(byte[] data, int offset, int count)
        {
            long value = 0;
            for (int i = 0; i < count; i++)
            {
                value = (value << 8) | data[offset + i];
            }
            return value;
        }

        private static long littleEndian(byte[] data, int offset)
        {
            return (long)data[offset] | ((long)data[offset + 1] << 8) | ((long)data[offset + 2] << 16) | ((long)data[offset + 3] << 24);
        }
    }
}
