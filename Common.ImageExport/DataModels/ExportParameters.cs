using Common.Core.Enums;

namespace Common.ImageExport.DataModels
{
    /// <summary>
    /// What the export dialog asks for.
    /// </summary>
    public class ExportParameters
    {
        public string Folder { get; set; }

        /// <summary>
        /// The format to write; null keeps each picture's own.
        /// </summary>
        public ExportFileTypeEnum? FileType { get; set; }

        public int Quality { get; set; } = 100;

        /// <summary>
        /// The longest side in pixels; 0 keeps the original size.
        /// </summary>
        public int LongSide { get; set; }
    }
}
