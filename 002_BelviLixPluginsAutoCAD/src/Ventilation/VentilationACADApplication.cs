/*
 * Runs the ventilation commands inside AutoCAD by checking the minimum BelviLix version before
 * deferring to the shared VentilationApplication logic. Room settings are read from drawing
 * XRecords and merged into a single RoomSettings object. Project systems are pulled through the
 * MagiCom instance and are either picked in a dialog or matched against stored IDs.
 */
using BelviLix.Plugins.Application.Ventilation;
using BelviLix.Plugins.AutoCAD.Spaces;
using System.Collections.Generic;
using Autodesk.AutoCAD.ApplicationServices.Core;
using BelviLix.Plugins.Models.Spaces;
using BelviLix.Plugins.AutoCAD.Utils;
using BelviLix.Plugins.Application.ViewModels;
using BelviLix.Plugins.Application.Views;
using BelviLix.Plugins.Common;
using BelviLix.Plugins.MagiCOM;
using System.Linq;
using System;

namespace BelviLix.Plugins.AutoCAD.Ventilation
{
	/// <summary>
	/// AutoCAD host for the ventilation commands. Each command runs only after the BelviLix version
	/// check passes, otherwise it shows a message.
	/// </summary>
	public class VentilationACADApplication : VentilationApplication
	{
		#region Variables
		/// <summary>
		/// Holds the ribbon built by CreateRibbonPanel and stays null until that method is called.
		/// </summary>
		private RibbonApplication ribbonApplication;
		#endregion

		#region Public methods
		public VentilationACADApplication(string pluginName) : base(pluginName)
		{
			VentilationService = new VentilationACADService();
			// SpaceService is built from the VentilationService assigned on the line above, so
			// these two assignments must keep this order.
			SpaceService = new SpaceACADService((VentilationACADService) VentilationService);
		}

		public void CreateRibbonPanel(List<RibbonCommandData> commandDataList)
		{
			ribbonApplication = new RibbonApplication(CustomerData.Customer, commandDataList);
		}

		public override void CommandInsert(System.Version pluginVersion, bool showInsertView = false, PlatformSettings settings = null, InsertProductsViewConfig viewConfig = null)
		{
			// The version check queries MagiCom again on every command call and is not cached.
			if (BelviLixLoaded())
			{
				base.CommandInsert(pluginVersion, showInsertView, settings, viewConfig);
			}
			else
			{
				BelviLixNotLoaded();
			}
		}

		public override void EditRoom(System.Version pluginVersion, RoomSelectionType selType = RoomSelectionType.RoomTagAndBoundaries, double roomHeight = 0, InsertProductsViewConfig viewConfig = null, Func<List<ProductInstance>, object[]> systemsSelectionAllowanceFunc = null, PlatformSettings settings = null)
		{
			if (BelviLixLoaded())
			{
				base.EditRoom(pluginVersion, selType, roomHeight, viewConfig, systemsSelectionAllowanceFunc, settings);
			}
			else
			{
				BelviLixNotLoaded();
			}
		}

		public override void ViewRoomAirDistribution(System.Version pluginVersion, RoomSelectionType selType, PlatformSettings settings, double roomHeight)
		{
			if (BelviLixLoaded())
			{
				base.ViewRoomAirDistribution(pluginVersion, selType, settings, roomHeight);
			}
			else
			{
				BelviLixNotLoaded();
			}
		}

		public override void ViewRoom(System.Version pluginVersion, RoomSelectionType selType, PlatformSettings settings, double roomHeight)
		{
			if (BelviLixLoaded())
			{
				base.ViewRoom(pluginVersion, selType, settings, roomHeight);
			}
			else
			{
				BelviLixNotLoaded();
			}
		}

		public override void ViewRoomSound(System.Version pluginVersion, RoomSelectionType selType, PlatformSettings settings, double roomHeight)
		{
			if (BelviLixLoaded())
			{
				base.ViewRoomSound(pluginVersion, selType, settings, roomHeight);
			}
			else
			{
				BelviLixNotLoaded();
			}
		}

		public override void ViewProduct(System.Version pluginVersion, PlatformSettings settings)
		{
			if (BelviLixLoaded())
			{
				base.ViewProduct(pluginVersion, settings);
			}
			else
			{
				BelviLixNotLoaded();
			}
		}

		/// <summary>
		/// Reads one XRecord per id, stored under the customer application name and the variable
		/// name with "_roomSettings" appended, and deserializes each from XML. Validate then
		/// reduces the list to one result.
		/// </summary>
		public override RoomSettings GetRoomSettings(List<string> idList)
		{
			try
			{
				List<RoomSettings> roomSettingsList = new List<RoomSettings>();
				foreach (var id in idList)
				{
					var xdataString = XDataUtils.GetXrecord(id, CustomerData.XRecordApplicationName, CustomerData.XRecordVariableName + "_roomSettings");
					roomSettingsList.Add(XmlSerializeUtils.DeserializeObject<RoomSettings>(xdataString, null));
				}
				return new RoomSettings().Validate(roomSettingsList);
			}
			catch
			{
				return null;
			}
		}

		public override string GetPlatformName()
		{
			return "AutoCAD";
		}

		public override string GetPlatformVersion()
		{
			// Gives major.minor only; for example, a version with Major 24 and Minor 2 yields
			// "24.2".
			return $"{Autodesk.AutoCAD.ApplicationServices.Core.Application.Version.Major.ToString()}.{Autodesk.AutoCAD.ApplicationServices.Core.Application.Version.Minor.ToString()}";
		}

		public override int GetBelviLixVersion()
		{
			return MagiComUtils.GetMagiComUtilsInstance().GetVersion();
		}

		public override List<BelviLixProjectSystem> VentilationSystemsSelection(object[] values)
		{
			// values[0] must be a bool or the cast throws; values[1] becomes null if it is not a
			// List<string>.
			var selection = (bool) values[0];
			var systemIDs = values[1] as List<string>;
			var systemsToUse = new List<BelviLixProjectSystem>();
			var magiCom = MagiComUtils.GetMagiComUtilsInstance();
			var systems = new List<BelviLixProjectSystem>();
			// Ductwork systems come first in the candidate list, followed by the cooling and
			// heating systems.
			systems.AddRange(magiCom.GetSystems("ductwork"));
			systems.AddRange(magiCom.GetCoolingAndHeatingSystems());
			if (selection)
			{
				var viewModel = new VentilationSystemsSelectionViewModel(GetPlatformName(), systemIDs, systems);
				var dialog = new VentilationSystemsSelectionView(viewModel);
				var result = dialog.ShowDialog();
				// ShowDialog returns bool?, so only an explicit false cancels; a null result still
				// reads the view model.
				if (result == false)
				{
					return null;
				}
				// The list always has four slots in this fixed order: ventilation supply,
				// ventilation extract, heating supply, cooling supply.
				systemsToUse = new List<BelviLixProjectSystem> {viewModel.SelectedVentilationSupplySystem, viewModel.SelectedVentilationExtractSystem, viewModel.SelectedHeatingSupplySystem, viewModel.SelectedCoolingSupplySystem};
			}
			else
			{
				if (systemIDs == null)
				{
					// With no stored IDs, an empty list is returned rather than null.
					return systemsToUse;
				}
				foreach (var system in systems)
				{
					// A system is added once for each ID that matches it, so a repeated ID adds it
					// twice. The output follows the order of systems, not the order of IDs; for
					// example, systems [A, B] with IDs ["B", "A"] give [A, B].
					systemsToUse.AddRange(systemIDs.Where(defaultId => system.ID.Equals(defaultId)).Select(defaultId => system).ToList());
				}
			}

			return systemsToUse;
		}
		#endregion

		#region Private methods

		#region Version
		/// <summary>
		/// Holds the minimum required version, which is used both for the load check and in the
		/// error message.
		/// </summary>
		private class BelviLixVersion
		{
			private const int IntVersion = 20151100;

			public int Version
			{
				get { return IntVersion; }
			}

			public override string ToString()
			{
				var str = IntVersion.ToString();
				// Keeps the first four digits, adds a dot, then the next two digits, and drops the
				// last two.
				return str.Substring(0, 4) + '.' + str.Substring(4, 2);
			}
		}

		private bool BelviLixLoaded()
		{
			var instance = MagiComUtils.GetMagiComUtilsInstance();
			// The true flag is passed through unchanged to IsBelviLixLoaded.
			return instance.IsBelviLixLoaded(new BelviLixVersion().Version, true);
		}

		private void BelviLixNotLoaded()
		{
			System.Windows.MessageBox.Show(
				"BelviLix project version " + new BelviLixVersion() + "\r\nor later is required for this operation.",
				CustomerData.Customer + " operation",
				System.Windows.MessageBoxButton.OK,
				System.Windows.MessageBoxImage.Hand);
		}

		private List<BelviLixProjectSystem> GetBelviLixSystemsWithName(string systemName)
		{
			// Works like the "ductwork" lookup in VentilationSystemsSelection, but with the system
			// name supplied by the caller.
			return MagiComUtils.GetMagiComUtilsInstance().GetSystems(systemName);
		}

		#endregion

		#endregion
	}
}
