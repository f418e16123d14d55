/*
 * Exercises the update helpers from a console. It prints the running and published versions and
 * stops when no published version comes back; otherwise it compares the two, shows the description
 * and starts the download. The main thread then blocks on a ManualResetEvent until the finish
 * callback sets it.
 */
using System;
using System.Threading;
using Common.Update.Helpers;

namespace UpdateCheck
{
    /// <summary>
    /// Checks the update host for a newer version and downloads its installer.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            var versionHelper = new VersionHelper();
            var requestHelper = new HttpRequestHelper();
            string actual = requestHelper.GetActualVersion();
            Console.WriteLine($"Running version: {versionHelper.GetApplicationVersion()}");
            Console.WriteLine($"Actual version: {actual}");
            if (string.IsNullOrEmpty(actual))
            {
                return;
            }
            Console.WriteLine($"Newer: {versionHelper.IsVersionActual(actual)}");
            Console.WriteLine($"Description: {requestHelper.GetUpdateDescription()}");

            var finished = new ManualResetEvent(false);
            // All three callbacks are set before DownloadApplicationAsync is called, so none of
            // its reports can arrive before a handler exists.
            requestHelper.LoadingStarted = size => Console.WriteLine($"Downloading {size} MB");
            requestHelper.ProgressChanged = progress => Console.WriteLine($"{progress} MB");
            requestHelper.LoadingFinished = isLoaded =>
            {
                Console.WriteLine(isLoaded ? $"Downloaded to {requestHelper.GetDownloadPath()}" : "Download failed");
                finished.Set();
            };
            requestHelper.DownloadApplicationAsync();
            // Without this wait, Main would return and the process would end before the download
            // finished. If LoadingFinished is never called, it waits forever.
            finished.WaitOne();
        }
    }
}
