using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace BelviLix.Plugins.Application.Views
{
    /// <summary>
    /// Builds the plain dialogs of the plug-in: labelled choices bound to a view model, with OK and
    /// Cancel.
    /// </summary>
    internal static class DialogBuilder
    {
        /// <summary>
        /// Adds a label and a combo box whose selected item is bound two-way to source.path.
        /// </summary>
        public static void AddChoice(Panel panel, string label, IEnumerable items, string displayMember, object source, string path)
        {
            panel.Children.Add(new Label { Content = label });
            var choice = new ComboBox { ItemsSource = items, DisplayMemberPath = displayMember };
            choice.SetBinding(ComboBox.SelectedItemProperty, new Binding(path) { Source = source, Mode = BindingMode.TwoWay });
            panel.Children.Add(choice);
        }

        /// <summary>
        /// Adds OK and Cancel to the panel and makes it the window's content; OK runs onOk and
        /// closes the window with DialogResult true.
        /// </summary>
        public static void Complete(Window window, string title, Panel panel, Action onOk)
        {
            var ok = new Button { Content = "OK", IsDefault = true, Margin = new Thickness(0, 8, 0, 0) };
            ok.Click += (sender, e) => { onOk(); window.DialogResult = true; };
            panel.Children.Add(ok);
            panel.Children.Add(new Button { Content = "Cancel", IsCancel = true });
            panel.Margin = new Thickness(8);
            window.Title = title;
            window.Content = panel;
            window.SizeToContent = SizeToContent.WidthAndHeight;
            window.MinWidth = 320;
        }
    }
}
