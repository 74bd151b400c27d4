using System;
using System.Collections.Generic;
using System.IO;
using BelviLix.Plugins.AutoCAD;
using BelviLix.Plugins.AutoCAD.Device;
using BelviLix.Plugins.AutoCAD.Spaces;
using BelviLix.Plugins.AutoCAD.Ventilation;
using BelviLix.Plugins.Models;
using BelviLix.Plugins.Models.Spaces;
using Xunit;

namespace BelviLix.Tests
{
    /// <summary>
    /// The plug-in (002) as AutoCAD runs it, with no BelviLix server.
    /// </summary>
    [Collection("Console")]
    public class PluginTests
    {
        private static string NewObject()
        {
            return Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database.AddObject().Handle;
        }

        [Fact]
        public void CommandInsertDeviceWithoutServerGivesOneDeviceWithCustomerData()
        {
            var application = new AutoCADDevicePluginApplication("Test");
            CustomerData customerData = CustomerData.CustomerSpecificData;
            Guid before = customerData.SessionGuid;
            bool validateSystems = true;

            var project = application.CommandInsertDevice(ref validateSystems, customerData);

            Assert.False(validateSystems);
            Assert.Same(customerData, Assert.Single(project.Devices).CustomerData);
            Assert.NotEqual(before, customerData.SessionGuid);
            Assert.NotEqual(Guid.Empty, customerData.SessionGuid);
        }

        [Fact]
        public void RoomSettingsStoredOnRoomsAreReadBackAndMerged()
        {
            var application = new VentilationACADApplication("Test");
            var spaces = new SpaceACADService(null);
            string room1 = NewObject(), room2 = NewObject(), emptyRoom = NewObject();
            spaces.SaveRoomSettings(room1, new RoomSettings { SupplySystemID = "1", ExtractSystemID = "2" });
            spaces.SaveRoomSettings(room2, new RoomSettings { SupplySystemID = "1", ExtractSystemID = "3" });

            RoomSettings merged = application.GetRoomSettings(new List<string> { room1, room2 });

            Assert.Equal("1", merged.SupplySystemID);
            Assert.Null(merged.ExtractSystemID);
            Assert.Equal("2", application.GetRoomSettings(new List<string> { room1 }).ExtractSystemID);
            Assert.Null(application.GetRoomSettings(new List<string> { emptyRoom }));
        }

        [Fact]
        public void AhuCommandThroughTheStartEndsOnEnterAndNeedsTheServerForAPick()
        {
            try
            {
                new BelviLixPlugin().Initialize();
            }
            catch (TypeInitializationException)
            {
                // No WPF on Mono: the ribbon panels, built last, cannot be loaded.
            }
            var output = new StringWriter();
            Console.SetOut(output);
            Console.SetIn(new StringReader("\n" + NewObject() + "\n"));

            BelviLixPlugin.AirHandlingUnit();
            var e = Assert.Throws<BelviLix.Plugins.ApplicationException>(() => BelviLixPlugin.AirHandlingUnit());

            Assert.Contains("Select the air handling unit", output.ToString());
            Assert.Equal("BelviLix is not loaded", e.Message);
        }
    }
}
