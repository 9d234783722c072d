// A small replacement of the UniGif plug-in, not its code: only the members that the program calls.
// DecodeFromGifAsThread decodes the frames of a GIF with SixLabors.ImageSharp off the main thread, then,
// on the main thread (UnityEngine.Player.Post, the next frame), makes one Texture2D per frame at the
// GIF's size and calls back with the frames, the loop count (0: for ever) and the size. Bytes that are
// not a GIF call back with a null list.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using UnityEngine;

namespace UniGif
{
    public class GifTexture
    {
        public Texture2D m_texture2d;

        public GifTexture(Texture2D texture2d) { m_texture2d = texture2d; }

        public static void DecodeFromGifAsThread(byte[] bytes, Action<List<GifTexture>, int, int, int> callback)
        {
            Task.Run(() =>
            {
                try
                {
                    if (bytes == null || bytes.Length < 6 || bytes[0] != 'G' || bytes[1] != 'I' || bytes[2] != 'F') throw new FormatException("not a GIF");
                    using var image = Image.Load<Rgba32>(bytes);
                    int w = image.Width, h = image.Height, loops = image.Metadata.GetGifMetadata().RepeatCount;
                    var frames = new List<Color32[]>();
                    for (int i = 0; i < image.Frames.Count; i++)
                    {
                        var frame = image.Frames[i];
                        var px = new Color32[w * h];
                        for (int y = 0; y < h; y++)
                            for (int x = 0; x < w; x++)
                            {
                                var p = frame[x, y];
                                px[(h - 1 - y) * w + x] = new Color32(p.R, p.G, p.B, p.A); // Unity's rows go bottom up
                            }
                        frames.Add(px);
                    }
                    Player.Post(() =>
                    {
                        var list = new List<GifTexture>();
                        foreach (var px in frames)
                        {
                            var tex = new Texture2D(w, h, TextureFormat.ARGB32, false);
                            tex.SetPixels32(px);
                            tex.Apply();
                            list.Add(new GifTexture(tex));
                        }
                        callback?.Invoke(list, loops, w, h);
                    });
                }
                catch (Exception e)
                {
                    Player.Post(() =>
                    {
                        Debug.LogWarning("UniGif: cannot decode the GIF: " + e.Message);
                        callback?.Invoke(null, 0, 0, 0);
                    });
                }
            });
        }
    }
}
