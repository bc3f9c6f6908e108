// Stand-in for the Unity engine (Texture2D, Sprite): textures hold real RGBA pixels (row 0 is the
// bottom row, as in Unity); LoadImage decodes PNG/JPEG and EncodeToJPG encodes through SkiaSharp.
using System;
using System.Runtime.InteropServices;
using SkiaSharp;

namespace UnityEngine
{
    public class Texture2D : Object
    {
        private int w;
        private int h;
        private Color32[] pixels;

        public Texture2D(int width, int height)
        {
            Resize(width, height);
        }

        private void Resize(int width, int height)
        {
            w = width;
            h = height;
            pixels = new Color32[width * height];
        }

        public int width
        {
            get { return w; }
        }

        public int height
        {
            get { return h; }
        }

        public Color32[] GetPixels32()
        {
            return (Color32[])pixels.Clone();
        }

        public void SetPixels32(Color32[] colors)
        {
            if (colors == null || colors.Length != pixels.Length)
            {
                throw new ArgumentException("SetPixels32 called with invalid number of pixels in the array");
            }
            Array.Copy(colors, pixels, pixels.Length);
        }

        // Uploading to the GPU has nothing to do here: the pixels are already the texture.
        public void Apply(bool updateMipmaps)
        {
        }

        // Replaces the contents with the decoded image, resizing the texture to it.
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length == 0)
            {
                return false;
            }
            SKImageInfo bounds = SKBitmap.DecodeBounds(data);
            if (bounds.Width <= 0 || bounds.Height <= 0)
            {
                return false;
            }
            SKImageInfo info = new SKImageInfo(bounds.Width, bounds.Height, SKColorType.Rgba8888, SKAlphaType.Unpremul);
            using (SKBitmap bitmap = SKBitmap.Decode(data, info))
            {
                if (bitmap == null)
                {
                    return false;
                }
                byte[] bytes = bitmap.Bytes;
                int rowBytes = bitmap.RowBytes;
                Resize(info.Width, info.Height);
                for (int row = 0; row < h; row++)
                {
                    int source = row * rowBytes;
                    int target = (h - 1 - row) * w;
                    for (int x = 0; x < w; x++)
                    {
                        int i = source + x * 4;
                        pixels[target + x] = new Color32(bytes[i], bytes[i + 1], bytes[i + 2], bytes[i + 3]);
                    }
                }
            }
            return true;
        }

        public byte[] EncodeToJPG(int quality)
        {
            SKImageInfo info = new SKImageInfo(w, h, SKColorType.Rgba8888, SKAlphaType.Unpremul);
            using (SKBitmap bitmap = new SKBitmap(info))
            {
                byte[] bytes = new byte[w * h * 4];
                for (int row = 0; row < h; row++)
                {
                    int source = (h - 1 - row) * w;
                    for (int x = 0; x < w; x++)
                    {
                        Color32 c = pixels[source + x];
                        int i = (row * w + x) * 4;
                        bytes[i] = c.r;
                        bytes[i + 1] = c.g;
                        bytes[i + 2] = c.b;
                        bytes[i + 3] = c.a;
                    }
                }
                IntPtr target = bitmap.GetPixels();
                for (int row = 0; row < h; row++)
                {
                    Marshal.Copy(bytes, row * w * 4, target + row * bitmap.RowBytes, w * 4);
                }
                using (SKData encoded = bitmap.Encode(SKEncodedImageFormat.Jpeg, Mathf.Clamp(quality, 1, 100)))
                {
                    return encoded.ToArray();
                }
            }
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        /// <summary>
        /// The pivot argument is ignored here and the sprite keeps no pivot, unlike Unity, which
        /// stores it in Sprite.pivot.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            Sprite sprite = new Sprite();
            sprite.texture = texture;
            sprite.rect = rect;
            sprite.name = texture.name;
            return sprite;
        }
    }
}
