// Stand-in for the Unity engine's Texture, Texture2D and Sprite (UnityEngine): textures keep a width x height array
// of pixels in memory (row 0 at the bottom, as Unity); a sprite is a rectangle of a texture.
using System;

namespace UnityEngine
{
    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        Color32[] m_Pixels = new Color32[0];

        Texture2D() { }
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            m_Pixels = new Color32[width * height];
        }

        public Color32[] GetPixels32() => (Color32[])m_Pixels.Clone();

        public void SetPixels32(Color32[] colors)
        {
            if (colors.Length != m_Pixels.Length) throw new ArgumentException("Array size must be at least width*height");
            Array.Copy(colors, m_Pixels, colors.Length);
        }

        public void SetPixels32(int x, int y, int blockWidth, int blockHeight, Color32[] colors)
        {
            if (colors.Length < blockWidth * blockHeight) throw new ArgumentException("Array size must be at least blockWidth*blockHeight");
            for (int row = 0; row < blockHeight; row++)
                for (int col = 0; col < blockWidth; col++)
                {
                    int px = x + col, py = y + row;
                    if (px < 0 || py < 0 || px >= width || py >= height) continue;
                    m_Pixels[py * width + px] = colors[row * blockWidth + col];
                }
        }

        public void SetPixels(Color[] colors)
        {
            if (colors.Length != m_Pixels.Length) throw new ArgumentException("Array size must be at least width*height");
            for (int i = 0; i < colors.Length; i++) m_Pixels[i] = colors[i];
        }

        /// <summary>
        /// Does nothing here, as the pixels live only in memory; Unity uploads the changed pixels
        /// to the GPU.
        /// </summary>
        public void Apply() { }
    }

    public class Sprite : Object
    {
        Sprite() { }

        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        /// <summary>
        /// Pivot and pixelsPerUnit are ignored here; Unity's Sprite keeps both.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) =>
            new Sprite { texture = texture, rect = rect };
    }
}
