/*
 * Runs an exiftool.exe that sits in the application's base folder as a hidden child process, with
 * a command line built for each operation. Open returns standard output followed by standard
 * error, and callers treat any "Error" in that text as failure. CopyExifData copies tags from one
 * file into another and can then remove the tool's backup through DeleteOriginal, while
 * GetTagValue reads a single tag and strips its label. Open keeps the running process and both
 * output buffers in instance fields that its two reader threads share.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;

namespace Common.ImageExport
{
    ///<summary>
    /// Get image meta information
    ///</summary>
    public class ExifToolWrapper
    {
        /// <summary>
        /// Both buffers are filled by the reader threads and cleared at the start of each Open.
        /// </summary>
        private string _stdOut;
        private string _stdErr;
        private ProcessStartInfo _psi;
        private Process _activeProcess;

        public const string CameraMakerTagName = "Make";
        public const string CameraModelTagName = "Model";

        private readonly string _exiftoolPath;

        public ExifToolWrapper()
        {
            // The path is fixed when the object is built, and CheckToolExists tests this same
            // path.
            _exiftoolPath = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory,
                "exiftool.exe");
        }

        public bool CheckToolExists()
        {
            return File.Exists(_exiftoolPath);
        }

        public bool CopyExifData(string sourceFile, string targetFile, bool needToDeleteOriginal, bool isRaw = false)
        {
            StringBuilder cmdparams = new StringBuilder();

            cmdparams.Append("-tagsfromfile ");
            // Tags go into the EXIF group with the embedded thumbnail left out, and for raw
            // sources the three resolution tags are left out as well.
            cmdparams.Append(isRaw
                ? '\"' + sourceFile + '\"' + " \"-all:all>exif:all\" --ThumbnailImage --XResolution --YResolution --ResolutionUnit"
                : '\"' + sourceFile + '\"' + " \"-all:all>exif:all\" --ThumbnailImage");
            // Orientation is written as 1 in numeric form (-n) no matter what the source held.
            cmdparams.Append(" -exif:Orientation=1 -n ");
            cmdparams.Append('\"' + targetFile + '\"');
            
            string result = Open(cmdparams.ToString());

            // A failed start is also caught here, because Open returns "Error" when the tool
            // cannot run; the backup is then left in place.
            if (result.Contains("Error"))
            {
                return false;
            }

            // -delete_original! removes the "_original" backup that exiftool leaves beside a file
            // it rewrites.
            return needToDeleteOriginal ? DeleteOriginal(targetFile) : true;
        }

        public bool CopyExifDataFromFile(string exifFilePath, string targetImage)
        {
            if (!File.Exists(exifFilePath))
            {
                return false;
            }

            // The metadata file is deleted whatever the outcome of the copy.
            bool status = CopyExifData(exifFilePath, targetImage, true);
            File.Delete(exifFilePath);
            return status;
        }

        public bool DeleteOriginal(string targetImage)
        {
            StringBuilder cmdparams = new StringBuilder();

            cmdparams.Append("-delete_original! ");
            cmdparams.Append('\"' + targetImage + '\"');

            string result = Open(cmdparams.ToString());

            if (result.Contains("Error"))
            {
                return false;
            }

            return true;
        }

        public string GetTagValue(string path, string tagName)
        {
            // -S prints "Tag: value" and -f prints "-" for a missing tag, so for tag "Make" an
            // output of "Make: X" gives "X" after skipping 4 + 2 characters.
            string execString = "-f -S -" + tagName + " " + "\"" + path + "\"";
            string value = Open(execString);

            // Output shorter than the label plus ": " yields an empty string.
            if (value.Length < (tagName.Length + 2))
            {
                return string.Empty;
            }
            else
            {
                return value.Substring(tagName.Length + 2, value.Length - tagName.Length - 2).Trim();
            }
        }

        private void Thread_ReadStandardError()
        {
            // A failed read leaves the buffer empty, as Open set it.
            try
            {
                if (_activeProcess != null)
                {
                    _stdErr = _activeProcess.StandardError.ReadToEnd();
                }
            }
            catch
            {

            }
        }

        private void Thread_ReadStandardOut()
        {
            try
            {
                if (_activeProcess != null)
                {
                    _stdOut = _activeProcess.StandardOutput.ReadToEnd();
                }
            }
            catch
            {

            }
        }

        private string Open(string arguments)
        {
            _psi = new ProcessStartInfo(_exiftoolPath, arguments);
            _psi.CreateNoWindow = true;
            _psi.UseShellExecute = false;
            _psi.RedirectStandardOutput = true;
            _psi.RedirectStandardError = true;
            _stdOut = _stdErr = string.Empty;

            try
            {
                // Both pipes are drained on their own threads so that neither can fill up and
                // stall the tool while WaitForExit waits.
                Thread stdErrTh = new Thread(new ThreadStart(Thread_ReadStandardError));
                Thread stdOutTh = new Thread(new ThreadStart(Thread_ReadStandardOut));

                _activeProcess = Process.Start(_psi);

                // Both redirect flags are set just above, so both readers start.
                if (_psi.RedirectStandardError)
                {
                    stdErrTh.Start();
                }

                if (_psi.RedirectStandardOutput)
                {
                    stdOutTh.Start();
                }

                // The readers are joined after the exit so that both buffers hold the complete
                // output before Close.
                _activeProcess.WaitForExit();
                stdErrTh.Join();
                stdOutTh.Join();
                _activeProcess.Close();
            }
            catch
            {
                // A tool that cannot be started is an error to the callers, not an empty answer.
                _stdErr = "Error";
            }

            return _stdOut + _stdErr;
        }
    }
}
