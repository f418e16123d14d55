/*
 * An immutable entry for a button list, holding a normal and a hover icon, the title that
 * ButtonList displays, and the export target it stands for.
 */
using Air.UI.Controls.Enums;

namespace Air.UI.Controls.DataModels
{
    public class ButtonItem
    {
        public ButtonItem(string icon, string hoverIcon, string title, ExportButtonsEnum buttonType)
        {
            Icon = icon;
            HoverIcon = hoverIcon;
            Title = title;
            ButtonType = buttonType;
        }

        public string Icon { get; }

        public string HoverIcon { get; }

        public string Title { get; }

        public ExportButtonsEnum ButtonType { get; }
    }
}
