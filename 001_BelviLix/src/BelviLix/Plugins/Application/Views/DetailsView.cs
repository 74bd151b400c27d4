using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace BelviLix.Plugins.Application.Views
{
    /// <summary>
    /// The product and room views: a window listing the simple properties of an item.
    /// </summary>
    public static class DetailsView
    {
        /// <summary>
        /// Lists the properties of item, then of each of details; shows nothingText instead when
        /// item is null.
        /// </summary>
        public static void Show(string title, object item, string nothingText, params object[] details)
        {
            if (item == null)
            {
                MessageBox.Show(nothingText, title);
                return;
            }

            var lines = new[] { item }.Concat(details).SelectMany(shown => shown.GetType().GetProperties()
                .Where(p => p.PropertyType.IsPrimitive || p.PropertyType == typeof(string) || p.PropertyType.IsEnum)
                .Select(p => p.Name + ": " + p.GetValue(shown)));
            var text = new TextBox { Text = string.Join("\n", lines), IsReadOnly = true, Margin = new Thickness(8) };
            new Window { Title = title, Content = text, Width = 400, Height = 300 }.ShowDialog();
        }
    }
}
