using System.IO;

namespace Air.UI.Controls.StyleSelector.ViewModels
{
    /// <summary>
    /// A style file of the user's collection.
    /// </summary>
    public class StyleViewModel
    {
        public StyleViewModel(string path)
        {
            Preset = path;
            OriginalName = Path.GetFileNameWithoutExtension(path);
        }

        public string Preset { get; }

        public string OriginalName { get; }
    }
}
