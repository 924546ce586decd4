/*
 * Pairs a file name with its content stream; disposing the pair disposes the stream when one is
 * set.
 */
namespace Kit.Helpers
{
    using System;
    using System.IO;

    public class FileNameStream : IDisposable
    {
        public string FileName { get; set; }

        public Stream Stream { get; set; }

        public void Dispose()
        {
            if(Stream != null) Stream.Dispose();
        }
    }
}
