// Stand-in for MediaInfoDotNet's MediaFile: the streams of a media file. This stand-in reads picture
// files only: one image stream with the picture's size; any other file (or none) has no streams.
using System;
using System.Collections.Generic;
using System.IO;

namespace MediaInfoDotNet
{
    public class MediaFile
    {
        public MediaFile(string filePath)
        {
            try
            {
                using (FileStream stream = File.OpenRead(filePath))
                using (System.Drawing.Image picture = System.Drawing.Image.FromStream(stream, false, false))
                {
                    Image.Add(new ImageStream(picture.Width, picture.Height));
                }
            }
            catch (Exception ex) when (ex is IOException || ex is ArgumentException || ex is UnauthorizedAccessException || ex is OutOfMemoryException)
            {
                // Not a picture the framework can read (System.Drawing reports some as out of memory).
            }
        }

        public bool HasStreams => Image.Count > 0;

        public IList<ImageStream> Image { get; } = new List<ImageStream>();
    }

    public class ImageStream
    {
        public ImageStream(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; }

        public int Height { get; }
    }
}
