/*
 * Turns each plug-in request into an XML element string and passes it to MagiCOM. Callers get the
 * shared object from GetMagiComUtilsInstance, and every member reaches the server through Mc. Part
 * attributes are read and written by handle and path, with conversion between text and typed
 * values done in the invariant culture. Project queries go through Query, which sends an element
 * built by Xml to ManageCalculationDatabase and parses the reply. Part creation goes through
 * CreatePart, and the product, stub, move and erase requests each call their own MagiCOM method
 * with the element's text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Media.Media3D;
using System.Xml.Linq;

using BelviLix.Plugins.AutoCAD.Utils;

namespace BelviLix.Plugins.MagiCOM
{
    /// <summary>
    /// The plug-ins' layer over MagiCOM; one shared instance, whose MagiCOM is created on first use.
    /// Requests are built by Xml: one element named after the request with its values as
    /// attributes; ManageCalculationDatabase answers with an element of the same name.
    /// </summary>
    public class MagiComUtils
    {
        public enum SystemTypeName
        {
            RADIATORS,
            FANCOILS,
            RADIANT
        }

        /// <summary>
        /// Server binary variable that carries a product database stream.
        /// </summary>
        const int QpdBinVariable = 0;

        /// <summary>
        /// Set by the first GetMagiComUtilsInstance call and never reset afterwards.
        /// </summary>
        static MagiComUtils mInstance = null;

        /// <summary>
        /// Stays null until Mc is first read, so creating a MagiComUtils never contacts the server
        /// by itself.
        /// </summary>
        MagiCOM mMc = null;

        /// <summary>
        /// Creates the instance on the first call and returns that same instance on every later
        /// call, so all callers share one MagiCOM connection.
        /// </summary>
        public static MagiComUtils GetMagiComUtilsInstance()
        {
            if (mInstance == null)
            {
                mInstance = new MagiComUtils();
            }
            return mInstance;
        }

        /// <summary>
        /// Throws ApplicationException while the server is not running; MagiCOM's calls throw
        /// MagiCOMException for an error result.
        /// </summary>
        MagiCOM Mc
        {
            get
            {
                if (mMc == null)
                {
                    // If the MagiCOM constructor throws, mMc stays null, so the next access tries
                    // to create the connection again.
                    mMc = new MagiCOM();
                }
                return mMc;
            }
        }

        public int GetVersion()
        {
            // Goes through Mc, so this may be the call that first creates the connection, and it
            // can throw ApplicationException.
            return Mc.GetVersion();
        }

        /// <summary>
        /// False when the server is not running or older than minVersion; with showMessage the
        /// reason goes to the command line.
        /// </summary>
        public bool IsBelviLixLoaded(int minVersion, bool showMessage)
        {
            // reason stays null only when the version check passed; its value decides both the
            // message and the return value.
            string reason = null;
            try
            {
                int version = GetVersion();
                // Example: with minVersion 5 and version 4 loaded, reason is set and the result is
                // false; version 5 or 6 passes.
                if (version < minVersion)
                {
                    reason = "BelviLix version " + minVersion + " or later is required; version " + version + " is loaded.";
                }
            }
            catch (ApplicationException ex)
            {
                // The exception text becomes the reason, for example when the connection cannot be
                // created.
                reason = ex.Message;
            }
            if (reason != null && showMessage)
            {
                // The message is written only on request; the returned value is the same either
                // way.
                ACADUtils.WriteMessage(reason);
            }
            return reason == null;
        }

        /// <summary>
        /// Reads a part attribute as T: Point3D and Vector3D through GetPartAttPoint, double and
        /// float through GetPartAttDouble, others from the text (enums by name or number).
        /// </summary>
        public T GetPartAttribute<T>(string handle, string xpath)
        {
            Type type = typeof(T);
            // Matches any type in the WPF 3D namespace. GetPartAttributePoint builds a Point3D for
            // Point3D and a Vector3D for every other type there, so T must be one of those two or
            // the cast fails.
            if (type.Namespace == "System.Windows.Media.Media3D")
            {
                return (T)GetPartAttributePoint(type, handle, xpath);
            }
            if (type == typeof(double) || type == typeof(float))
            {
                double number;
                Mc.GetPartAttDouble(handle, xpath, out number);
                // A float is read as a double and narrowed here, so 0.1 becomes 0.1f.
                return (T)Convert.ChangeType(number, type);
            }
            string value;
            // Every remaining type starts from the attribute's text.
            Mc.GetPartAtt(handle, xpath, out value);
            if (type.IsEnum)
            {
                // Enum.Parse accepts a member name or a numeric string and is case-sensitive; text
                // that is neither throws ArgumentException.
                return (T)Enum.Parse(type, value);
            }
            // The invariant culture keeps "." as the decimal separator, so "1.5" parses the same
            // on any system locale; for a string T the text is returned unchanged.
            return (T)Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Returns defaultValue when the attribute cannot be read.
        /// </summary>
        public T GetPartAttribute<T>(string handle, string xpath, T defaultValue)
        {
            try
            {
                // Only MagiCOMException and ApplicationException become defaultValue; conversion
                // errors such as FormatException or OverflowException still propagate.
                return GetPartAttribute<T>(handle, xpath);
            }
            catch (MagiCOMException)
            {
                return defaultValue;
            }
            catch (ApplicationException)
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Kept apart from GetPartAttribute so that the generic method loads without WPF.
        /// </summary>
        object GetPartAttributePoint(Type type, string handle, string xpath)
        {
            double x, y, z;
            // All three coordinates come back in one call, whichever type is then built.
            Mc.GetPartAttPoint(handle, xpath, out x, out y, out z);
            if (type == typeof(Point3D))
            {
                return new Point3D(x, y, z);
            }
            return new Vector3D(x, y, z);
        }

        public void SetPartAttribute<T>(string handle, string xpath, T value)
        {
            // The value is written as invariant-culture text, so 2.5 is sent as "2.5", the form
            // GetPartAttribute parses back; a null value is sent as an empty string.
            Mc.SetPartAtt(handle, xpath, Convert.ToString(value, CultureInfo.InvariantCulture));
        }

        public string GetPartHyperlink(string handle)
        {
            return GetPartAttribute<string>(handle, "/part/product/hyperlink");
        }

        public string GetPackageMainPart(string handle)
        {
            return GetPartAttribute<string>(handle, "/part/package/mainpart");
        }

        /// <summary>
        /// The other parts of the package of the given part.
        /// </summary>
        public AcadHandlesList GetPackagePartList(string handle)
        {
            string handles;
            // The answer is a single string of handles separated by spaces.
            Mc.SelectPart(Xml("PackageParts", "Handle", handle).ToString(), out handles);
            AcadHandlesList parts = new AcadHandlesList();
            // RemoveEmptyEntries drops repeated, leading and trailing spaces, so " 1A  2B " gives
            // two handles and an empty answer gives an empty list.
            parts.AddRange(handles.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
            return parts;
        }

        public bool IsPartOfType(string handle, string partType)
        {
            // Ordinal string equality, so case must match exactly.
            return GetPartAttribute<string>(handle, "/part/type/define") == partType;
        }

        public bool IsPartOfType(string handle, uint productTypeId)
        {
            // The id is parsed from text as uint, so a negative or non-numeric id throws instead
            // of returning false.
            return GetPartAttribute<uint>(handle, "/part/qpdclass/producttype/id") == productTypeId;
        }

        public bool IsPartRectangular(string handle)
        {
            // Only the first connection's shape is checked: 1 means rectangular, the same code as
            // ShapeID on connection stubs, and any other id gives false.
            return GetPartAttribute<int>(handle, "/part/connection[0]/ductsize/shape/id") == 1;
        }

        public bool IsPartOfManufacturer(string handle, string manufacturer)
        {
            return GetPartAttribute<string>(handle, "/part/product/manufacturer") == manufacturer;
        }

        public List<BelviLixProjectSystem> GetSystems(string systemType)
        {
            // Only the exact strings "Cooling" and "Heating" map to a pipe system type; any other
            // string, such as "ductwork", gives NONE for every system returned.
            Utils.PipeSystemType pipeSystemType = systemType == "Cooling" ? Utils.PipeSystemType.COOLING :
                systemType == "Heating" ? Utils.PipeSystemType.HEATING : Utils.PipeSystemType.NONE;
            // Each System child of the reply becomes one entry in reply order. A missing ID or
            // Name gives null, while a missing Index or TypeID makes the int cast throw.
            return Query(Xml("Systems", "Type", systemType)).Elements("System").Select(system => new BelviLixProjectSystem()
            {
                ID = (string)system.Attribute("ID"),
                Name = (string)system.Attribute("Name"),
                Index = (int)system.Attribute("Index"),
                SystemTypeID = (MagiDefines.EWA_SystemType)(int)system.Attribute("TypeID"),
                PipeSystemType = pipeSystemType
            }).ToList();
        }

        public List<BelviLixProjectSystem> GetVentilationSystems()
        {
            // Because "ductwork" is neither Cooling nor Heating, each system returned has
            // PipeSystemType NONE.
            return GetSystems("ductwork");
        }

        public List<BelviLixProjectSystem> GetCoolingAndHeatingSystems()
        {
            // Makes two separate queries: the cooling systems come first, then the heating
            // systems.
            List<BelviLixProjectSystem> systems = GetSystems("Cooling");
            systems.AddRange(GetSystems("Heating"));
            return systems;
        }

        public List<MagiProjDuctSerie> GetDuctSeries()
        {
            // Each Serie element becomes a duct series whose sizes are its Size children, all in
            // reply order.
            return Query(Xml("DuctSeries")).Elements("Serie").Select(serie => new MagiProjDuctSerie(
                (string)serie.Attribute("ID"), (string)serie.Attribute("Name"), (string)serie.Attribute("UserCode"),
                serie.Elements("Size").Select(size => new MagiProjPipeSerieSize((string)size.Attribute("Name"))).ToList())).ToList();
        }

        public bool BelviLixSupportsSoundAttenuationCalc()
        {
            // The nullable cast turns a missing Supported attribute into false. A present
            // attribute must be an XML boolean (true, false, 1 or 0) or the cast throws.
            return (bool?)Query(Xml("SoundAttenuationCalc")).Attribute("Supported") ?? false;
        }

        public int FindVariantSizeIndexFromFamily(string className, string id, string variantId)
        {
            // Unlike the Supported check above, a missing Value attribute throws here.
            return (int)Query(Xml("VariantSizeIndex", "Class", className, "ID", id, "VariantID", variantId)).Attribute("Value");
        }

        public void GetPipingSystemsFlowUnitAndLabel(out string unit, out string label)
        {
            GetUnitAndLabel("Piping", "Flow", out unit, out label);
        }

        public void GetPipingSystemsPressureUnitAndLabel(out string unit, out string label)
        {
            GetUnitAndLabel("Piping", "Pressure", out unit, out label);
        }

        public void GetPipingSystemsTemperatureUnitAndLabel(out string unit, out string label)
        {
            GetUnitAndLabel("Piping", "Temperature", out unit, out label);
        }

        public void GetWaterSystemsFlowUnitAndLabel(out string unit, out string label)
        {
            GetUnitAndLabel("Water", "Flow", out unit, out label);
        }

        public void GetWaterSystemsPressureUnitAndLabel(out string unit, out string label)
        {
            GetUnitAndLabel("Water", "Pressure", out unit, out label);
        }

        public void GetWaterSystemsTemperatureUnitAndLabel(out string unit, out string label)
        {
            GetUnitAndLabel("Water", "Temperature", out unit, out label);
        }

        public void GetSprinklerSystemsFlowUnitAndLabel(out string unit, out string label)
        {
            GetUnitAndLabel("Sprinkler", "Flow", out unit, out label);
        }

        public void GetSprinklerSystemsPressureUnitAndLabel(out string unit, out string label)
        {
            GetUnitAndLabel("Sprinkler", "Pressure", out unit, out label);
        }

        public void GetSprinklerSystemsTemperatureUnitAndLabel(out string unit, out string label)
        {
            GetUnitAndLabel("Sprinkler", "Temperature", out unit, out label);
        }

        void GetUnitAndLabel(string systems, string quantity, out string unit, out string label)
        {
            // Each call is its own query, so each of the nine public wrappers above makes a
            // separate round trip; a missing Value or Label comes back as null.
            XElement result = Query(Xml("Unit", "Systems", systems, "Quantity", quantity));
            unit = (string)result.Attribute("Value");
            label = (string)result.Attribute("Label");
        }

        /// <summary>
        /// Adds the products of a product database file to the project; returns the MagiCOM error code.
        /// </summary>
        public int AddDeviceToBelviLixProject(string qpdFileName, string className, string userCode, string id, string variantId = null)
        {
            // A null variantId is left out of the request instead of being sent as an empty
            // attribute.
            return Mc.ManageProductData(Xml("AddProduct", "File", qpdFileName, "Class", className, "UserCode", userCode,
                "ID", id, "VariantID", variantId).ToString());
        }

        /// <summary>
        /// As above, with the database passed to the server in its binary variable as hex.
        /// </summary>
        public int AddDeviceToBelviLixProject(MemoryStream qpdStream, string className, string userCode, string id, string variantId = null)
        {
            // ToArray copies the whole buffer, whatever the stream's current position is.
            byte[] data = qpdStream.ToArray();
            // The size is set first, then the data is sent as hex text with two characters per
            // byte, so the bytes 0x0A and 0xFF become "0AFF".
            Mc.SetBinVariableSize(QpdBinVariable, data.Length);
            try
            {
                Mc.SetBinVariableData(QpdBinVariable, 0, BitConverter.ToString(data).Replace("-", string.Empty));
                return Mc.ManageProductData(Xml("AddProduct", "BinVariable", QpdBinVariable, "Class", className, "UserCode", userCode,
                    "ID", id, "VariantID", variantId).ToString());
            }
            finally
            {
                // Runs on every path, so the binary variable is released even when
                // SetBinVariableData or ManageProductData throws.
                Mc.FreeBinVariable(QpdBinVariable);
            }
        }

        public void LinkStubToProduct(string stubHandle, string id, string variantId, string linkType)
        {
            // The error code returned by ManageProductData is discarded here.
            Mc.ManageProductData(Xml("LinkStub", "Stub", stubHandle, "ID", id, "VariantID", variantId, "Type", linkType).ToString());
        }

        public string CreateClimateBeam(string className, string userCode, string id, string variantId, string systemId,
            Point3D position, Vector3D direction, Vector3D normal, double airFlow,
            string coolingSystemId, double coolingPower, string heatingSystemId, double heatingPower)
        {
            // The position, direction and normal go out in Xml's point form, and any null id or
            // code is left out of the request.
            return CreatePart(Xml("ClimateBeam", "Class", className, "UserCode", userCode, "ID", id, "VariantID", variantId,
                "SystemID", systemId, "Position", position, "Direction", direction, "Normal", normal, "AirFlow", airFlow,
                "CoolingSystemID", coolingSystemId, "CoolingPower", coolingPower, "HeatingSystemID", heatingSystemId,
                "HeatingPower", heatingPower));
        }

        public string CreateAirTerminalDevice(string className, string userCode, string id, string variantId, int typeDefine,
            string systemId, Point3D position, Vector3D direction, Vector3D normal, double airFlow, int angle, int quantity)
        {
            // Every value-type argument is always sent, so only the string arguments can drop out
            // of the request.
            return CreatePart(Xml("AirTerminalDevice", "Class", className, "UserCode", userCode, "ID", id, "VariantID", variantId,
                "Type", typeDefine, "SystemID", systemId, "Position", position, "Direction", direction, "Normal", normal,
                "AirFlow", airFlow, "Angle", angle, "Quantity", quantity));
        }

        /// <summary>
        /// Creates the parts that group the given parts under mainHandle; returns the package handle.
        /// </summary>
        public string CreateProductPackage(string mainHandle, AcadHandlesList handles, string selection, string visibility,
            string connections, string description)
        {
            // handles becomes one Parts attribute; the two handles 1A and 2B give Parts="1A 2B".
            return CreatePart(Xml("ProductPackage", "MainPart", mainHandle, "Parts", handles, "Selection", selection,
                "Visibility", visibility, "Connections", connections, "Description", description));
        }

        /// <summary>
        /// Creates a connection stub on the part, with one Connection element per stub.
        /// </summary>
        public string CreateConnectionStub(string stubType, string handle, int systemId, int systemType, string userCode,
            double airFlow, double pressureDrop, double flowRef, double dpRef, double soundPower, List<double> soundPowerSpectrum,
            List<double> acousticAttenuation, List<BelviLixConnectionStub> connections)
        {
            // The two lists become space-separated attributes. A null list, like a null userCode,
            // leaves its attribute out.
            XElement request = Xml("ConnectionStub", "Type", stubType, "Part", handle, "SystemID", systemId, "SystemType", systemType,
                "UserCode", userCode, "AirFlow", airFlow, "PressureDrop", pressureDrop, "FlowRef", flowRef, "DpRef", dpRef,
                "SoundPower", soundPower, "SoundPowerSpectrum", soundPowerSpectrum, "Attenuation", acousticAttenuation);
            // Connection children follow the list's order, since nothing here sorts by Id;
            // connections must not be null.
            foreach (BelviLixConnectionStub stub in connections)
            {
                // SysType is sent as its number. Width, Height and Diameter are all sent, whatever
                // the shape.
                request.Add(Xml("Connection", "ID", stub.Id, "Position", stub.Position, "Direction", stub.Direction,
                    "Normal", stub.Normal, "SystemType", (int)stub.SysType, "Shape", stub.ShapeID, "Width", stub.Width,
                    "Height", stub.Height, "Diameter", stub.Diameter));
            }
            string stubHandle;
            Mc.CreateConnectionStub(request.ToString(), out stubHandle);
            return stubHandle;
        }

        public void ErasePart(AcadHandlesList handles)
        {
            // An empty handle list still sends a request, with an empty Handles attribute.
            Mc.ErasePart(Xml("Erase", "Handles", handles).ToString());
        }

        public void MovePart(AcadHandlesList handles, Vector3D displacement)
        {
            // The displacement (1, 2, 0) is sent as "1,2,0".
            Mc.MovePart(Xml("Move", "Handles", handles, "Displacement", displacement).ToString());
        }

        string CreatePart(XElement request)
        {
            string handle;
            // Returns the handle that MagiCOM reports for the new part.
            Mc.CreatePart(request.ToString(), out handle);
            return handle;
        }

        XElement Query(XElement request)
        {
            string result;
            Mc.ManageCalculationDatabase(request.ToString(), out result);
            // The reply must be one well-formed XML element, or Parse throws XmlException, which
            // no caller here catches.
            return XElement.Parse(result);
        }

        /// <summary>
        /// Builds &lt;root name="value" .../&gt;: values in invariant culture (points and vectors
        /// as "x,y,z"), lists space-separated, null values left out.
        /// </summary>
        static XElement Xml(string root, params object[] nameValuePairs)
        {
            XElement element = new XElement(root);
            // Arguments alternate name and value, so their count must be even or reading i + 1
            // goes out of range.
            for (int i = 0; i < nameValuePairs.Length; i += 2)
            {
                object value = nameValuePairs[i + 1];
                // Strings are excluded because they are IEnumerable of char. Other collections
                // become one space-separated string, so {1.5, 2} gives "1.5 2".
                if (value is IEnumerable && !(value is string))
                {
                    value = string.Join(" ", ((IEnumerable)value).Cast<object>().Select(item => Convert.ToString(item, CultureInfo.InvariantCulture)));
                }
                // A null value leaves the attribute out entirely, but an empty collection still
                // gives an empty attribute.
                if (value != null)
                {
                    // SetAttributeValue replaces any earlier attribute with the same name, so a
                    // repeated name keeps only its last value.
                    element.SetAttributeValue((string)nameValuePairs[i], Convert.ToString(value, CultureInfo.InvariantCulture));
                }
            }
            return element;
        }
    }
}
