using Microsoft.Win32;

namespace BelviLix.Plugins.Application
{
    /// <summary>
    /// The hand-over from the product selection program: the user picks the product file it wrote.
    /// </summary>
    internal static class ProductFile
    {
        /// <summary>
        /// Returns the picked file's path, or null when the dialog is cancelled.
        /// </summary>
        public static string Pick(string title)
        {
            OpenFileDialog dialog = new OpenFileDialog { Title = title, Filter = "Product files (*.xml)|*.xml|All files (*.*)|*.*" };
            return dialog.ShowDialog() == true ? dialog.FileName : null;
        }
    }
}
