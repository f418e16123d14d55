/*
 * Plain data holders: one image's file name and one preset's path.
 */
namespace Common.Infrastructure.DataModels
{
    public class ImageInfo
    {
        public string FileName { get; set; }
    }

    public class PresetInfo
    {
        public string Path { get; set; }
    }
}
