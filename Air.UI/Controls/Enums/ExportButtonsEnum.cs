/*
 * Names the export targets that a ButtonItem can stand for.
 */
namespace Air.UI.Controls.Enums
{
    public enum ExportButtonsEnum
    {
        Export,
        Facebook,
        Twitter
    }
}
