/*
 * Checks that SampleImagesModel gives exactly one sample path, in a SampleImages folder under the
 * application's base directory, and that the file exists.
 */
using System;
using System.IO;
using System.Linq;
using Common.ImageLoader.Models;
using Xunit;

namespace Air.Tests
{
    public class ImageLoaderTests
    {
        [Fact]
        public void SampleComesFromTheShippedFolder()
        {
            // Single throws unless exactly one path comes back.
            string sample = new SampleImagesModel().LoadSampleImage().Single();

            Assert.Equal(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SampleImages"), Path.GetDirectoryName(sample));
            Assert.True(File.Exists(sample));
        }
    }
}
