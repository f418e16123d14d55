/*
 * Makes small JPEGs in the temp folder and tags one with the exiftool command-line tool. It then
 * checks that ExifToolWrapper reads the make and model back and copies them to an untagged file.
 */
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Common.ImageExport;
using Xunit;

namespace Air.Tests
{
    public class ExportTests
    {
        private static string MakeJpeg(string name, string exifArguments)
        {
            string path = Path.Combine(Path.GetTempPath(), name);
            using (var bitmap = new Bitmap(16, 16))
            {
                bitmap.Save(path, ImageFormat.Jpeg);
            }
            if (exifArguments != null)
            {
                // exiftool must be on the PATH. -overwrite_original writes the tags into the file
                // itself without leaving a backup copy, and WaitForExit ensures the tags are there
                // before the file is read.
                Process.Start(new ProcessStartInfo("exiftool", exifArguments + " -overwrite_original \"" + path + "\"") { UseShellExecute = false }).WaitForExit();
            }
            return path;
        }

        [Fact]
        public void ExifToolReadsAndCopiesCameraTags()
        {
            var exifTool = new ExifToolWrapper();
            Assert.True(exifTool.CheckToolExists());
            // In exiftool, # after a tag name makes it take the number as the stored value, not as
            // a printed label.
            string source = MakeJpeg("source.jpg", "-Make=Canon \"-Model=Canon EOS 5D\" -Orientation#=6");
            string target = MakeJpeg("target.jpg", null);

            Assert.Equal("Canon", exifTool.GetTagValue(source, ExifToolWrapper.CameraMakerTagName));
            Assert.Equal("Canon EOS 5D", exifTool.GetTagValue(source, ExifToolWrapper.CameraModelTagName));

            Assert.True(exifTool.CopyExifData(source, target, true));
            Assert.Equal("Canon EOS 5D", exifTool.GetTagValue(target, ExifToolWrapper.CameraModelTagName));
            // The source's orientation is expected not to arrive: after the copy, the target must
            // read Horizontal (normal).
            Assert.Equal("Horizontal (normal)", exifTool.GetTagValue(target, "Orientation"));
            // No exiftool backup, named with _original, may be left beside the target after the
            // copy.
            Assert.False(File.Exists(target + "_original"));
        }
    }
}
