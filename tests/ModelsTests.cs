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
        private static T Product<T>(T device, AirDeviceVariant variant) where T : AirDevice
        {
            device.ID = "P1";
            device.Class = "dSupplyType";
            device.ProductCodes = new List<ProductCode> { new ProductCode { Area = "ALL", Value = "PC-1" } };
            variant.ID = "V1";
            variant.AirFlow = 42.5;
            variant.ProductCodes = new List<ProductCode> { new ProductCode { Area = "ALL", Value = "PC-1-100" } };
            device.Variants = new List<AirDeviceVariant> { variant };
            return device;
        }

        [Fact]
        public void ProductsWrittenAsXmlAreReadBackWithTheirType()
        {
            var beamVariant = new ClimateBeamVariant
            {
                CoolingPower = 800, HeatingPower = 300,
                CoolingSystem = new BelviLixProjectSystem { ID = "C7", SystemTypeID = Plugins.MagiDefines.EWA_SystemType.Cooling, PipeSystemType = Utils.PipeSystemType.Cooling }
            };
            var written = new Dictionary<string, AirDevice>
            {
                { XmlSerializeUtils.SerializeObject(Product(new AirDevice(), new AirDeviceVariant())), new AirDevice() },
                { XmlSerializeUtils.SerializeObject<ClimateBeam>(Product(new ClimateBeam(), beamVariant)), new ClimateBeam() },
                { XmlSerializeUtils.SerializeObject(Product(new FlowDamper(), new AirDeviceVariant())), new FlowDamper() },
                { XmlSerializeUtils.SerializeObject<AirDevice>(Product(new Silencer(), new AirDeviceVariant())), new Silencer() }
            };

            foreach (var pair in written)
            {
                AirDevice read = Utils.DeserializeToProduct(pair.Key);
                Assert.IsType(pair.Value.GetType(), read);
                Assert.Equal("P1", read.ID);
                Assert.Equal("PC-1", read.GetProductCodeAll());
                Assert.Equal("V1", read.GetSelectedVariantId());
                Assert.Equal(42.5, read.GetSelectedVariant().AirFlow);
            }

            var beam = (ClimateBeamVariant)Utils.DeserializeToProduct(written.Keys.ElementAt(1)).Variants[0];
            Assert.Equal(800, beam.CoolingPower);
            Assert.Equal(300, beam.HeatingPower);
            Assert.Equal("C7", beam.CoolingSystem.ID);
            Assert.Equal(Utils.PipeSystemType.COOLING, beam.CoolingSystem.PipeSystemType);
            Assert.Null(beam.HeatingSystem);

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

            var read = XmlSerializeUtils.DeserializeObject<AirDevicePackage>(XmlSerializeUtils.SerializeObject(package), null);

            Assert.Equal(new byte[] { 1, 2, 3 }, read.Devices[0].QpdMemoryStream.ToArray());
            Assert.Equal(new byte[] { 4, 5 }, read.Inlet.QpdMemoryStream.ToArray());
            Assert.Null(read.ExhaustDevice);
        }

        [Fact]
        public void SelectedVariantGivesIdUserCodeProductCodeAndCollarLength()
        {
            var device = new AirDevice
            {
                ProductCodes = new List<ProductCode> { new ProductCode { Area = "SE", Value = "X" }, new ProductCode { Area = "ALL", Value = "D" } },
                Variants = Enumerable.Range(1, 3).Select(i => new AirDeviceVariant
                {
                    ID = "V" + i, UserCode = "U" + i, GeometryModelParams = "D=200;L=" + (i * 50),
                    ProductCodes = new List<ProductCode> { new ProductCode { Area = "ALL", Value = "D-" + i } }
                }).ToList()
            };

            Assert.Equal("V1", device.GetSelectedVariantId());
            Assert.Equal("D", device.GetProductCodeAll());

            device.SetSelectedVariantWithIndex(2);
            Assert.Equal(new[] { "0", "0", "1" }, device.Variants.Select(v => v.Selected));
            Assert.Equal("U3", device.GetSelectedVariantUserCode());
            Assert.Equal("D-3", device.GetSelectedVariantProductCodeAll());
            Assert.Equal(150u, device.GetCollarLengthFromQmodelParams());

            device.SetSelectedVariantId("V9");
            Assert.Equal(new[] { "V1", "V2", "V9" }, device.Variants.Select(v => v.ID));

            device.Variants[2].GeometryModelParams = "D=200";
            Assert.Equal(0u, device.GetCollarLengthFromQmodelParams());
        }

        [Fact]
        public void AirSidesSortSystemsByType()
        {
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
            Assert.Equal(30, sides.ExtractAirSide.Systems.Single().PressureDrop);

            sides.AddSystem("X", EWA_SystemType.EWAST_EXTRACT, 90, 30);
            Assert.True(sides.ExtractAirSide.SystemFound(EWA_SystemType.EWAST_EXTRACT));
        }

        [Fact]
        public void RoomSettingsKeepOnlyValuesAllRoomsShare()
        {
            var rooms = new[] { "H1", "H2" }.Select(heating => XmlSerializeUtils.DeserializeObject<RoomSettings>(
                XmlSerializeUtils.SerializeObject(new RoomSettings { SupplySystemID = "S1", ExtractSystemID = "E1", HeatingSystemID = heating }), null)).ToList();

            RoomSettings merged = new RoomSettings().Validate(rooms);
            Assert.Equal("S1", merged.SupplySystemID);
            Assert.Equal("E1", merged.ExtractSystemID);
            Assert.Null(merged.HeatingSystemID);
            Assert.Null(merged.CoolingSystemID);

            Assert.Equal("H2", new RoomSettings().Validate(rooms.Skip(1).ToList()).HeatingSystemID);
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

            var viewModel = new VentilationSystemsSelectionViewModel("Test", new List<string> { "H", "V", "H", "C" }, systems);

            Assert.Equal(new[] { "V" }, viewModel.VentilationSystems.Select(system => system.ID));
            Assert.Equal(new[] { "H" }, viewModel.HeatingSystems.Select(system => system.ID));
            Assert.Equal(new[] { "C" }, viewModel.CoolingSystems.Select(system => system.ID));
            Assert.Null(viewModel.SelectedVentilationSupplySystem);
            Assert.Equal("V", viewModel.SelectedVentilationExtractSystem.ID);
        }

        [Fact]
        public void ShippedSettingsSupportOwnDatabaseClasses()
        {
            CustomerData data = CustomerData.CustomerSpecificData;
            Assert.True(data.IsDBProductSupportedByPlugin(data.ManufacturerName, "dSupplyType"));
            Assert.True(data.IsDBProductSupportedByPlugin(data.ManufacturerName, "CoolingbeamType"));
            Assert.True(data.IsDBProductSupportedByPlugin(data.ManufacturerName, "dFlowdamperType"));
            Assert.False(data.IsDBProductSupportedByPlugin(data.ManufacturerName, "dSilencerType"));
            Assert.False(data.IsDBProductSupportedByPlugin("Other", "dSupplyType"));
            Assert.Equal(string.Empty, data.Application_CUIX_Filename);
        }
    }
}
