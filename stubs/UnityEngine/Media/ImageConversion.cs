// Stand-in for UnityEngine's ImageConversion (part of the engine stand-in, see README): PNG/JPG through System.Drawing.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public static class ImageConversion
    {
        public static bool LoadImage(this Texture2D tex, byte[] data)
        {
            return LoadImage(tex, data, false);
        }

        // Replaces size, format and pixels: PNG becomes ARGB32, JPG becomes RGB24. Other data fails
        // and leaves an 8x8 texture, as in Unity.
        public static bool LoadImage(this Texture2D tex, byte[] data, bool markNonReadable)
        {
            // markNonReadable is ignored in this stub, so the texture stays readable afterwards,
            // unlike Unity, where passing true makes the pixels unreadable from scripts once the
            // image is loaded.
            bool png = data != null && data.Length > 8 && data[0] == 0x89 && data[1] == 0x50 && data[2] == 0x4E && data[3] == 0x47;
            bool jpg = data != null && data.Length > 3 && data[0] == 0xFF && data[1] == 0xD8 && data[2] == 0xFF;
            Color32[] pixels = null;
            int width = 0;
            int height = 0;
            if (png || jpg)
            {
                try
                {
                    using (MemoryStream stream = new MemoryStream(data))
                    using (Bitmap bitmap = new Bitmap(stream))
                    {
                        width = bitmap.Width;
                        height = bitmap.Height;
                        pixels = ReadBitmap(bitmap);
                    }
                }
                catch (ArgumentException)
                {
                    pixels = null;
                }
                catch (ExternalException)
                {
                    pixels = null;
                }
            }
            if (pixels == null)
            {
                tex.Resize(8, 8, TextureFormat.ARGB32);
                return false;
            }
            tex.Resize(width, height, png ? TextureFormat.ARGB32 : TextureFormat.RGB24);
            tex.SetPixels32(pixels);
            return true;
        }

        public static byte[] EncodeToPNG(this Texture2D tex)
        {
            bool alpha = tex.format != TextureFormat.RGB24;
            using (Bitmap bitmap = WriteBitmap(tex, alpha ? PixelFormat.Format32bppArgb : PixelFormat.Format24bppRgb))
            using (MemoryStream stream = new MemoryStream())
            {
                bitmap.Save(stream, ImageFormat.Png);
                return stream.ToArray();
            }
        }

        // Bitmap rows run top-down; texture rows run bottom-up.
        private static Color32[] ReadBitmap(Bitmap bitmap)
        {
            int w = bitmap.Width;
            int h = bitmap.Height;
            BitmapData locked = bitmap.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            byte[] row = new byte[w * 4];
            Color32[] pixels = new Color32[w * h];
            try
            {
                for (int y = 0; y < h; y++)
                {
                    Marshal.Copy(IntPtr.Add(locked.Scan0, y * locked.Stride), row, 0, row.Length);
                    int dest = (h - 1 - y) * w;
                    for (int x = 0; x < w; x++)
                    {
                        pixels[dest + x] = new Color32(row[x * 4 + 2], row[x * 4 + 1], row[x * 4], row[x * 4 + 3]);
                    }
                }
            }
            finally
            {
                bitmap.UnlockBits(locked);
            }
            return pixels;
        }

        private static Bitmap WriteBitmap(Texture2D tex, PixelFormat pixelFormat)
        {
            int w = tex.width;
            int h = tex.height;
            Color32[] pixels = tex.GetPixels32();
            Bitmap bitmap = new Bitmap(w, h, PixelFormat.Format32bppArgb);
            BitmapData locked = bitmap.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
            byte[] row = new byte[w * 4];
            bool alpha = pixelFormat == PixelFormat.Format32bppArgb;
            try
            {
                for (int y = 0; y < h; y++)
                {
                    int src = (h - 1 - y) * w;
                    for (int x = 0; x < w; x++)
                    {
                        Color32 c = pixels[src + x];
                        row[x * 4] = c.b;
                        row[x * 4 + 1] = c.g;
                        row[x * 4 + 2] = c.r;
                        row[x * 4 + 3] = alpha ? c.a : (byte)255;
                    }
                    Marshal.Copy(row, 0, IntPtr.Add(locked.Scan0, y * locked.Stride), row.Length);
                }
            }
            finally
            {
                bitmap.UnlockBits(locked);
            }
            if (alpha)
            {
                return bitmap;
            }
            using (bitmap)
            {
                return bitmap.Clone(new Rectangle(0, 0, w, h), pixelFormat);
            }
        }
    }
}
