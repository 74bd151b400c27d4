/*
 * Starts the BelviLix commands inside AutoCAD. The ExtensionApplication attribute names this
 * class, so AutoCAD creates it and calls Initialize. Initialize stores this instance, a pump
 * application and a ventilation application in static fields, because AutoCAD calls command
 * methods statically. It then builds one ribbon panel for pumps and one for ventilation. Each
 * command forwards to one of those applications, usually passing this assembly's version. The AHU
 * command instead reads a unit and prints its systems to the command line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Runtime;
using BelviLix.Plugins.AutoCAD.AHU;
using BelviLix.Plugins.AutoCAD.Device;
using BelviLix.Plugins.AutoCAD.Pump;
using BelviLix.Plugins.AutoCAD.Utils;
using BelviLix.Plugins.AutoCAD.Ventilation;
using BelviLix.Plugins.Models;
using BelviLix.Plugins.Models.AHU;
using BelviLix.Plugins.Models.Spaces;

[assembly: ExtensionApplication(typeof(BelviLix.Plugins.AutoCAD.BelviLixPlugin))]

namespace BelviLix.Plugins.AutoCAD
{
    /// <summary>
    /// The start that AutoCAD creates: it sets up the device, pump and ventilation applications with
    /// their ribbon panels, and holds one command for each job.
    /// </summary>
    public class BelviLixPlugin : AutoCADDevicePluginApplication
    {
        /// <summary>
        /// The same name goes to the base class and to both applications that Initialize creates.
        /// </summary>
        const string Name = "BelviLix";

        /// <summary>
        /// These fields are filled only in Initialize, so every command below relies on Initialize
        /// having run first.
        /// </summary>
        static BelviLixPlugin device;
        static PumpACADApplication pump;
        static VentilationACADApplication ventilation;

        public BelviLixPlugin()
            : base(Name)
        { }

        public override void Initialize()
        {
            base.Initialize();
            device = this;
            pump = new PumpACADApplication(Name);
            ventilation = new VentilationACADApplication(Name);
            // The cast expects VentilationService to be a VentilationACADService; any other type
            // throws InvalidCastException here. Without the customer flag, the connection module
            // is left as the service set it.
            if (CustomerData.SupportMcDatabaseProducts)
                ((VentilationACADService)ventilation.VentilationService).ConnectionModule = new VentilationConnectionModule();

            // The first argument of each entry is the same string as a CommandMethod name below.
            pump.CreateRibbonPanel(new List<RibbonCommandData>
            {
                Command("BLXINSERTPUMP", "Insert pump", "Inserts the pump selected for the duty point of a pipe."),
                Command("BLXVIEWPUMP", "View pump", "Opens the product page of an inserted pump.")
            });
            ventilation.CreateRibbonPanel(new List<RibbonCommandData>
            {
                Command("BLXINSERTDEVICE", "Insert device", "Inserts a device on a duct or bend."),
                Command("BLXINSERTAIRDEVICE", "Insert air device", "Inserts an air device, package or silencer."),
                Command("BLXVIEWAIRDEVICE", "View air device", "Shows the product of a selected air device."),
                Command("BLXEDITROOM", "Edit room", "Chooses the systems of the selected rooms."),
                Command("BLXVIEWROOM", "View room", "Shows the settings of a room."),
                Command("BLXVIEWROOMAIR", "View room air distribution", "Shows the systems stored for a room."),
                Command("BLXVIEWROOMSOUND", "View room sound", "Shows the systems stored for a room."),
                Command("BLXAHU", "Air handling unit", "Reads the air flows and pressure drops of an air handling unit.")
            });
        }

        [CommandMethod("BLXINSERTDEVICE")]
        public static void InsertDevice()
        {
            // The device application is this instance itself, saved to the static field in
            // Initialize.
            device.CommandInsert();
        }

        [CommandMethod("BLXINSERTPUMP")]
        public static void InsertPump()
        {
            pump.CommandInsertProduct(PluginVersion());
        }

        [CommandMethod("BLXVIEWPUMP")]
        public static void ViewPump()
        {
            pump.CommandViewProduct("Select the pump:");
        }

        [CommandMethod("BLXINSERTAIRDEVICE")]
        public static void InsertAirDevice()
        {
            ventilation.CommandInsert(PluginVersion(), true);
        }

        [CommandMethod("BLXVIEWAIRDEVICE")]
        public static void ViewAirDevice()
        {
            // The null second argument is passed through to ViewProduct as given.
            ventilation.ViewProduct(PluginVersion(), null);
        }

        [CommandMethod("BLXEDITROOM")]
        public static void EditRoom()
        {
            ventilation.EditRoom(PluginVersion());
        }

        [CommandMethod("BLXVIEWROOM")]
        public static void ViewRoom()
        {
            // All three room views pass the same selection type, null and 0, so they differ only
            // in which application method they call.
            ventilation.ViewRoom(PluginVersion(), RoomSelectionType.RoomTagAndBoundaries, null, 0);
        }

        [CommandMethod("BLXVIEWROOMAIR")]
        public static void ViewRoomAirDistribution()
        {
            ventilation.ViewRoomAirDistribution(PluginVersion(), RoomSelectionType.RoomTagAndBoundaries, null, 0);
        }

        [CommandMethod("BLXVIEWROOMSOUND")]
        public static void ViewRoomSound()
        {
            ventilation.ViewRoomSound(PluginVersion(), RoomSelectionType.RoomTagAndBoundaries, null, 0);
        }

        /// <summary>
        /// Reads the air flows and pressure drops of the ducts into the picked unit and writes them
        /// to the command line.
        /// </summary>
        [CommandMethod("BLXAHU")]
        public static void AirHandlingUnit()
        {
            CustomerData customerData = CustomerData.CustomerSpecificData;
            List<BaseBelviLixAhu> ahus = BelviLixMgr.SelectBelviLixAhuOrComponent("Select the air handling unit", true, customerData);
            // If the user selects nothing, the command ends without writing any message.
            if (ahus.Count == 0)
                return;
            // The last entry is used. For example, with three selected entries, ahus[2] becomes
            // the unit.
            BaseBelviLixAhu ahu = ahus[ahus.Count - 1];
            // The final false is passed through to GetAirFlowsAndPressureDrops, and this call
            // fills ahu.AirSides before the loop reads them.
            BelviLixMgr.GetAirFlowsAndPressureDrops("Select the supply and extract ducts of the unit", ahu, customerData, false);
            // Concat lists every supply system before any extract system.
            foreach (AirSideSystem system in ahu.AirSides.SupplyAirSide.Systems.Concat(ahu.AirSides.ExtractAirSide.Systems))
            {
                // For example, a system with ID S1, 120 l/s and 35 Pa prints as its type, then
                // "S1: 120 l/s, 35 Pa".
                ACADUtils.WriteMessage(String.Format("{0} {1}: {2} l/s, {3} Pa", system.SystemType, system.ID, system.AirFlow, system.PressureDrop));
            }
        }

        private static Version PluginVersion()
        {
            // This is the version of the assembly holding this class, and it is the same for every
            // command that passes one.
            return typeof(BelviLixPlugin).Assembly.GetName().Version;
        }

        private static RibbonCommandData Command(string command, string name, string tooltip)
        {
            // The tooltip text fills both the third and fourth arguments, and the last three
            // arguments are left null.
            return new RibbonCommandData(command, name, tooltip, tooltip, null, null, null);
        }
    }
}
