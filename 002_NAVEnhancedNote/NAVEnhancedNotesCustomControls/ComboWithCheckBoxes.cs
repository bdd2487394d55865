using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace Controls
{
    /// <summary>
    /// The Send To box: a drop-down of Nodes, each with a check box bound to its IsSelected and
    /// labelled with its Title; the closed box shows the ticked titles.
    /// </summary>
    public class ComboWithCheckBoxes : ComboBox
    {
        public ComboWithCheckBoxes()
        {
            IsEditable = true;
            IsReadOnly = true;

            FrameworkElementFactory checkBox = new FrameworkElementFactory(typeof(CheckBox));
            checkBox.SetBinding(ToggleButton.IsCheckedProperty, new Binding("IsSelected"));
            checkBox.SetBinding(ContentControl.ContentProperty, new Binding("Title"));
            checkBox.AddHandler(ToggleButton.ClickEvent, new RoutedEventHandler(CheckBox_Click));
            ItemTemplate = new DataTemplate { VisualTree = checkBox };
        }

        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            ShowTickedTitles();
        }

        protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            base.OnItemsSourceChanged(oldValue, newValue);
            ShowTickedTitles();
        }

        /// <summary>
        /// Picking an entry is not a choice here: the selection is dropped again so that the box
        /// keeps showing the ticked titles.
        /// </summary>
        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            if (SelectedIndex != -1)
            {
                SelectedIndex = -1;
            }
            ShowTickedTitles();
        }

        protected override void OnDropDownClosed(EventArgs e)
        {
            base.OnDropDownClosed(e);
            ShowTickedTitles();
        }

        /// <summary>
        /// The list's ToString gives its ticked titles, comma-separated.
        /// </summary>
        private void ShowTickedTitles()
        {
            Text = ItemsSource == null ? "" : ItemsSource.ToString();
        }
    }
}
