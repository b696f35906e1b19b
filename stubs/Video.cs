/*
 * Stand-in for XNA's Video and VideoPlayer (MonoGame's throw NotImplementedException on DesktopGL,
 * and nothing here decodes video): a video is one blank white frame of its size, read from the
 * placeholder content that ContentPipeline's VideoSizeWriter writes; the player shows that frame.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Gauntlet
{
    public class Video
    {
        internal Texture2D Frame;
    }

    public class VideoPlayer : IDisposable
    {
        private Video video;

        public bool IsLooped { get; set; }

        public void Play(Video video)
        {
            this.video = video;
        }

        public Texture2D GetTexture()
        {
            return video.Frame;
        }

        public void Dispose()
        {
        }
    }

    public class VideoReader : ContentTypeReader<Video>
    {
        protected override Video Read(ContentReader input, Video existing)
        {
            GraphicsDevice device = ((IGraphicsDeviceService)input.ContentManager.ServiceProvider.GetService(typeof(IGraphicsDeviceService))).GraphicsDevice;
            int width = input.ReadInt32(), height = input.ReadInt32();
            Video video = new Video { Frame = new Texture2D(device, width, height) };
            Color[] blank = new Color[width * height];
            Array.Fill(blank, Color.White);
            video.Frame.SetData(blank);
            return video;
        }
    }
}
