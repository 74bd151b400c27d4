/*
 * Shows four combo boxes bound two-way to the view model's selections, which start from the
 * systems the view model found by ID. The supply and extract boxes share the ventilation list.
 */
using System.Windows;
using System.Windows.Controls;
using BelviLix.Plugins.Application.ViewModels;

namespace BelviLix.Plugins.Application.Views
{
    /// <summary>
    /// Dialog choosing the four systems of a room.
    /// </summary>
    public class VentilationSystemsSelectionView : Window
    {
        public VentilationSystemsSelectionView(VentilationSystemsSelectionViewModel viewModel)
        {
            var panel = new StackPanel();
            DialogBuilder.AddChoice(panel, "Ventilation supply system", viewModel.VentilationSystems, "Name", viewModel, nameof(viewModel.SelectedVentilationSupplySystem));
            DialogBuilder.AddChoice(panel, "Ventilation extract system", viewModel.VentilationSystems, "Name", viewModel, nameof(viewModel.SelectedVentilationExtractSystem));
            DialogBuilder.AddChoice(panel, "Heating supply system", viewModel.HeatingSystems, "Name", viewModel, nameof(viewModel.SelectedHeatingSupplySystem));
            DialogBuilder.AddChoice(panel, "Cooling supply system", viewModel.CoolingSystems, "Name", viewModel, nameof(viewModel.SelectedCoolingSupplySystem));
            // OK only closes the dialog with DialogResult true. The caller reads the choice from
            // the view model's Selected properties, and after Cancel those properties may still
            // hold the user's changes.
            DialogBuilder.Complete(this, viewModel.PlatformName + ": room systems", panel, () => { });
        }
    }
}
