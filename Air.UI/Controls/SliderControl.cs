/*
 * Wraps a 0–1 Slider whose value is bound to this control's Value, which itself binds two-way by
 * default. A mouse or key press on the slider sets _isActive, and from then on every slider change
 * runs ValueChangedCommand. DeactivateSlider clears the flag, so values that a binding pushes in
 * later move the thumb without running the command.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Air.UI.Controls
{
    /// <summary>
    /// A value from 0 to 1. A change that the user makes runs ValueChangedCommand; a change
    /// that a binding makes after DeactivateSlider does not.
    /// </summary>
    public class SliderControl : UserControl
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(nameof(Value), typeof(double), typeof(SliderControl),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty ValueChangedCommandProperty = DependencyProperty.Register(nameof(ValueChangedCommand), typeof(ICommand), typeof(SliderControl));

        /// <summary>
        /// Once set, this stays true across moves until DeactivateSlider clears it; nothing else
        /// resets it.
        /// </summary>
        private bool _isActive;

        public SliderControl()
        {
            var slider = new Slider { Minimum = 0, Maximum = 1, IsMoveToPointEnabled = true };
            slider.SetBinding(RangeBase.ValueProperty, new System.Windows.Data.Binding(nameof(Value)) { Source = this });
            // Preview events come before the slider moves, so the flag is already set when the
            // ValueChanged from that same press arrives.
            slider.PreviewMouseDown += (sender, args) => _isActive = true;
            slider.PreviewKeyDown += (sender, args) => _isActive = true;
            slider.ValueChanged += (sender, args) =>
            {
                // The bound value is set first, so the command reads the new one.
                Value = args.NewValue;
                if (_isActive)
                {
                    // The command gets a null parameter, so handlers must read Value for the new
                    // position.
                    ValueChangedCommand?.Execute(null);
                }
            };
            Content = slider;
        }

        public double Value
        {
            get => (double)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public ICommand ValueChangedCommand
        {
            get => (ICommand)GetValue(ValueChangedCommandProperty);
            set => SetValue(ValueChangedCommandProperty, value);
        }

        public void DeactivateSlider()
        {
            _isActive = false;
        }
    }
}
