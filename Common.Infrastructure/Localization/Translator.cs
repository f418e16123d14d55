namespace Common.Localization
{
    /// <summary>
    /// The program ships its default language only, so every text comes back as it is.
    /// </summary>
    public class Translator
    {
        public static Translator Instance { get; } = new Translator();

        public bool IsDefaultCulture => true;
    }

    public static class TranslationExtensions
    {
        public static string Translate(this string text)
        {
            return text;
        }
    }
}
