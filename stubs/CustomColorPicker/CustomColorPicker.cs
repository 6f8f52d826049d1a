// Stand-in for the outside CustomColorPicker control, which no package registry serves. It is a
// plain drop-down of the named WPF colours that raises SelectedColorChanged when the user picks one.
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Media;

namespace DropDownCustomColorPicker
{
    public class CustomColorPicker : UserControl
    {
        private readonly ComboBox _colours = new ComboBox { MinWidth = 110 };
        private Color _selectedColor;

        public event Action<Color> SelectedColorChanged;

        public CustomColorPicker()
        {
            foreach (PropertyInfo named in typeof(Colors).GetProperties(BindingFlags.Public | BindingFlags.Static))
            {
                Color colour = (Color)named.GetValue(null, null);
                _colours.Items.Add(new ComboBoxItem { Content = named.Name, Tag = colour, Background = new SolidColorBrush(colour) });
            }
            _colours.SelectionChanged += OnSelectionChanged;
            Content = _colours;
        }

        public Color SelectedColor
        {
            get { return _selectedColor; }
            set
            {
                // The field is set first, so selecting the matching item raises no event.
                _selectedColor = value;
                _colours.SelectedItem = _colours.Items.Cast<ComboBoxItem>().FirstOrDefault(item => (Color)item.Tag == value);
            }
        }

        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBoxItem item = _colours.SelectedItem as ComboBoxItem;
            if (item == null || (Color)item.Tag == _selectedColor)
                return;
            _selectedColor = (Color)item.Tag;
            if (SelectedColorChanged != null)
                SelectedColorChanged(_selectedColor);
        }
    }
}
