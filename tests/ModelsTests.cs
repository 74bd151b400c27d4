/*
 * Tests the plug-in's model classes without AutoCAD or a server. It covers product XML read back
 * into its own derived type and package XML that keeps each device's database bytes. It also
 * covers variant selection with the collar length taken from geometry parameters, and AirSides
 * sorting systems into supply and extract sides. The remaining tests cover merging room settings,
 * the system selection view model filling each box by pipe system type, and the customer data
 * check of which database products the plug-in supports.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BelviLix.Plugins;
using BelviLix.Plugins.Application.ViewModels;
using BelviLix.Plugins.Common;
using BelviLix.Plugins.MagiCOM;
using BelviLix.Plugins.Models;
using BelviLix.Plugins.Models.AHU;
using BelviLix.Plugins.Models.Spaces;
using BelviLix.Plugins.Models.Ventilation;
using MagiDefines;
using Xunit;

namespace BelviLix.Tests
{
    public class ModelsTests
    {
        /// <summary>
        /// Gives the device exactly one variant and returns it under its own static type, so
        /// SerializeObject infers the derived type unless a type argument is given.
        /// </summary>
        private static T Product<T>(T device, AirDeviceVariant variant) where T : AirDevice
        {
            device.Variants = new List<AirDeviceVariant> { variant };
            return device;
        }

        [Fact]
        public void ProductsWrittenAsXmlAreReadBackWithTheirType()
        {
            // Keys are the XML texts, and values serve only as the expected type. Silencer is
            // written with AirDevice as the type argument, so its row checks that the derived type
            // is still recovered.
            var written = new Dictionary<string, AirDevice>
            {
                { XmlSerializeUtils.SerializeObject(Product(new AirDevice(), new AirDeviceVariant())), new AirDevice() },
                { XmlSerializeUtils.SerializeObject<ClimateBeam>(Product(new ClimateBeam(), new ClimateBeamVariant())), new ClimateBeam() },
                { XmlSerializeUtils.SerializeObject(Product(new FlowDamper(), new AirDeviceVariant())), new FlowDamper() },
                { XmlSerializeUtils.SerializeObject<AirDevice>(Product(new Silencer(), new AirDeviceVariant())), new Silencer() }
            };

            foreach (var pair in written)
            {
                // Assert.IsType demands the exact type, so a FlowDamper read back as a plain
                // AirDevice would fail here.
                Assert.IsType(pair.Value.GetType(), Utils.DeserializeToProduct(pair.Key));
            }
            // ElementAt(1) picks the second entry added, the ClimateBeam XML, since a Dictionary
            // with no removals enumerates in insertion order. Its variant must come back as
            // ClimateBeamVariant too.
            Assert.IsType<ClimateBeamVariant>(Utils.DeserializeToProduct(written.Keys.ElementAt(1)).Variants[0]);

            // Both an empty string and the XML of a non-product type give null rather than an
            // exception.
            Assert.Null(Utils.DeserializeToProduct(string.Empty));
            Assert.Null(Utils.DeserializeToProduct(XmlSerializeUtils.SerializeObject(new RoomSettings())));
        }

        [Fact]
        public void PackageFileCarriesItsDevicesDatabases()
        {
            var package = new AirDevicePackage
            {
                Devices = new List<AirDevice> { Product(new AirDevice(), new AirDeviceVariant()) },
                Inlet = Product(new RoofInlet(), new AirDeviceVariant())
            };
            package.Devices[0].QpdMemoryStream = new MemoryStream(new byte[] { 1, 2, 3 });
            package.Inlet.QpdMemoryStream = new MemoryStream(new byte[] { 4, 5 });

            // The byte arrays below can only come back if the streams' contents are written into
            // the XML itself.
            var read = XmlSerializeUtils.DeserializeObject<AirDevicePackage>(XmlSerializeUtils.SerializeObject(package), null);

            Assert.Equal(new byte[] { 1, 2, 3 }, read.Devices[0].QpdMemoryStream.ToArray());
            Assert.Equal(new byte[] { 4, 5 }, read.Inlet.QpdMemoryStream.ToArray());
            // A device that was never set stays null after reading, rather than becoming an empty
            // object.
            Assert.Null(read.ExhaustDevice);
        }

        [Fact]
        public void SelectedVariantGivesIdProductCodeAndCollarLength()
        {
            // The "SE" code comes first, so GetProductCodeAll must select by Area "ALL" rather
            // than by position. The variants get L=50, 100 and 150.
            var device = new AirDevice
            {
                ProductCodes = new List<ProductCode> { new ProductCode { Area = "SE", Value = "X" }, new ProductCode { Area = "ALL", Value = "D" } },
                Variants = Enumerable.Range(1, 3).Select(i => new AirDeviceVariant { ID = "V" + i, GeometryModelParams = "D=200;L=" + (i * 50) }).ToList()
            };

            // With no variant selected yet, the id returned is the first variant's.
            Assert.Equal("V1", device.GetSelectedVariantId());
            Assert.Equal("D", device.GetProductCodeAll());

            // The index is zero-based, so 2 selects V3. Selected holds the strings "0" and "1",
            // and only one variant is marked.
            device.SetSelectedVariantWithIndex(2);
            Assert.Equal(new[] { "0", "0", "1" }, device.Variants.Select(v => v.Selected));
            Assert.Equal("V3", device.GetSelectedVariantId());
            // Read from L=150 in the selected variant's GeometryModelParams, as an unsigned value.
            Assert.Equal(150u, device.GetCollarLengthFromQmodelParams());

            device.Variants[2].GeometryModelParams = "D=200";
            // A parameter string without an L entry gives 0 instead of failing.
            Assert.Equal(0u, device.GetCollarLengthFromQmodelParams());
        }

        [Fact]
        public void AirSidesSortSystemsByType()
        {
            // Supply and outdoor systems go to the supply side, and exhaust and extract systems go
            // to the extract side. Type -1 goes to neither, so ContainsSystem("U") is false.
            var sides = new AirSides();
            sides.AddSystem("S", EWA_SystemType.EWAST_SUPPLY, 100, 50);
            sides.AddSystem("O", EWA_SystemType.EWAST_OUTDOOR, 100, 20);
            sides.AddSystem("E", EWA_SystemType.EWAST_EXHAUST, 90, 30);
            sides.AddSystem("U", (EWA_SystemType)(-1), 10, 10);

            Assert.True(sides.SupplyAirSide.SystemFound(EWA_SystemType.EWAST_SUPPLY));
            Assert.True(sides.SupplyAirSide.SystemFound(EWA_SystemType.EWAST_OUTDOOR));
            Assert.False(sides.ExtractAirSide.SystemFound(EWA_SystemType.EWAST_EXTRACT));
            Assert.True(sides.ExtractAirSide.SystemFound(EWA_SystemType.EWAST_EXHAUST));
            Assert.True(sides.ContainsSystem("O"));
            Assert.False(sides.ContainsSystem("U"));
            // Single() also proves that E is the only extract-side system so far. Its pressure
            // drop is the fourth argument, 30.
            Assert.Equal(30, sides.ExtractAirSide.Systems.Single().PressureDrop);

            sides.AddSystem("X", EWA_SystemType.EWAST_EXTRACT, 90, 30);
            Assert.True(sides.ExtractAirSide.SystemFound(EWA_SystemType.EWAST_EXTRACT));
        }

        [Fact]
        public void RoomSettingsKeepOnlyValuesAllRoomsShare()
        {
            // Both rooms share supply system S1 but have different heating systems.
            var rooms = new[] { "H1", "H2" }.Select(heating => new RoomSettings { SupplySystemID = "S1", HeatingSystemID = heating }).ToList();

            // Validate keeps a value only when every room has it, so the differing heating ids
            // merge to null. An empty list leaves the supply id null as well.
            RoomSettings merged = new RoomSettings().Validate(rooms);
            Assert.Equal("S1", merged.SupplySystemID);
            Assert.Null(merged.HeatingSystemID);
            Assert.Null(new RoomSettings().Validate(new List<RoomSettings>()).SupplySystemID);
        }

        [Fact]
        public void EachSystemBoxOffersOnlyItsKind()
        {
            var systems = new List<BelviLixProjectSystem>
            {
                new BelviLixProjectSystem { ID = "V", PipeSystemType = Utils.PipeSystemType.NONE },
                new BelviLixProjectSystem { ID = "H", PipeSystemType = Utils.PipeSystemType.HEATING },
                new BelviLixProjectSystem { ID = "C", PipeSystemType = Utils.PipeSystemType.COOLING }
            };

            // The boxes are filled from the systems by PipeSystemType, with NONE counting as
            // ventilation. The asserts expect V selected as the extract system and no supply
            // selection.
            var viewModel = new VentilationSystemsSelectionViewModel("Test", new List<string> { "H", "V", "H", "C" }, systems);

            Assert.Equal(new[] { "V" }, viewModel.VentilationSystems.Select(system => system.ID));
            Assert.Equal(new[] { "H" }, viewModel.HeatingSystems.Select(system => system.ID));
            Assert.Equal(new[] { "C" }, viewModel.CoolingSystems.Select(system => system.ID));
            Assert.Null(viewModel.SelectedVentilationSupplySystem);
            Assert.Equal("V", viewModel.SelectedVentilationExtractSystem.ID);
        }

        [Fact]
        public void DatabaseProductIsSupportedForOwnManufacturerAndClassIgnoringCase()
        {
            // The manufacturer and the product class are both compared ignoring case. A class
            // missing from the list, or another manufacturer, gives false.
            var data = new CustomerData { ManufacturerName = "BelviLix", SupportedDBProductClasses = new List<string> { "CoolingBeamType" } };

            Assert.True(data.IsDBProductSupportedByPlugin("belvilix", "CoolingbeamType"));
            Assert.False(data.IsDBProductSupportedByPlugin("BelviLix", "dSilencerType"));
            Assert.False(data.IsDBProductSupportedByPlugin("Other", "CoolingBeamType"));
        }
    }
}
