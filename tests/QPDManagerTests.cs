/*
 * Tests QPDManager by writing air device records into a temporary database file with OpenTempDb,
 * CreateAirDeviceRecords and CloseDB, then loading the file's bytes with OpenDb and querying them.
 * One device's file is fed back as another device's stream to check record copying. Other tests
 * check whether a pump's temporary database counts as new or existing, and read attributes from an
 * inline XML database. Each temporary file is removed with DeleteDB.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using BelviLix.Plugins.Models.Pump;
using BelviLix.Plugins.Models.Ventilation;
using BelviLix.Plugins.QPD;
using Xunit;

namespace BelviLix.Tests
{
    public class QPDManagerTests
    {
        /// <summary>
        /// Gives one product code with Area "ALL", the area the variant lookup below passes.
        /// </summary>
        static List<ProductCode> Codes(string value)
        {
            return new List<ProductCode>() { new ProductCode() { Area = "ALL", Value = value } };
        }

        /// <summary>
        /// Loads the whole file into memory, so later reads do not keep the file open and DeleteDB
        /// can remove it.
        /// </summary>
        static MemoryStream Read(string fileName)
        {
            return new MemoryStream(File.ReadAllBytes(fileName));
        }

        [Fact]
        public void AirDeviceRecordsAreCreatedFoundCopiedAndDeleted()
        {
            AirDevice device = new AirDevice() { ID = "P1", Class = "dExhaustType", ProductCodes = Codes("PC-1"),
                Variants = new List<AirDeviceVariant>() { new AirDeviceVariant() { ID = "V1", ProductCodes = Codes("VC-1") } } };
            QPDManager manager = new QPDManager();
            // OpenTempDb takes the device by ref, and the test later reads its QpdTempFileName, so
            // that name is expected to be set here.
            manager.OpenTempDb(ref device);
            manager.CreateAirDeviceRecords(device);
            manager.CloseDB();

            // The file is read only after CloseDB, and the test relies on that order to find the
            // records.
            manager.OpenDb(Read(device.QpdTempFileName));
            Assert.Equal("P1", manager.FindRecordIDWithProductCode("PC-1", "dExhaustType", false, ""));
            // A variant's code is found only with the variant flag true, and a lookup under the
            // wrong class gives an empty string, not null.
            Assert.Equal("V1", manager.FindRecordIDWithProductCode("VC-1", "dExhaustType", true, "ALL"));
            Assert.Equal(string.Empty, manager.FindRecordIDWithProductCode("VC-1", "dExhaustType", false, ""));
            Assert.Equal(string.Empty, manager.FindRecordIDWithProductCode("VC-1", "dOutdoorType", true, ""));
            // The same ID matches under 5784897 but not under 4476737, so the table number is part
            // of the match.
            Assert.True(manager.FetchEqualRec(5784897u, "V1"));
            Assert.False(manager.FetchEqualRec(4476737u, "V1"));
            manager.CloseDatabase();

            // The copy has no product codes of its own, so finding V1 below shows the codes came
            // over from the source stream.
            AirDevice copy = new AirDevice() { ID = "P1", Class = "dExhaustType", QpdMemoryStream = Read(device.QpdTempFileName),
                Variants = new List<AirDeviceVariant>() { new AirDeviceVariant() { ID = "V1" } } };
            QPDManager copier = new QPDManager();
            copier.OpenTempDb(ref copy);
            copier.CopyAirDeviceRecords(ref copy);
            copier.CloseDB();
            Assert.NotEqual(device.QpdTempFileName, copy.QpdTempFileName);
            copier.OpenDb(Read(copy.QpdTempFileName));
            Assert.Equal("V1", copier.FindRecordIDWithProductCode("VC-1", "dExhaustType", true, ""));

            manager.DeleteDB(device.QpdTempFileName);
            manager.DeleteDB(copy.QpdTempFileName);
            Assert.False(File.Exists(device.QpdTempFileName) || File.Exists(copy.QpdTempFileName));
        }

        [Fact]
        public void PumpTempDatabaseIsNewOrLoadedFromItsStream()
        {
            Pump pump = new Pump();
            QPDManager manager = new QPDManager();
            manager.OpenTempDb(ref pump);
            manager.CloseDB();
            // No QpdMemoryStream gives New, and a stream taken from an earlier file gives
            // Existing.
            Assert.Equal(TempDatabaseDataSource.New, pump.GetTempDatabaseDataSource());

            Pump existing = new Pump() { QpdMemoryStream = Read(pump.QpdTempFileName) };
            manager.OpenTempDb(ref existing);
            manager.CloseDB();
            Assert.Equal(TempDatabaseDataSource.Existing, existing.GetTempDatabaseDataSource());

            manager.DeleteDB(pump.QpdTempFileName);
            manager.DeleteDB(existing.QpdTempFileName);
        }

        [Fact]
        public void CurrentRecordDataIsRead()
        {
            string database = "<QpdDatabase><Record Table='4476737' ID='V2' Class='dOutdoorType' Variant='true'>" +
                "<Attribute Id='1507'>L=100</Attribute><Qmodel>AQI=</Qmodel><DpCurve FlowRef='50' DpRef='20.5'/>" +
                "<Attenuation>1 2.5 3</Attenuation><DimData Shape='1' Height='200' Width='300'/></Record></QpdDatabase>";
            QPDManager manager = new QPDManager();
            manager.OpenDb(new MemoryStream(Encoding.UTF8.GetBytes(database)));
            // The Qmodel text is expected back as the two bytes 1 and 2, and it is looked up by
            // table and ID without a prior fetch.
            Assert.Equal(new byte[] { 1, 2 }, manager.GetQmodelStreamForRecord(4476737u, "V2").ToArray());
            // The getters below read the record fetched here, and an absent attribute id gives an
            // empty string.
            Assert.True(manager.FetchEqualRec(4476737u, "V2"));
            Assert.Equal("L=100", manager.GetStringAttribute(1507));
            Assert.Equal(string.Empty, manager.GetStringAttribute(1));
            Assert.Equal(20.5, manager.GetDpCurveAttribute().DpRef);
            Assert.Equal(new List<double>() { 1, 2.5, 3 }, manager.GetAttenuationAttribute());
            Assert.True(manager.GetConnectionInfoFromAirDeviceDimData(out int shape, out double height, out double width));
            // The int shape is widened to double so all three values compare in one array.
            Assert.Equal(new double[] { 1, 200, 300 }, new double[] { shape, height, width });
        }
    }
}
