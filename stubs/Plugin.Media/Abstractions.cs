// Stand-in for the Xam.Plugin.Media package: the options the app sets and the file it gets back.
using System;
using System.IO;

namespace Plugin.Media.Abstractions
{
    public class PickMediaOptions
    {
        public int CompressionQuality { get; set; } = 100;
    }

    public class StoreCameraMediaOptions
    {
        public int CompressionQuality { get; set; } = 100;
    }

    public class MediaFile : IDisposable
    {
        public MediaFile(string path)
        {
            Path = path;
        }

        public string Path { get; }

        public Stream GetStream()
        {
            return File.OpenRead(Path);
        }

        // Each GetStream opens its own stream, which its caller disposes; the file holds nothing open.
        public void Dispose()
        {
        }
    }
}
