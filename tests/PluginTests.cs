using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using BelviLix.Plugins.AutoCAD;
using BelviLix.Plugins.AutoCAD.Device;
using BelviLix.Plugins.AutoCAD.Properties;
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
        private static Document Document
        {
            get { return Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument; }
        }

        private static string NewObject()
        {
            return Document.Database.AddObject().Handle;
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
        public void RoomBorderMustBeAClosedCurve()
        {
            var output = new StringWriter();
            Console.SetOut(output);
            ObjectId text = Document.Database.AddObject(new MText()), openLine = Document.Database.AddObject(new Polyline());
            ObjectId border = Document.Database.AddObject(new Polyline { Closed = true });
            Console.SetIn(new StringReader(text.Handle + "\n" + openLine.Handle + "\n" + border.Handle + "\n"));

            List<string> rooms = new SpaceACADService(null).SelectRooms(RoomSelectionType.RoomTagAndBoundaries, 0);

            Assert.Equal(new[] { border.Handle }, rooms);
            Assert.Equal(2, output.ToString().Split('\n').Count(line => line.StartsWith(Resources.InvalidRoomShapeText)));
        }

        [Fact]
        public void RoomDrawnFromTwoCornersIsAClosedPolylineOfTheDrawing()
        {
            Console.SetIn(new StringReader("0,0\n4000,3000\n"));

            string room = Assert.Single(new SpaceACADService(null).SelectRooms(RoomSelectionType.DrawRoom, 0));

            Assert.True(((Polyline)Document.Database.GetObject(room)).Closed);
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
