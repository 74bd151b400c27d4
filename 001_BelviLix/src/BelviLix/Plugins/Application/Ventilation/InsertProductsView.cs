/*
 * Builds a dialog of combo boxes bound two-way to the view model's selections, so each choice
 * updates the view model at once; only OK runs Apply to write the choice into the product.
 */
using System.Windows;
using System.Windows.Controls;
using BelviLix.Plugins.Application.ViewModels;
using BelviLix.Plugins.Application.Views;

namespace BelviLix.Plugins.Application.Ventilation
{
    /// <summary>
    /// Dialog choosing the variant and systems of the product to insert; OK writes the choice into
    /// the product.
    /// </summary>
    public class InsertProductsView : Window
    {
        public InsertProductsView(InsertProductsViewModel viewModel)
        {
            var panel = new StackPanel();
            DialogBuilder.AddChoice(panel, "Variant", viewModel.AirDevice.Variants, "UserCode", viewModel, nameof(viewModel.SelectedVariant));
            if (viewModel.SelectSystems)
            {
                DialogBuilder.AddChoice(panel, "Ventilation system", viewModel.VentilationSystems, "Name", viewModel, nameof(viewModel.SelectedSystem));
                // The cooling and heating boxes draw on the same list, so one system can be chosen
                // for both.
                if (viewModel.IsClimateBeam)
                {
                    DialogBuilder.AddChoice(panel, "Cooling system", viewModel.CoolingAndHeatingSystems, "Name", viewModel, nameof(viewModel.SelectedCoolingSystem));
                    DialogBuilder.AddChoice(panel, "Heating system", viewModel.CoolingAndHeatingSystems, "Name", viewModel, nameof(viewModel.SelectedHeatingSystem));
                }
            }
            // OK closes the dialog with DialogResult true. Cancel does not run Apply, so the
            // product is unchanged, but the view model's selections may already hold the user's
            // edits.
            DialogBuilder.Complete(this, viewModel.AirDevice.ID + ": insert", panel, viewModel.Apply);
        }
    }
}
