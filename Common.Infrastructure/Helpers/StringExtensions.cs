/*
 * Extension form of ImageFileTypes.IsRaw, so an extension string can be tested directly.
 */
namespace Common.Infrastructure.Helpers
{
    public static class StringExtensions
    {
        public static bool IsRaw(this string extension)
        {
            return ImageFileTypes.IsRaw(extension);
        }
    }
}
