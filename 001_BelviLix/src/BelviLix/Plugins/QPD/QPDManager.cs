using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

using BelviLix.Plugins.Models.Pump;
using BelviLix.Plugins.Models.Ventilation;

namespace BelviLix.Plugins.QPD
{
    /// <summary>
    /// Product records in a QPD database: an XML file of Record elements (Table, ID, Class, Variant;
    /// children ProductCode (Area), Attribute (Id), Qmodel (base64), DpCurve (FlowRef, DpRef),
    /// Attenuation (values), DimData (Shape, Height, Width)). Reads go to the open product database,
    /// writes to the temporary database, whose file is written at each change.
    /// </summary>
    public class QPDManager
    {
        /// <summary>
        /// Record table (and service id) of each QPD class; the exhaust and outdoor tables are the
        /// ones the ventilation service reads.
        /// </summary>
        static readonly Dictionary<string, int> mClassTables = new Dictionary<string, int>()
        {
            { "dSupplyType", 1001 },
            { "dExtractType", 1002 },
            { "dExhaustType", 5784897 },
            { "dOutdoorType", 4476737 },
            { "dOtherComponentType", 1005 },
            { "dFlowDamperType", 1006 },
            { "dFlowdamperType", 1006 },
            { "CoolingBeamType", 1007 }
        };

        /// <summary>
        /// The product database of the plug-in, beside its assembly.
        /// </summary>
        static readonly string ProductDatabaseFileName =
            Path.Combine(Path.GetDirectoryName(typeof(QPDManager).Assembly.Location), "Products.qpd");

        XElement mDatabase = null;
        XElement mTempDatabase = null;
        string mTempFileName = null;
        /// <summary>
        /// The record FetchEqualRec positioned on.
        /// </summary>
        XElement mRecord = null;

        /// <summary>
        /// Service id (and record table) of a QPD class; 0 for an unknown class.
        /// </summary>
        public static int MagiQpdSrvClassId(string className)
        {
            int table;
            return mClassTables.TryGetValue(className, out table) ? table : 0;
        }

        /// <summary>
        /// Opens the product database of the plug-in; empty when its file does not exist.
        /// </summary>
        public void OpenDb()
        {
            mDatabase = File.Exists(ProductDatabaseFileName) ? XElement.Load(ProductDatabaseFileName) : new XElement("QpdDatabase");
        }

        public void OpenDb(MemoryStream stream)
        {
            mDatabase = Load(stream);
        }

        /// <summary>
        /// Creates a new temporary database file and sets the product's QpdTempFileName. A pump's
        /// database is loaded from its QpdMemoryStream when it has one (Existing), otherwise it
        /// starts empty (New).
        /// </summary>
        public void OpenTempDb<T>(ref T product)
        {
            mTempFileName = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString() + ".qpd");
            mTempDatabase = new XElement("QpdDatabase");
            AirDevice airDevice = product as AirDevice;
            if (airDevice != null)
            {
                airDevice.QpdTempFileName = mTempFileName;
            }
            Models.Pump.Pump pump = product as Models.Pump.Pump;
            if (pump != null)
            {
                pump.QpdTempFileName = mTempFileName;
                if (pump.QpdMemoryStream != null)
                {
                    mTempDatabase = Load(pump.QpdMemoryStream);
                }
                pump.SetTempDatabaseDataSource(pump.QpdMemoryStream != null ? TempDatabaseDataSource.Existing : TempDatabaseDataSource.New);
            }
            mTempDatabase.Save(mTempFileName);
        }

        /// <summary>
        /// Writes a record for the device and one for each variant.
        /// </summary>
        public void CreateAirDeviceRecords(AirDevice airDevice)
        {
            AddRecord(airDevice.Class, airDevice.ID, false, airDevice.ProductCodes);
            foreach (AirDeviceVariant variant in airDevice.Variants)
            {
                AddRecord(airDevice.Class, variant.ID, true, variant.ProductCodes);
            }
            mTempDatabase.Save(mTempFileName);
        }

        public void CreatePumpRecords(Models.Pump.Pump pump)
        {
            AddRecord(pump.Class, pump.ID, false, null);
            foreach (PumpVariant variant in pump.Variants)
            {
                AddRecord(pump.Class, variant.ID, true, variant.ProductCodes);
            }
            mTempDatabase.Save(mTempFileName);
        }

        /// <summary>
        /// Copies the records of the device and its variants from the open database into the
        /// temporary one; with no database open, the device's QpdMemoryStream (or else the product
        /// database) is opened first.
        /// </summary>
        public void CopyAirDeviceRecords(ref AirDevice airDevice)
        {
            if (mDatabase == null)
            {
                if (airDevice.QpdMemoryStream != null)
                {
                    OpenDb(airDevice.QpdMemoryStream);
                }
                else
                {
                    OpenDb();
                }
            }
            List<string> ids = airDevice.Variants.Select(variant => variant.ID).ToList();
            ids.Add(airDevice.ID);
            mTempDatabase.Add(mDatabase.Elements("Record").Where(record => ids.Contains((string)record.Attribute("ID"))));
            mTempDatabase.Save(mTempFileName);
        }

        /// <summary>
        /// Returns the ID of the first record of the class with the product code (in the given
        /// area; "" for any), or string.Empty.
        /// </summary>
        public string FindRecordIDWithProductCode(string productCode, string className, bool isVariant, string area)
        {
            XElement found = mDatabase.Elements("Record").FirstOrDefault(record =>
                (string)record.Attribute("Class") == className && (bool)record.Attribute("Variant") == isVariant &&
                record.Elements("ProductCode").Any(code => code.Value == productCode && (area == "" || (string)code.Attribute("Area") == area)));
            return found == null ? string.Empty : (string)found.Attribute("ID");
        }

        /// <summary>
        /// Positions on the record; false when there is none.
        /// </summary>
        public bool FetchEqualRec(uint table, string id)
        {
            mRecord = FindRecord(table, id);
            return mRecord != null;
        }

        /// <summary>
        /// Returns the Qmodel of the record, or null.
        /// </summary>
        public MemoryStream GetQmodelStreamForRecord(uint table, string id)
        {
            XElement record = FindRecord(table, id);
            XElement qmodel = record == null ? null : record.Element("Qmodel");
            return qmodel == null ? null : new MemoryStream(Convert.FromBase64String(qmodel.Value));
        }

        /// <summary>
        /// Returns the attribute of the current record, or string.Empty.
        /// </summary>
        public string GetStringAttribute(short id)
        {
            XElement attribute = mRecord.Elements("Attribute").FirstOrDefault(element => (int)element.Attribute("Id") == id);
            return attribute == null ? string.Empty : attribute.Value;
        }

        public DpCurve GetDpCurveAttribute()
        {
            XElement curve = mRecord.Element("DpCurve");
            if (curve == null)
            {
                return new DpCurve();
            }
            return new DpCurve() { FlowRef = (double)curve.Attribute("FlowRef"), DpRef = (double)curve.Attribute("DpRef") };
        }

        /// <summary>
        /// Returns the attenuation values of the current record, or null when it has none.
        /// </summary>
        public List<double> GetAttenuationAttribute()
        {
            XElement attenuation = mRecord.Element("Attenuation");
            if (attenuation == null)
            {
                return null;
            }
            return attenuation.Value.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(value => double.Parse(value, CultureInfo.InvariantCulture)).ToList();
        }

        /// <summary>
        /// Reads the connection dimensions of the current record; false when it has none.
        /// </summary>
        public bool GetConnectionInfoFromAirDeviceDimData(out int shape, out double height, out double width)
        {
            XElement dimData = mRecord.Element("DimData");
            shape = dimData == null ? 0 : (int)dimData.Attribute("Shape");
            height = dimData == null ? 0.0 : (double)dimData.Attribute("Height");
            width = dimData == null ? 0.0 : (double)dimData.Attribute("Width");
            return dimData != null;
        }

        /// <summary>
        /// Closes the temporary and the product database.
        /// </summary>
        public void CloseDB()
        {
            mTempDatabase = null;
            mTempFileName = null;
            CloseDatabase();
        }

        /// <summary>
        /// Closes the product database.
        /// </summary>
        public void CloseDatabase()
        {
            mDatabase = null;
            mRecord = null;
        }

        public void DeleteDB(string fileName)
        {
            File.Delete(fileName);
        }

        static XElement Load(MemoryStream stream)
        {
            stream.Position = 0;
            return XElement.Load(stream);
        }

        XElement FindRecord(uint table, string id)
        {
            return mDatabase.Elements("Record").FirstOrDefault(record =>
                (uint)record.Attribute("Table") == table && (string)record.Attribute("ID") == id);
        }

        void AddRecord(string className, string id, bool isVariant, List<ProductCode> productCodes)
        {
            mTempDatabase.Add(new XElement("Record",
                new XAttribute("Table", (uint)MagiQpdSrvClassId(className)),
                new XAttribute("ID", id),
                new XAttribute("Class", className),
                new XAttribute("Variant", isVariant),
                productCodes == null ? null : productCodes.Select(code => new XElement("ProductCode", new XAttribute("Area", code.Area), code.Value))));
        }
    }
}
