using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Air.UI.Controls
{
    /// <summary>
    /// Shows ButtonItems; choosing one hands the selection to Command, and the list is ready for
    /// the next choice.
    /// </summary>
    public class ButtonList : ListBox
    {
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register(nameof(Command), typeof(ICommand), typeof(ButtonList));

        public ButtonList()
        {
            DisplayMemberPath = nameof(DataModels.ButtonItem.Title);
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            if (e.AddedItems.Count > 0)
            {
                Command?.Execute(e);
                SelectedItem = null;
            }
        }
    }
}
