using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using BelviLix.Plugins.Application.Device;
using BelviLix.Plugins.Application.Ventilation;
using BelviLix.Plugins.AutoCAD;
using BelviLix.Plugins.AutoCAD.Device;
using BelviLix.Plugins.AutoCAD.Properties;
using BelviLix.Plugins.AutoCAD.Spaces;
using BelviLix.Plugins.AutoCAD.Ventilation;
using BelviLix.Plugins.MagiCOM;
using BelviLix.Plugins.Models;
using BelviLix.Plugins.Models.Device;
using BelviLix.Plugins.Models.Spaces;
using BelviLix.Plugins.Models.Ventilation;
using BelviLix.Plugins.QPD;
using Xunit;

namespace BelviLix.Tests
{
    /// <summary>
    /// The plug-in (002) as AutoCAD runs it, with no BelviLix server.
    /// </summary>
    [Collection("Console")]
    public class PluginTests : ConsoleTests
    {
        private static Document Document
        {
            get { return Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument; }
        }

        /// <summary>
        /// Adds an object without geometry, which gets the next hexadecimal handle, and returns
        /// that handle.
        /// </summary>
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

            // Even without a server, this returns a project and clears validateSystems, as the
            // asserts below expect.
            var project = application.CommandInsertDevice(ref validateSystems, customerData);

            Assert.False(validateSystems);
            // Assert.Same requires the device to hold this very CustomerData instance, not a copy.
            // The insert must also have given it a new SessionGuid.
            Assert.Same(customerData, Assert.Single(project.Devices).CustomerData);
            Assert.NotEqual(before, customerData.SessionGuid);
        }

        /// <summary>
        /// The plug-in's own device application needs WPF to load its devices, so the insert is
        /// run through the base class here.
        /// </summary>
        private class DeviceApplication : DevicePluginApplication
        {
            public DeviceApplication() : base("Test") { }

            /// <summary>
            /// Only Install of the base class is used here, so this abstract member just throws.
            /// </summary>
            public override DeviceProject CommandInsertDevice(ref bool validateSystems, CustomerData customerData)
            {
                throw new NotSupportedException();
            }
        }

        [Fact]
        public void DeviceDatabaseIsCopiedWhereInstallHandsItToTheServer()
        {
            // A Guid-named folder keeps this run's files apart from any other.
            string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            string deviceFile = Path.Combine(folder, "device.xml");
            using (FileStream stream = File.Create(deviceFile))
            {
                // The device file names its database, device.qpd, which is written beside it next.
                new DataContractSerializer(typeof(PluginDevice)).WriteObject(stream, new PluginDevice { ID = "D1", DatabaseFileName = "device.qpd" });
            }
            File.WriteAllBytes(Path.Combine(folder, "device.qpd"), new byte[] { 1, 2, 3 });
            CustomerData customerData = CustomerData.CustomerSpecificData;

            // Install returns false without a server, yet by then it has already copied the
            // database into the application's temp folder.
            Assert.False(new DeviceApplication().Install(deviceFile, new PluginDevice { CustomerData = customerData }));

            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(customerData.GetApplicationTempFilePath("device.qpd")));
            Directory.Delete(folder, true);
            // Removes the copied database so later tests find no leftover temp file.
            customerData.ApplicationTempFilesClear();
        }

        [Fact]
        public void SilencerIsInsertedFromTheProductDatabaseRecordOfItsCode()
        {
            // The product database is looked for beside the assembly of QPDManager, so the test
            // writes it there.
            string database = Path.Combine(Path.GetDirectoryName(typeof(QPDManager).Assembly.Location), "Products.qpd");
            var silencer = new Silencer
            {
                Class = "dSilencerType", ProductCodes = new List<ProductCode> { new ProductCode { Area = "ALL", Value = "SIL-1" } },
                Variants = new List<AirDeviceVariant> { new AirDeviceVariant { ProductCodes = new List<ProductCode> { new ProductCode { Area = "ALL", Value = "SIL-1-100" } } } }
            };
            var service = new VentilationACADService();
            // With no database file, the insert fails with a plain Exception carrying this
            // message.
            Assert.Equal("Product could not be found from database.", Assert.Throws<Exception>(() => service.InsertSilencer(silencer)).Message);

            // One non-variant record, S1, has product code SIL-1 and one variant record, SV1, has
            // SIL-1-100. The insert is expected to return the non-variant record's ID.
            File.WriteAllText(database, "<QpdDatabase><Record Table='0' ID='S1' Class='dSilencerType' Variant='false'><ProductCode Area='ALL'>SIL-1</ProductCode></Record>" +
                "<Record Table='0' ID='SV1' Class='dSilencerType' Variant='true'><ProductCode Area='ALL'>SIL-1-100</ProductCode></Record></QpdDatabase>");
            var output = new StringWriter();
            Console.SetOut(output);
            try
            {
                Assert.Equal("S1", service.InsertSilencer(silencer));
            }
            finally
            {
                // Deleting the file in finally means no later test finds a product database there.
                File.Delete(database);
            }

            Assert.Contains("-MAGIINSTALLNEWPRODUCT " + silencer.QpdTempFileName + " dSilencerType S1", output.ToString());
        }

        /// <summary>
        /// The plug-in's ventilation application asks the server for its version before a command,
        /// so the room edit is run through the base class here, reading and storing the rooms as
        /// the plug-in does; the dialog's choice is given.
        /// </summary>
        private class RoomApplication : VentilationApplication
        {
            /// <summary>
            /// The plug-in's own application supplies the AutoCAD space service, and its room
            /// settings reading, for the base class to use.
            /// </summary>
            private readonly VentilationACADApplication plugin = new VentilationACADApplication("Test");
            private readonly List<BelviLixProjectSystem> chosen;

            public RoomApplication(List<BelviLixProjectSystem> chosen) : base("Test")
            {
                this.chosen = chosen;
                SpaceService = plugin.SpaceService;
            }

            public override RoomSettings GetRoomSettings(List<string> idList) => plugin.GetRoomSettings(idList);
            public override List<BelviLixProjectSystem> VentilationSystemsSelection(object[] values) => chosen;
            /// <summary>
            /// The test passes only if EditRoom calls none of these three.
            /// </summary>
            public override string GetPlatformName() => throw new NotSupportedException();
            public override string GetPlatformVersion() => throw new NotSupportedException();
            public override int GetBelviLixVersion() => throw new NotSupportedException();
        }

        [Fact]
        public void EditingRoomsSetsTheChosenSystemAndKeepsEachRoomsOwn()
        {
            // Room borders must be closed curves to be accepted by the selection.
            string room1 = Document.Database.AddObject(new Polyline { Closed = true }).Handle;
            string room2 = Document.Database.AddObject(new Polyline { Closed = true }).Handle;
            // The asserts below show that the three null entries leave each room's own values,
            // while the fourth entry sets the cooling system.
            var application = new RoomApplication(new List<BelviLixProjectSystem> { null, null, null, new BelviLixProjectSystem { ID = "C1" } });
            application.SpaceService.SaveRoomSettings(room1, new RoomSettings { SupplySystemID = "S1" });
            application.SpaceService.SaveRoomSettings(room2, new RoomSettings { SupplySystemID = "S2" });
            // Answers the room selection prompt with both handles on one line.
            Console.SetIn(new StringReader(room1 + " " + room2 + "\n"));

            application.EditRoom(null, RoomSelectionType.RoomTagAndBoundaries, 0, null, null, null);

            // Each room keeps the supply system saved for it before the edit.
            Assert.Equal(new[] { "S1", "S2" }, new[] { room1, room2 }.Select(room => application.GetRoomSettings(new List<string> { room }).SupplySystemID));
            // Read together, the two rooms merge to the shared cooling system C1.
            Assert.Equal("C1", application.GetRoomSettings(new List<string> { room1, room2 }).CoolingSystemID);
            // An object with no saved settings gives null.
            Assert.Null(application.GetRoomSettings(new List<string> { NewObject() }));
        }

        [Fact]
        public void RoomBorderMustBeAClosedCurve()
        {
            var output = new StringWriter();
            Console.SetOut(output);
            // An MText and an open polyline are typed before the closed one, one handle per prompt
            // line.
            ObjectId text = Document.Database.AddObject(new MText()), openLine = Document.Database.AddObject(new Polyline());
            ObjectId border = Document.Database.AddObject(new Polyline { Closed = true });
            Console.SetIn(new StringReader(text.Handle + "\n" + openLine.Handle + "\n" + border.Handle + "\n"));

            List<string> rooms = new SpaceACADService(null).SelectRooms(RoomSelectionType.RoomTagAndBoundaries, 0);

            Assert.Equal(new[] { border.Handle }, rooms);
            // Each of the two rejected picks writes one line starting with the invalid shape text
            // before the border is accepted.
            Assert.Equal(2, output.ToString().Split('\n').Count(line => line.StartsWith(Resources.InvalidRoomShapeText)));
        }

        [Fact]
        public void RoomDrawnFromTwoCornersIsAClosedPolylineOfTheDrawing()
        {
            Console.SetIn(new StringReader("0,0\n4000,3000\n"));

            string room = Assert.Single(new SpaceACADService(null).SelectRooms(RoomSelectionType.DrawRoom, 0));

            // The returned handle must name a closed polyline in the drawing's database.
            Assert.True(((Polyline)Document.Database.GetObject(room)).Closed);
        }

        [Fact]
        public void AhuCommandThroughTheStartEndsOnEnterAndNeedsTheServerForAPick()
        {
            // NewObject runs while the input string is built, before either command. The empty
            // line answers the first run, and the handle answers the second.
            Console.SetIn(new StringReader("\n" + NewObject() + "\n"));

            // Enter at the first prompt makes the command return without error.
            BelviLixPlugin.AirHandlingUnit();
            var e = Assert.Throws<BelviLix.Plugins.ApplicationException>(() => BelviLixPlugin.AirHandlingUnit());

            // Acting on a picked object needs the server, so the second run fails with the
            // not-loaded message.
            Assert.Equal("BelviLix is not loaded", e.Message);
        }
    }
}
