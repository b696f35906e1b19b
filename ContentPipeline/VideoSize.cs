/*
 * Placeholder video content for the Video stand-in (stubs/Video.cs): a .video source file holds
 * a width and a height, which the stand-in's reader turns into a blank frame of that size.
 */
using System.IO;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Serialization.Compiler;

namespace Gauntlet.ContentPipeline
{
    public class VideoSizeContent
    {
        public int Width, Height;
    }

    [ContentImporter(".video", DisplayName = "Video size", DefaultProcessor = "PassThroughProcessor")]
    public class VideoSizeImporter : ContentImporter<VideoSizeContent>
    {
        public override VideoSizeContent Import(string filename, ContentImporterContext context)
        {
            string[] size = File.ReadAllText(filename).Split(' ');
            return new VideoSizeContent { Width = int.Parse(size[0]), Height = int.Parse(size[1]) };
        }
    }

    [ContentTypeWriter]
    public class VideoSizeWriter : ContentTypeWriter<VideoSizeContent>
    {
        protected override void Write(ContentWriter output, VideoSizeContent value)
        {
            output.Write(value.Width);
            output.Write(value.Height);
        }

        public override string GetRuntimeReader(TargetPlatform targetPlatform)
        {
            return "Gauntlet.VideoReader, Gauntlet";
        }
    }
}
