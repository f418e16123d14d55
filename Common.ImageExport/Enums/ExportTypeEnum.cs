/*
 * Kinds of export that Exporter tracks and passes through CheckExportType.
 */
namespace Common.ImageExport.Enums
{
    public enum ExportTypeEnum
    {
        File,
        Facebook,
        Twitter,
        Restore,
        RestoreAndShare
    }
}
