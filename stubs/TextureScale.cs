// Small working replacement of TextureScale (a bilinear texture resize), not served by any
// registry; written from its callers (ProfileManager.ChooseProfilePicture / CapturePhoto).
using UnityEngine;

public class TextureScale
{
    // Resizes tex in place to newWidth x newHeight, each new pixel blending the four source
    // pixels around its position; the texture is applied afterwards.
    public static void Bilinear(Texture2D tex, int newWidth, int newHeight)
    {
        Color[] src = tex.GetPixels();
        int w = tex.width;
        int h = tex.height;
        Color[] dst = new Color[newWidth * newHeight];
        float ratioX = newWidth > 1 ? (float)(w - 1) / (newWidth - 1) : 0f;
        float ratioY = newHeight > 1 ? (float)(h - 1) / (newHeight - 1) : 0f;
        for (int y = 0; y < newHeight; y++)
        {
            float fy = y * ratioY;
            int y0 = (int)fy;
            int y1 = y0 + 1 < h ? y0 + 1 : y0;
            float ty = fy - y0;
            for (int x = 0; x < newWidth; x++)
            {
                float fx = x * ratioX;
                int x0 = (int)fx;
                int x1 = x0 + 1 < w ? x0 + 1 : x0;
                float tx = fx - x0;
                Color top = Mix(src[y0 * w + x0], src[y0 * w + x1], tx);
                Color bottom = Mix(src[y1 * w + x0], src[y1 * w + x1], tx);
                dst[y * newWidth + x] = Mix(top, bottom, ty);
            }
        }
        tex.Reinitialize(newWidth, newHeight);
        tex.SetPixels(dst);
        tex.Apply();
    }

    private static Color Mix(Color a, Color b, float t)
    {
        return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
    }
}
