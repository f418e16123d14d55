/*
 * Hands out three embedded WAV sounds as streams, each found in the assembly's manifest by a
 * resource name built from its key.
 */
using System.IO;

namespace Common.Settings.Properties
{
    /// <summary>
    /// The program's sounds, embedded beside this file.
    /// </summary>
    internal static class Resources
    {
        internal static UnmanagedMemoryStream Attention => Get("Attention");

        internal static UnmanagedMemoryStream Complete => Get("Complete");

        internal static UnmanagedMemoryStream Drop => Get("Drop");

        private static UnmanagedMemoryStream Get(string name)
        {
            // Every property read opens a new stream. A resource that is not found gives null, and
            // the cast passes that null on.
            return (UnmanagedMemoryStream)typeof(Resources).Assembly.GetManifestResourceStream($"Common.Settings.Properties.{name}.wav");
        }
    }
}
