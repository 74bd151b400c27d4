using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Xml.Linq;
using BelviLix.Plugins.Application.ViewModels;
using BelviLix.Plugins.Application.Views;
using BelviLix.Plugins.Common;
using BelviLix.Plugins.MagiCOM;
using BelviLix.Plugins.Models;
using BelviLix.Plugins.Models.Device;
using BelviLix.Plugins.Models.Spaces;
using BelviLix.Plugins.Models.Ventilation;
using BelviLix.Plugins.Services;

namespace BelviLix.Plugins.Application.Ventilation
{
    /// <summary>
    /// Base of the ventilation plug-in: inserts air devices picked from product files, shows the
    /// product of a selected part, and edits and shows the settings stored on rooms.
    /// </summary>
    public abstract class VentilationApplication
    {
        protected VentilationApplication(string pluginName)
        {
            PluginName = pluginName;
            CustomerData = CustomerData.CustomerSpecificData;
        }

        public string PluginName { get; private set; }

        public CustomerData CustomerData { get; private set; }

        public VentilationService VentilationService { get; set; }

        public SpaceService SpaceService { get; set; }

        /// <summary>
        /// Reads the duct the device goes on, then inserts the product of the picked file: a
        /// silencer, a package, or any other air device. An insert's error is shown to the user.
        /// </summary>
        public virtual void CommandInsert(Version pluginVersion, bool showInsertView, PlatformSettings settings, InsertProductsViewConfig viewConfig)
        {
            DuctData duct = VentilationService.ReadDuctData(CustomerData.ApplicationName);
            string size = duct.DuctType == (int)DeviceShape.Round ? "Ø" + duct.Diameter_mm : duct.Width_mm + "x" + duct.Height__mm;
            string fileName = ProductFile.Pick(String.Format("{0}: select the product for duct {1} mm, {2} l/s", PluginName, size, duct.AirFlow_ls));
            if (fileName == null)
                return;

            try
            {
                string product = File.ReadAllText(fileName);
                if (XDocument.Parse(product).Root.Name.LocalName == nameof(AirDevicePackage))
                {
                    VentilationService.InsertAirDevicePackage(XmlSerializeUtils.DeserializeObject<AirDevicePackage>(product, null));
                    return;
                }

                AirDevice airDevice = Utils.DeserializeToProduct(product);
                if (airDevice is Silencer)
                    VentilationService.InsertSilencer((Silencer)airDevice);
                else
                    VentilationService.InsertAirDevice(airDevice, showInsertView, settings, viewConfig);
            }
            catch (Exception e)
            {
                MessageBox.Show("Cannot insert the product." + Environment.NewLine + e.Message, PluginName, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Lets the user choose the systems of the selected rooms and stores them on each room;
        /// where no system is chosen, each room keeps its own. The choice starts from the settings
        /// the rooms share, or from the values of systemsSelectionAllowanceFunc when given.
        /// </summary>
        public virtual void EditRoom(Version pluginVersion, RoomSelectionType selType, double roomHeight, InsertProductsViewConfig viewConfig, Func<List<ProductInstance>, object[]> systemsSelectionAllowanceFunc, PlatformSettings settings)
        {
            List<string> rooms = SpaceService.SelectRooms(selType, roomHeight);
            if (rooms.Count == 0)
                return;

            RoomSettings roomSettings = GetRoomSettings(rooms) ?? new RoomSettings();
            object[] values = systemsSelectionAllowanceFunc != null
                ? systemsSelectionAllowanceFunc(new List<ProductInstance>())
                : new object[] { true, new List<string> { roomSettings.SupplySystemID, roomSettings.ExtractSystemID, roomSettings.HeatingSystemID, roomSettings.CoolingSystemID } };

            List<BelviLixProjectSystem> systems = VentilationSystemsSelection(values);
            if (systems == null)
                return;

            foreach (string room in rooms)
            {
                RoomSettings own = GetRoomSettings(new List<string> { room }) ?? new RoomSettings();
                own.SupplySystemID = SystemID(systems, 0) ?? own.SupplySystemID;
                own.ExtractSystemID = SystemID(systems, 1) ?? own.ExtractSystemID;
                own.HeatingSystemID = SystemID(systems, 2) ?? own.HeatingSystemID;
                own.CoolingSystemID = SystemID(systems, 3) ?? own.CoolingSystemID;
                SpaceService.SaveRoomSettings(room, own);
            }
        }

        public virtual void ViewRoomAirDistribution(Version pluginVersion, RoomSelectionType selType, PlatformSettings settings, double roomHeight)
        {
            ShowRoom("Room air distribution", selType, roomHeight);
        }

        public virtual void ViewRoom(Version pluginVersion, RoomSelectionType selType, PlatformSettings settings, double roomHeight)
        {
            ShowRoom("Room", selType, roomHeight);
        }

        public virtual void ViewRoomSound(Version pluginVersion, RoomSelectionType selType, PlatformSettings settings, double roomHeight)
        {
            ShowRoom("Room sound", selType, roomHeight);
        }

        /// <summary>
        /// Shows the product stored on the selected part with its selected variant, or says that
        /// nothing was selected.
        /// </summary>
        public virtual void ViewProduct(Version pluginVersion, PlatformSettings settings)
        {
            AirDevice airDevice = VentilationService.GetAirDevice();
            DetailsView.Show(PluginName + ": product", airDevice, "No product was selected.", airDevice?.GetSelectedVariant());
        }

        /// <summary>
        /// Returns the settings that the rooms share, or null when they cannot be read.
        /// </summary>
        public abstract RoomSettings GetRoomSettings(List<string> idList);

        public abstract string GetPlatformName();

        public abstract string GetPlatformVersion();

        public abstract int GetBelviLixVersion();

        /// <summary>
        /// values[0]: show the selection dialog; values[1]: the ids of the systems to start from.
        /// Returns null when the user cancels.
        /// </summary>
        public abstract List<BelviLixProjectSystem> VentilationSystemsSelection(object[] values);

        private void ShowRoom(string title, RoomSelectionType selType, double roomHeight)
        {
            List<string> rooms = SpaceService.SelectRooms(selType, roomHeight);
            if (rooms.Count == 0)
                return;
            DetailsView.Show(PluginName + ": " + title, GetRoomSettings(rooms), "No settings are stored for the room.");
        }

        private static string SystemID(List<BelviLixProjectSystem> systems, int index)
        {
            return index < systems.Count && systems[index] != null ? systems[index].ID : null;
        }
    }
}
