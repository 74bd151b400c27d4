/*
 * Places ventilation products into an AutoCAD drawing through the MagiCOM utility layer and reads
 * them back as device models. A device can be inserted in two ways: a product dialog creates its
 * parts directly, or the code adds it to the project and queues command-line input. Package
 * insertion builds either one device or an exhaust-plus-outdoor combination, groups the parts, and
 * lets the user drag them into place. The qpdManager field is shared, so CreateTempDatabase or
 * InsertAirDevicePackage must assign it before the helpers query, close or delete it. Devices
 * inserted through the dialog carry their serialized model in an xrecord, which GetAirDevice later
 * deserializes and refreshes from live part attributes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Media3D;
using System.IO;
using static BelviLix.Plugins.Utils;
using BelviLix.Plugins.Models;
using BelviLix.Plugins.Models.Ventilation;
using BelviLix.Plugins.AutoCAD.Utils;
using BelviLix.Plugins.Application.Ventilation;
using BelviLix.Plugins.MagiCOM;
using BelviLix.Plugins.Application.ViewModels;
using BelviLix.Plugins.Common;
using BelviLix.Plugins.QPD;
using ModelType = BelviLix.Plugins.Models.Ventilation;
using ObjectId = Autodesk.AutoCAD.DatabaseServices.ObjectId;


namespace BelviLix.Plugins.AutoCAD.Ventilation
{
    using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

    /// <summary>
    /// Implements the ventilation service operations for AutoCAD around one shared database manager
    /// field, which each insert operation reassigns.
    /// </summary>
    public class VentilationACADService : VentilationService
    {
        /// <summary>
        /// Obtained once in the constructor from the shared accessor; every drawing and project
        /// call in this class goes through it.
        /// </summary>
        private MagiComUtils magiCom;
        /// <summary>
        /// Reassigned by CreateTempDatabase and InsertAirDevicePackage; CreateAirDevice,
        /// CreateCombinationDevice and DeleteTempDatabase use whichever manager was assigned last,
        /// so those callers must set it first.
        /// </summary>
        private QPDManager qpdManager;

        /// <summary>
        /// Must be assigned before HandleMcDatabaseProduct is called; when it is null that method
        /// shows a message and returns null instead of looking up the article number.
        /// </summary>
        public VentilationConnectionModule ConnectionModule { get; set; }

        public VentilationACADService()
        {
            magiCom = MagiComUtils.GetMagiComUtilsInstance();
        }

        #region VentilationService implementation

        /// <summary>
        /// Returns the selected variant's combined product code, or null when the dialog is
        /// cancelled or any step throws; errors are shown in a message box rather than rethrown.
        /// With showInsertView the parts are created here and dragged by the user; without it
        /// McCommandLineInsert adds the device to the project and only queues command input, which
        /// runs after this method returns.
        /// </summary>
        public override string InsertAirDevice(AirDevice airDevice, bool showInsertView, PlatformSettings settings = null, object viewConfig = null)
        {
            string productCodeAll = null;
            try
            {
                // The temporary QPD file must exist before the dialog and the project insert,
                // because both go through QpdTempFileName. It is deleted at the end, also when the
                // insert throws.
                CreateTempDatabase(ref airDevice);

                if (showInsertView)
                {
                    // Nothing is inserted when the dialog returns anything but true;
                    // productCodeAll then stays null.
                    if (ShowInsertProductsView(airDevice, settings))
                    {
                        // Get user code of the selected product
                        string selectedVariantUserCode = airDevice.GetSelectedVariantUserCode();

                        // Insert device to BelviLix database
                        magiCom.AddDeviceToBelviLixProject(airDevice.QpdTempFileName, airDevice.Class, selectedVariantUserCode, airDevice.ID);

                        // The selected variant supplies the offset, system and airflow for the
                        // creation branches below.
                        AirDeviceVariant selectedVariant = airDevice.GetSelectedVariant();

                        // Only the climate beam branch replaces this list; the terminal branch
                        // adds its single handle, and the flow damper branch does not use it.
                        AcadHandlesList handles = new AcadHandlesList();
                        string deviceHandle;
                        string xdataSerializedObject;

                        // There are three creation paths: climate beams and generic terminals are
                        // created directly from parameters, while flow dampers are placed by
                        // running a drawing command and then locating the new part.
                        ModelType.ClimateBeam climateBeam = airDevice as ModelType.ClimateBeam;
                        if (climateBeam != null)
                        {
                            // The position is the UCS origin raised by the variant offset along Z;
                            // the direction is the UCS X axis, and the normal is world Z, passed
                            // without transformation.
                            Point3D pos = ACADUtils.TransformByUCSNoInverse(new Point3D(0.0, 0.0, selectedVariant.Offset));
                            ModelType.ClimateBeamVariant beamVariant = (ModelType.ClimateBeamVariant)selectedVariant;
                            // A missing cooling or heating system is passed as the ID "-1", while
                            // the corresponding power is still sent.
                            deviceHandle = magiCom.CreateClimateBeam(airDevice.Class, selectedVariantUserCode, airDevice.ID,
                                        airDevice.GetSelectedVariantId(), selectedVariant.SystemId, pos,
                                        ACADUtils.TransformByUCS(new Vector3D(1.0, 0.0, 0.0)), new Vector3D(0.0, 0.0, 1.0),
                                        selectedVariant.AirFlow, beamVariant.CoolingSystem != null ? beamVariant.CoolingSystem.ID : "-1", beamVariant.CoolingPower,
                                        beamVariant.HeatingSystem != null ? beamVariant.HeatingSystem.ID : "-1", beamVariant.HeatingPower);

                            // The beam's package parts plus the beam itself are jigged together,
                            // so they move as one.
                            handles = magiCom.GetPackagePartList(deviceHandle);
                            handles.Add(deviceHandle);

                            JigglerUtils.Jigg(handles, pos, null);

                            // The beam is serialized with its ClimateBeam type, so reading it back
                            // yields the beam-specific fields.
                            xdataSerializedObject = XmlSerializeUtils.SerializeObject<ModelType.ClimateBeam>(climateBeam);
                        }
                        else
                        {
                            ModelType.FlowDamper flowDamper = airDevice as ModelType.FlowDamper;
                            if (flowDamper != null)
                            {
                                // Taken before the command, so GetHandleOfInsertedProduct can look
                                // only at objects created after it.
                                ObjectId lastObjectId = ACADUtils.GetLastObjectId();

                                // Editor.Command runs the command synchronously, so the new part
                                // exists when the handle search below starts.
                                Application.DocumentManager.MdiActiveDocument.Editor.Command("FLOWDAMPERX", airDevice.ID,
                                        selectedVariant.UserCode);

                                // The part is matched by the variant user code and the device
                                // class.
                                deviceHandle = GetHandleOfInsertedProduct(lastObjectId, airDevice, selectedVariant.UserCode);

                                xdataSerializedObject = XmlSerializeUtils.SerializeObject(flowDamper);
                            }
                            else
                            {
                                // Any other class becomes an air terminal whose type define is
                                // derived from the QPD class name.
                                Point3D pos = ACADUtils.TransformByUCSNoInverse(new Point3D(0.0, 0.0, selectedVariant.Offset));

                                deviceHandle = magiCom.CreateAirTerminalDevice(airDevice.Class, selectedVariantUserCode, airDevice.ID,
                                    airDevice.GetSelectedVariantId(), MagiDefines.GetTypeDefineByQPDClassName(airDevice.Class), selectedVariant.SystemId, pos,
                                    ACADUtils.TransformByUCS(new Vector3D(1.0, 0.0, 0.0)), new Vector3D(0.0, 0.0, 1.0), selectedVariant.AirFlow, 90, 1);

                                handles.Add(deviceHandle);

                                JigglerUtils.Jigg(handles, pos, null);

                                xdataSerializedObject = XmlSerializeUtils.SerializeObject(airDevice);
                            }
                        }

                        // The xrecord written here is what GetAirDevice reads back; its
                        // application and variable names come from the customer-specific data, so
                        // both sides depend on the same settings.
                        CustomerData data = CustomerData.CustomerSpecificData;
                        XDataUtils.SetXrecord(deviceHandle, data.XRecordApplicationName, data.XRecordVariableName, xdataSerializedObject);

                        productCodeAll = airDevice.GetSelectedVariantProductCodeAll();
                    }
                }
                else
                {
                    // Without the dialog, the device goes into the project and its insert command
                    // is queued; the returned code comes from the same variant selection.
                    productCodeAll = McCommandLineInsert(airDevice);
                }
            }
            catch (Exception e)
            {
                // Any exception ends here with a message and a null return, including the empty
                // one that McCommandLineInsert throws when the project insert fails.
                MessageBox.Show("Cannot insert device to BelviLix project." + Environment.NewLine + e.Message,
                              "Air device insert operation", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            finally
            {
                // Runs after success, cancel or failure, and uses the manager that
                // CreateTempDatabase assigned.
                DeleteTempDatabase(airDevice);
            }

            return productCodeAll;
        }

        /// <summary>
        /// Builds a single device or an exhaust-and-outdoor combination, groups the parts into one
        /// product package and lets the user place it. Returns the first variant's combined product
        /// code of the created device (for a combination, the exhaust device), or empty when
        /// creation, placement or any other step fails.
        /// </summary>
        public override string InsertAirDevicePackage(AirDevicePackage package)
        {
            AcadHandlesList allHandles = new AcadHandlesList();
            // Stays empty until a device is created; on success it is the package head passed to
            // CreateProductPackage.
            string handle = string.Empty;
            string retVal = string.Empty;

            try
            {
                // A fresh manager for this package; CreateAirDevice and CreateCombinationDevice
                // open databases on it and leave them open for later lookups, and the finally
                // block closes it.
                qpdManager = new QPDManager();

                // Only device counts of one and two create devices; any other count leaves handle
                // empty.
                switch (package.Devices.Count)
                {
                    case 1:
                        // retVal receives the variant product code through the ref parameter and
                        // becomes the return value on success.
                        handle = CreateAirDevice(package, package.Devices.First(), ref retVal);
                        if (handle == string.Empty)
                        {
                            // Thrown only to reach the catch below, which turns it into an empty
                            // return.
                            throw new Exception();
                        }

                        allHandles.Add(handle);

                        // The roof inlet parts are added to allHandles, so they join both the
                        // package and the jig.
                        if (package.IncludesRoofInlet)
                        {
                            RoofInletService roofInletCreator = new RoofInletService(qpdManager, this);
                            roofInletCreator.CreateRoofInlet(package, handle, ref allHandles);
                        }
                        break;
                    case 2:
                        // Creates the exhaust device, its outdoor connection stub and any roof
                        // inlet, collecting all their handles.
                        handle = CreateCombinationDevice(package, ref allHandles, ref retVal);
                        if (handle == string.Empty)
                        {
                            throw new Exception();
                        }
                        break;
                }

                // The first device's handle is the package head; the remaining arguments are fixed
                // options.
                magiCom.CreateProductPackage(handle, allHandles, "All", "Hide", "All", string.Empty);

                // The user drags every collected part from the UCS origin; if the jig does not
                // succeed, all created parts are erased and empty is returned.
                if (JigglerUtils.Jigg(allHandles, ACADUtils.TransformByUCSNoInverse 
                    (new Point3D(0.0, 0.0, 0.0)), null) != JigglerUtils.JigglingResult.Success)
                {
                    magiCom.ErasePart(allHandles);
                    return string.Empty;
                }

                // The label is created after the jig and reads the head part's position, so it
                // follows the final placement.
                if (package.CreateInfoText)
                {
                    CreateInfoTextForAirDevicePackage(package, handle);
                }
            }
            catch (Exception)
            {
                // Any failure, including a device that could not be created, returns empty.
                return string.Empty;
            }
            finally
            {
                // Closes whatever database the last helper opened, also on the early empty returns
                // inside the try.
                qpdManager.CloseDatabase();
            }

            return retVal;
        }

        /// <summary>
        /// Returns the device stored on the selected part, or null when nothing usable is selected
        /// or any step throws. A preselection of exactly one object is used directly; otherwise the
        /// user is prompted and only the first picked object is read.
        /// </summary>
        public override AirDevice GetAirDevice()
        {
            try
            {
                CustomerData custData = CustomerData.CustomerSpecificData;

                // If only one object from AutoCAD selection is selected, return it directly
                if (ACADUtils.SingleObjectSelected(out string selection))
                {
                    if (!string.IsNullOrEmpty(selection))
                    {
                        // The xrecord holds the serialized device written when it was inserted
                        // through the dialog.
                        string xrecord = XDataUtils.GetXrecord(selection, custData.XRecordApplicationName, custData.XRecordVariableName);
                        if (string.IsNullOrEmpty(xrecord))
                        {
                            // Parts without an xrecord are rebuilt from database attributes only
                            // when the customer data allows it; otherwise the empty string goes on
                            // to the deserializer.
                            if (custData.SupportMcDatabaseProducts)
                                // There is not serialized data -> select via McDatabase
                                return HandleMcDatabaseProduct(selection);
                        }
                        return SerializeAndReadAirDevice(xrecord, selection);
                    }
                }
                else
                {
                    SelectObjectsRetVal ret = SelectObjectsRetVal.RetOkNone;
                    // Only a plain OK result with at least one object continues; a cancel or an
                    // empty pick falls through to null.
                    AcadHandlesList objIds = ACADUtils.SelectObjects("Select product:", ref ret, true);
                    if (ret == SelectObjectsRetVal.RetOkNone && objIds.Count > 0)
                    {
                        selection = objIds.First();
                        string xrecord = XDataUtils.GetXrecord(selection, custData.XRecordApplicationName, custData.XRecordVariableName);
                        if (string.IsNullOrEmpty(xrecord))
                        {
                            if (custData.SupportMcDatabaseProducts)
                                // There is not serialized data -> select via McDatabase
                                return HandleMcDatabaseProduct(selection);
                        }
                        return SerializeAndReadAirDevice(xrecord, selection);
                    }
                }
            }
            catch
            {
                return null;
            }
            return null;
        }

        /// <summary>
        /// Rebuilds a device model with one variant from the part's attributes, for parts that have
        /// no serialized xrecord. Returns null when the manufacturer and class are not supported,
        /// when no connection module is set, when the cloud returns no article number, or when the
        /// class is not one of the handled ones. With readWorkingPoints false, the airflow,
        /// pressure drop and beam powers are not read.
        /// </summary>
        public AirDevice HandleMcDatabaseProduct(string handle, bool readWorkingPoints = true)
        {
            // Get manufacturer for the selected object
            string manufacturer = magiCom.GetPartAttribute<string>(handle, "/part/product/manufacturer");
            // Get class for the selected object
            string qpdClass = magiCom.GetPartAttribute<string>(handle, "/part/qpdclass/name");
            // Is the selected object supported by the plugin?
            if (CustomerData.CustomerSpecificData.IsDBProductSupportedByPlugin(manufacturer, qpdClass))
            {
                AirDevice airDevice = null;
                AirDeviceVariant variant = null;

                // The class name spelling is normalized before it is used for the service id and
                // the switch below.
                if (qpdClass == "CoolingbeamType")
                    // Odd fix due to Plugin-20931
                    qpdClass = "CoolingBeamType";

                // Convert class to corresponding service id
                int serviceId = QPDManager.MagiQpdSrvClassId(qpdClass);
                // Get productkey attribute and mm number
                string productKey = magiCom.GetPartAttribute<string>(handle, "/part/productkey");
                // Ask product mm number from the cloud
                if (ConnectionModule == null)
                {
                    MessageBox.Show("Connection module object is null.", CustomerData.CustomerSpecificData.ApplicationName);
                    return null;
                }
                // The article number is looked up from the part's product key and the service id
                // derived from its class.
                string manufArticleNumber = ConnectionModule.CloudGetManufacturerArticleNumber(productKey, serviceId);
                if (string.IsNullOrEmpty(manufArticleNumber))
                    return null;

                // Create a new empty product
                switch (qpdClass)
                {
                    case "dSupplyType":
                    case "dExtractType":
                    case "dExhaustType":
                    case "dOutdoorType":
                        airDevice = new AirDevice();
                        variant = new AirDeviceVariant();
                        break;
                    case "CoolingBeamType":
                    case "CoolingbeamType":
                        airDevice = new ModelType.ClimateBeam();
                        ModelType.ClimateBeamVariant climateVariant = new ModelType.ClimateBeamVariant();
                        if (readWorkingPoints)
                        {
                            climateVariant.CoolingPower = magiCom.GetPartAttribute<double>(handle, "/internal/part/cooling/p/w");
                            climateVariant.HeatingPower = magiCom.GetPartAttribute<double>(handle, "/internal/part/heating/p/w");
                        }
                        variant = climateVariant;
                        break;
                    case "dFlowDamperType":
                    case "dFlowdamperType": // fix for DBSRV-5515
                        airDevice = new ModelType.FlowDamper();
                        variant = new AirDeviceVariant();
                        break;
                    default:
                        break;
                }
                // An unhandled class leaves airDevice null, and the method returns null.
                if (airDevice != null)
                {
                    // Set attribute values to Airdevice and its variant
                    airDevice.ID = magiCom.GetPartAttribute<string>(handle, "/Part/Serie/ID");
                    // The device and its variant each get a single product code under area "ALL",
                    // read from two different attribute paths.
                    airDevice.ManufArticleNumber = manufArticleNumber;
                    string productCode = magiCom.GetPartAttribute<string>(handle, "/part/product/productcode");
                    airDevice.ProductCodes = new List<ProductCode>();
                    airDevice.ProductCodes.Add(new ProductCode() { Area = "ALL", Value = productCode });
                    airDevice.Class = qpdClass;
                    airDevice.Variants = new List<AirDeviceVariant>();

                    // The variant ID is the part's product key, the same value GetActiveVariant
                    // compares against.
                    variant.ID = magiCom.GetPartAttribute<string>(handle, "/part/productkey");
                    string variantProductCode = magiCom.GetPartAttribute<string>(handle, "/part/productcode");
                    variant.ProductCodes = new List<ProductCode>();
                    variant.ProductCodes.Add(new ProductCode() { Area = "ALL", Value = variantProductCode });
                    if (readWorkingPoints)
                    {
                        try
                        {
                            // If either read throws, the rest is skipped; an airflow that was read
                            // before the failure is kept.
                            variant.AirFlow = magiCom.GetPartAttribute<float>(handle, "/part/qv_sizingflow/ls");
                            variant.PressureDrop = magiCom.GetPartAttribute<float>(handle, "/part/dptot_sizingflow/pa");
                        }
                        catch (Exception)
                        {
                            // when devices comes through connection manager
                            // pressure drop property may not be available
                            // catch and omit property
                        }
                    }
                    airDevice.Variants.Add(variant);

                    return airDevice;
                }
            }
            return null;
        }

        /// <summary>
        /// Looks up the silencer's product record and first-variant record by their first product
        /// codes, copies them into a temporary database, and installs the product through a
        /// synchronous command. Returns the product record ID; throws when either record is
        /// missing, closing the database first.
        /// </summary>
        public override string InsertSilencer(Silencer silencer)
        {
            QPDManager manager = new QPDManager();
            manager.OpenDb();

            // Here false looks up the product record; the call below passes true for the variant
            // record.
            string ID = manager.FindRecordIDWithProductCode(silencer.ProductCodes[0].Value, silencer.Class, false, "");
            if (ID == string.Empty)
            {
                manager.CloseDB();
                throw new Exception("Product could not be found from database.");
            }

            string variantID = manager.FindRecordIDWithProductCode(silencer.Variants[0].ProductCodes[0].Value, silencer.Class, true, "");
            if (variantID == string.Empty)
            {
                manager.CloseDB();
                throw new Exception("Variant could not be found from database.");
            }

            AirDevice airDevice = silencer;
            // The first variant is marked as selected and given the found record ID before the
            // records are copied.
            airDevice.Variants[0].Selected = "1";
            airDevice.SetSelectedVariantId(variantID);

            // Apply changes to same ID
            airDevice.ID = ID;
            // The records are copied into the temporary database whose file the install command
            // below reads.
            manager.OpenTempDb<AirDevice>(ref airDevice);
            manager.CopyAirDeviceRecords(ref airDevice);
            manager.CloseDB();

            // Editor.Command runs synchronously, so the temporary file can be removed as soon as
            // it returns.
            Application.DocumentManager.MdiActiveDocument.Editor.Command("-MAGIINSTALLNEWPRODUCT", airDevice.QpdTempFileName, silencer.Class, ID);

            try
            {
                // A failure to delete the file is ignored, and the ID is still returned.
                if (File.Exists(airDevice.QpdTempFileName))
                {
                    File.Delete(airDevice.QpdTempFileName);
                }
            }
            catch (Exception) { }

            return ID;
        }

        /// <summary>
        /// Finds the part created by a command. The candidates are the objects installed after
        /// lastObjectId, or, when there are none, every object with the newest first. The first
        /// candidate whose user code equals prodUserCode and whose QPD class matches the device
        /// class wins; otherwise empty is returned.
        /// </summary>
        public string GetHandleOfInsertedProduct(ObjectId lastObjectId, AirDevice device, string prodUserCode)
        {            
            List<string> handleList = ACADUtils.GetInstalledObjectHandles(lastObjectId);

            if (handleList == null || handleList.Count == 0)
            {
                // Method above wont work if product is allready selected in BelviLix -> Get all handles
                handleList = ACADUtils.GetAllObjectHandles();
                // Reverse the list and find the latest inserted product
                handleList.Reverse();
            }

            // User codes are compared exactly, while class names are compared case-insensitively
            // under the current culture.
            foreach (string handle in handleList)
            {
                string usercode = magiCom.GetPartAttribute<string>(handle, "/part/usercode");
                string qpdClassName = magiCom.GetPartAttribute<string>(handle, "/part/qpdclass/name");

                if (usercode == prodUserCode && qpdClassName.Equals(device.Class, StringComparison.CurrentCultureIgnoreCase))
                {
                    return handle;
                }
            }
            return string.Empty;
        }
        
        /// <summary>
        /// Prompts the user for a duct or bend; pressing Esc continues without duct data.
        /// </summary>
        public override DuctData ReadDuctData(string applicationName)
        {
            return BelviLixMgr.ReadDuctData(applicationName, "Select duct or bend where device will be connected or continue without data by pressing Esc button");
        }

        /// <summary>
        /// Reads connection ports from a geometry model stream and returns them as sorted stubs.
        /// Only ports whose ID lies in [minId, maxId] are kept. Ports 200–260 take their system
        /// type from partClass and ports 790–799 from partClassExtraConn, where exhaust and outdoor
        /// classes map to Exhaust and Outside and any other class leaves the type unset.
        /// </summary>
        public List<BelviLixConnectionStub> GetPartConnections(ref MemoryStream modelStream, string modelParams, string partClass, string partClassExtraConn,
                                                              short minId = 0, short maxId = 1000)
        {
            QmodelService qmodel = new QmodelService(ref modelStream, modelParams);
            List<ConnectionPort> ports = qmodel.GetConnectionPorts();
            List < BelviLixConnectionStub > stubs = new List<BelviLixConnectionStub>();

            foreach (ConnectionPort p in ports)
            {
                BelviLixConnectionStub stub = new BelviLixConnectionStub()
                {
                    Id = p.ID,
                    Position = p.Position,
                    Direction = p.Direction,
                    Normal = p.Normal
                };

                // Example: with minId 790, maxId 799 and partClassExtraConn "dOutdoorType", port
                // 795 becomes an Outside stub, and port 210 is dropped by the range check.
                if (p.ID >= minId && p.ID <= maxId)
                {
                    if (p.ID >= 200 && p.ID <= 260)
                    {
                        switch (partClass)
                        {
                            case "dExhaustType":
                                stub.SysType = MagiDefines.EWA_SystemType.Exhaust;
                                break;
                            case "dOutdoorType":
                                stub.SysType = MagiDefines.EWA_SystemType.Outside;
                                break;
                            default:
                                break;
                        }
                    }
                    else
                    {
                        if (p.ID >= 790 && p.ID <= 799)
                        {
                            switch (partClassExtraConn)
                            {
                                case "dExhaustType":
                                    stub.SysType = MagiDefines.EWA_SystemType.Exhaust;
                                    break;
                                case "dOutdoorType":
                                    stub.SysType = MagiDefines.EWA_SystemType.Outside;
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                    stubs.Add(stub);
                }
            }
            // Sorting uses the stub type's own ordering.
            stubs.Sort();
            return stubs;
        }

        /// <summary>
        /// Returns the first project duct series that contains the exact size, or else a
        /// shape-compatible fallback with sizeMissing set, or else null with errMsg filled. Shape 0
        /// names the size by dim1 alone, so 125 gives "125"; shape 1 gives "500x300" for 500 and
        /// 300. Numbers are formatted with the current culture, so a fractional size depends on the
        /// decimal separator.
        /// </summary>
        public MagiProjDuctSerie GetFirsMatchingDuctSeries(ref string errMsg, ref bool sizeMissing, int shapeID, double dim1, double dim2 = 0.0)
        {
            var series = magiCom.GetDuctSeries();
            errMsg = string.Empty;
            sizeMissing = false;
            string sizeName = string.Empty;
            switch (shapeID)
            {
                case 0:
                    sizeName = string.Format("{0}", dim1);
                    break;
                case 1:
                    sizeName = string.Format("{0}x{1}", dim1, dim2);
                    break;
                default:
                    break;
            }
            foreach (MagiProjDuctSerie s in series)
            {
                if (s.Sizes.Find(ductSize => { return ductSize.Name == sizeName; }) != null)
                {
                    return s;
                }
            }
            // Set before the fallback, so callers know the returned series lacks the requested
            // size.
            sizeMissing = true;
            foreach (MagiProjDuctSerie s in series)
            {
                // In the fallback, a size name containing "x" marks a rectangular series and one
                // without "x" a circular series. Series whose name contains "Privoza" are skipped
                // for both shapes.
                if (shapeID == 1)
                {
                    // Rectangular duct
                    // Do not use Privoza as fallback for rectangular
                    if (s.Sizes.Find(ductSize => { return ductSize.Name.Contains("x") && !s.Name.Contains("Privoza"); }) != null)
                    {
                        return s;
                    }
                }
                else
                {
                    // Circular duct
                    if (s.Sizes.Find(ductSize => { return !ductSize.Name.Contains("x") && !s.Name.Contains("Privoza"); }) != null)
                    {
                        return s;
                    }
                }
            }
            // Any shape other than 1 is reported as circular.
            errMsg = string.Format((shapeID == 1) ? "Could not find rectangular duct series." : "Could not find circular duct series.");
            return null;
        }

        /// <summary>
        /// Marks as selected the first variant whose ID equals the part's product key and returns
        /// it; returns null and leaves the selection unchanged when none matches.
        /// </summary>
        public AirDeviceVariant GetActiveVariant(ref AirDevice airDevice, string handle)
        {
            int i = 0;
            foreach (AirDeviceVariant variant in airDevice.Variants)
            {
                if (magiCom.GetPartAttribute<string>(handle, "/part/productkey") == variant.ID)
                {
                    airDevice.SetSelectedVariantWithIndex(i);
                    return variant;
                }
                i++;
            }
            return null;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Builds a label from the package and the part's first connection size, then places it
        /// beside the part. Example: user code "WC", round diameter 160 and a single exhaust device
        /// with 50 l/s give "WC-160" and "50 l/s" on two lines; a combination with 40 l/s outdoor
        /// and 50 l/s exhaust shows "40/50 l/s".
        /// </summary>
        private void CreateInfoTextForAirDevicePackage(AirDevicePackage devicePackage, string handle)
        {
            int shapeId = magiCom.GetPartAttribute<int>(handle, "/part/connection[0]/ductsize/shape/id");
            string infoText = string.Empty;
            // Shapes other than 0 and 1 leave the first line empty.
            switch (shapeId)
            {
                case 0: // Round shape
                    int diameter = magiCom.GetPartAttribute<int>(handle, "/part/connection[0]/ductsize/diameter");
                    infoText = string.Format("{0}-{1}\n", devicePackage.UserCode, diameter);
                    break;
                case 1: // Rectangular shape
                    int width = magiCom.GetPartAttribute<int>(handle, "/part/connection[0]/ductsize/width");
                    int height = magiCom.GetPartAttribute<int>(handle, "/part/connection[0]/ductsize/height");
                    infoText = string.Format("{0}-{1}x{2}\n", devicePackage.UserCode, width, height);
                    break;
            }

            if (devicePackage.Devices.Count == 1)
            {
                // A single-device package shows the exhaust airflow when it includes an exhaust
                // device, and the outdoor airflow otherwise.
                infoText += (devicePackage.IncludesExhaustDevice ? devicePackage.ExhaustAirflow : devicePackage.OutdoorAirflow).ToString();
                infoText += " l/s\n";
            }
            else
            {
                // Combination package
                infoText += string.Format("{0}/{1} l/s\n", devicePackage.OutdoorAirflow, devicePackage.ExhaustAirflow);
            }

            if (devicePackage.IncludesRoofInlet)
            {
                // Add roof inlet info. Cowls are created at 1400mm so height is fixed.
                // Also, size and height of the inlet are parsed from the product code.
                string inletSize = GetInletSizeFromProductCode(devicePackage.Inlet.Variant.ProductCodes[0].Value);
                string inletHeight = GetInletHeightFromProductCode(devicePackage.Inlet.Variant.ProductCodes[0].Value);
                infoText += devicePackage.InletUserCode + "-" + inletSize + " H=" + inletHeight;
            }

            // The text is placed 1400 units from the part's world position, along its direction
            // turned by -90 degrees, and keeps the part's direction.
            Point3D p = magiCom.GetPartAttribute<Point3D>(handle, "/part/position/wcs");
            Vector3D dir = magiCom.GetPartAttribute<Vector3D>(handle, "/part/direction/wcs");
            Point3D p2 = p;
            Vector3D v = ACADUtils.RotateVector(dir, -90.0);
            Autodesk.AutoCAD.Geometry.Vector3d v2 = new Autodesk.AutoCAD.Geometry.Vector3d(v.X, v.Y, v.Z);
            v2 = v2.MultiplyBy(1400.0);
            p2 = ACADUtils.MovePointByVector(p2, ACADUtils.AcadVectorToDotNetVector(v2));
            ACADUtils.CreateMultilineText(infoText, p2, dir, 1400.0, "Cowl Text", "cowltxt", 150.0, 0xFF0000, MtextAlign.BottomLeft);
        }

        /// <summary>
        /// For one specific customer only, returns the text between the first and second dash, so
        /// "AB-315-1200-X" gives "315". With fewer than two dashes, or for any other customer, it
        /// returns empty.
        /// </summary>
        private string GetInletSizeFromProductCode(string productCode)
        {
            if(CustomerData.CustomerSpecificData.Customer == "Sylato Selvivan")
            {
                int index = productCode.IndexOf("-", StringComparison.Ordinal);
                if (index >= 0)
                {
                    string afterFirstDash = productCode.Remove(0, index + 1);
                    index = afterFirstDash.IndexOf("-", StringComparison.Ordinal);
                    if (index >= 0)
                    {
                        return afterFirstDash.Substring(0, index);
                    }
                }
            }
            return string.Empty;
        }
        /// <summary>
        /// For the same customer only, returns the text between the second-to-last and last dash,
        /// so "AB-315-1200-X" gives "1200". With a single dash, as in "AB-X", the second search
        /// finds nothing and the whole part before the dash, "AB", is returned; with no dash the
        /// result is empty.
        /// </summary>
        private string GetInletHeightFromProductCode(string productCode)
        {
            if (CustomerData.CustomerSpecificData.Customer == "Sylato Selvivan")
            {
                int index = productCode.LastIndexOf("-");
                if (index < 0)
                    return string.Empty;
                string beforeLastDash = productCode.Substring(0, index);
                index = beforeLastDash.LastIndexOf("-");
                return beforeLastDash.Substring(index + 1);
            }
            return string.Empty;
        }

        /// <summary>
        /// Deserializes the stored device and refreshes it from the drawing. The variant matching
        /// the part's product key is selected, and its airflow, or for beams its powers and
        /// airflow, are overwritten with current attribute values. Returns null when
        /// deserialization gives null.
        /// </summary>
        private AirDevice SerializeAndReadAirDevice(string metaData, string handle)
        {
            AirDevice airDevice = Plugins.Utils.DeserializeToProduct(metaData);
            if (airDevice == null)
                return null;

            AirDeviceVariant variant = GetActiveVariant(ref airDevice, handle);

            if (airDevice is ModelType.ClimateBeam)
            {
                ModelType.ClimateBeamVariant v = variant as ModelType.ClimateBeamVariant;
                if (v != null)
                {
                    AcadHandlesList handles = magiCom.GetPackagePartList(handle);
                    // Ventilation and cooling/heating systems are merged into one list, so each
                    // part's system can be found with a single search.
                    List<BelviLixProjectSystem> systems = magiCom.GetVentilationSystems();
                    // Systems are looked up by id; a part whose system is missing from both lists
                    // is skipped.
                    systems.AddRange(magiCom.GetCoolingAndHeatingSystems());

                    // Parts on a cooling-type system set the heating or cooling power according to
                    // their pipe type, and parts on any other found system set the airflow, so a
                    // later part overwrites an earlier one of the same kind.
                    foreach (string h in handles)
                    {
                        string partSystemId = magiCom.GetPartAttribute<string>(h, "/part/system/id");
                        BelviLixProjectSystem system = systems.Find(sys => { return sys.ID == partSystemId; });
                        if (system == null)
                            continue;
                        if (system.SystemTypeID == MagiDefines.EWA_SystemType.Cooling)
                        {
                            if (system.PipeSystemType == PipeSystemType.Heating)
                                v.HeatingPower = magiCom.GetPartAttribute<double>(h, "/part/p_heating/w", 0.0);
                            if (system.PipeSystemType == PipeSystemType.Cooling)
                                v.CoolingPower = magiCom.GetPartAttribute<double>(h, "/part/p_cooling/w", 0.0);

                        }
                        else
                        {
                            v.AirFlow = magiCom.GetPartAttribute<float>(h, "/part/qv_sizingflow/ls", 0.0f);
                        }
                    }
                }
            }
            else if (variant != null)
            {
                // Non-beam devices read the airflow from the device part itself; if no variant
                // matched, nothing is refreshed.
                variant.AirFlow = magiCom.GetPartAttribute<float>(handle, "/part/qv_sizingflow/ls", 0.0f);
            }
            return airDevice;
        }

        /// <summary>
        /// Adds one device of the package to the project and creates its terminal part at the
        /// package height. The database opened from the device's stream stays open on qpdManager,
        /// so callers can keep querying it until InsertAirDevicePackage closes it. Returns the part
        /// handle, or empty when the project insert returns non-zero or anything throws.
        /// </summary>
        private string CreateAirDevice(AirDevicePackage devicePackage, AirDevice airDevice, ref string variantProductCode)
        {
            string handle;
            try
            {
                qpdManager.OpenDb(airDevice.QpdMemoryStream);

                // Set before any other step, so the caller receives the code even when creation
                // later fails.
                variantProductCode = airDevice.Variants.First().GetProductCodeAll();

                // IDs are looked up by product code only when both the device and its first
                // variant lack one.
                if (string.IsNullOrEmpty(airDevice.ID) && string.IsNullOrEmpty(airDevice.Variants.First().ID))
                {
                    airDevice.ID = qpdManager.FindRecordIDWithProductCode(airDevice.GetProductCodeAll(), airDevice.Class, false, "");
                    airDevice.Variants.First().ID = qpdManager.FindRecordIDWithProductCode(variantProductCode, airDevice.Class, true, "");
                }

                if (magiCom.AddDeviceToBelviLixProject(airDevice.QpdMemoryStream, airDevice.Class, devicePackage.UserCode, airDevice.ID, airDevice.Variants.First().ID)
                    != 0)
                {
                    return string.Empty;
                }

                // Exhaust-class devices use the exhaust system and airflow; every other class uses
                // the outdoor ones.
                handle = magiCom.CreateAirTerminalDevice(airDevice.Class, devicePackage.UserCode, airDevice.ID,
                               airDevice.Variants.First().ID, MagiDefines.GetTypeDefineByQPDClassName(airDevice.Class),
                               (airDevice.Class == "dExhaustType" ? devicePackage.ExhaustSystemID : devicePackage.OutdoorSystemID),
                               ACADUtils.TransformByUCSNoInverse(new Point3D(0.0, 0.0, devicePackage.HeightLevel)),
                               ACADUtils.TransformByUCS(new Vector3D(1.0, 0.0, 0.0)), new Vector3D(0.0, 0.0, 1.0),
                               (airDevice.Class == "dExhaustType" ? devicePackage.ExhaustAirflow : devicePackage.OutdoorAirflow), 90, 1);

                magiCom.SetPartAttribute<string>(handle, "/part/behavior/list/append", "131001");
            }
            catch (Exception)
            {
                return string.Empty;
            }
            return handle;
        }

        /// <summary>
        /// The exhaust device is the reference part. Ports 790–799 of its model become stubs for
        /// the outdoor side, and the outdoor device is linked to one connection stub. Returns empty
        /// if either device has no variant or the exhaust device cannot be created.
        /// </summary>
        private string CreateCombinationDevice(AirDevicePackage devicePackage, ref AcadHandlesList handles, 
                                               ref string variantProductCodeExhaust)
        {
            AirDevice exhaustWallCowl = devicePackage.ExhaustDevice;
            AirDeviceVariant variant = exhaustWallCowl.Variants.FirstOrDefault();
            if (variant == null)
            {
                return string.Empty;
            }
            int heightLevel = devicePackage.HeightLevel;
            // Create "handle" part (exhaust device) to use as reference for rest of the product components
            string handle = CreateAirDevice(devicePackage, exhaustWallCowl, ref variantProductCodeExhaust);
            if (handle == string.Empty)
            {
                return string.Empty;
            }
            handles.Add(handle);

            if (string.IsNullOrEmpty(exhaustWallCowl.ID) && string.IsNullOrEmpty(variant.ID))
            {
                // ID not set so set it from DB by product code
                exhaustWallCowl.ID = qpdManager.FindRecordIDWithProductCode(exhaustWallCowl.GetProductCodeAll(), exhaustWallCowl.Class, false, "");
                variant.ID = qpdManager.FindRecordIDWithProductCode(variantProductCodeExhaust, exhaustWallCowl.Class, true, "");
            }

            // Get Qmodel of the exhaust device
            MemoryStream exhaustStream = qpdManager.GetQmodelStreamForRecord(5784897u,
                                        exhaustWallCowl.ID);
            // Positions on the exhaust variant's record; when that fails, the method returns the
            // exhaust handle with no stub and no outdoor part.
            if (qpdManager.FetchEqualRec(5784897u, variant.ID))
            {
                // Geometry parameters are read from the fetched record only when the variant has
                // none.
                if (string.IsNullOrEmpty(variant?.GeometryModelParams))
                {
                    variant.GeometryModelParams = qpdManager.GetStringAttribute(1507);
                }

                // Read connections from all possible cooling and exhaust targets.
                List<BelviLixConnectionStub> connStubs = GetPartConnections(ref exhaustStream, variant.GeometryModelParams,
                                                                           exhaustWallCowl.Class,
                                                                           devicePackage.IncludesOutdoorDevice ? devicePackage.OutdoorDevice.Class : 
                                                                                                                 devicePackage.ExhaustDevice.Class,
                                                                           790, 799);

                // The connection size comes from the record's dimension data; without it no stub
                // is created and only the exhaust handle is returned.
                int shapeId;
                double height, width;
                if (qpdManager.GetConnectionInfoFromAirDeviceDimData(out shapeId, out height, out width))
                {
                    foreach (BelviLixConnectionStub stub in connStubs)
                    {
                        // Each stub is lifted by the package height and moved into the UCS, as the
                        // devices are; a zero width marks a round connection, so a height of 160
                        // with width 0 gives a diameter of 160.
                        stub.Position = ACADUtils.TransformByUCSNoInverse(new Point3D(stub.Position.X, stub.Position.Y, stub.Position.Z + heightLevel));
                        stub.ShapeID = shapeId;
                        stub.Height = height;
                        stub.Width = width;
                        stub.Direction = ACADUtils.TransformByUCS(stub.Direction);
                        stub.Normal = ACADUtils.TransformByUCS(stub.Normal);
                        if (stub.Width == 0.0)
                        {
                            stub.Diameter = stub.Height;
                        }
                        
                    }

                    // Get info of the outdoor device stub line
                    AirDevice airDevice = devicePackage.OutdoorDevice;
                    AirDeviceVariant outdoorVariant = airDevice.Variants.FirstOrDefault();
                    if (outdoorVariant == null)
                    {
                        return string.Empty;
                    }

                    // Switches the shared manager to the outdoor device's database for the lookups
                    // below.
                    qpdManager.OpenDb(airDevice.QpdMemoryStream);

                    if (string.IsNullOrEmpty(airDevice.ID) && string.IsNullOrEmpty(outdoorVariant.ID))
                    {
                        // ID not set so set it from DB by product code
                        airDevice.ID = qpdManager.FindRecordIDWithProductCode(airDevice.GetProductCodeAll(), airDevice.Class, false, "");
                        outdoorVariant.ID = qpdManager.FindRecordIDWithProductCode(outdoorVariant.GetProductCodeAll(), airDevice.Class, true, "");
                    }

                    DpCurve curve = new DpCurve();
                    List<double> attenuation = null;
                    // If the outdoor variant's record is not found, the stub gets a default curve
                    // and no attenuation.
                    if (qpdManager.FetchEqualRec(4476737u, outdoorVariant.ID))
                    {
                        // Read working points and attenuation spectrum from the outdoor device
                        curve = qpdManager.GetDpCurveAttribute();
                        attenuation = qpdManager.GetAttenuationAttribute();
                    }

                    // Create and link stub to exhaust. Pass outdoor device working points and acoustics to stub
                    string stubHandle = magiCom.CreateConnectionStub("TerminalDevice", handle, Convert.ToInt32(devicePackage.OutdoorSystemID),
                                                                     (int)MagiDefines.EWA_SystemType.Outside, string.Empty, 
                                                                     devicePackage.OutdoorAirflow, 0.0, curve.FlowRef, curve.DpRef, 0.0, null,
                                                                     attenuation /* acousticAttenuation */, connStubs);

                    // Add outdoor pipe device to BelviLixs database. This is needed for acoustic calculation to work properly! 
                    // But if attenuation is null or acoustic service is not present, do not call method below.
                    if (attenuation != null && magiCom.BelviLixSupportsSoundAttenuationCalc())
                    {
                        magiCom.AddDeviceToBelviLixProject(airDevice.QpdMemoryStream, "dOutdoorType",
                                                      "PLUGIN", airDevice.ID, outdoorVariant.ID);

                        // Link stub to outdoor device
                        magiCom.LinkStubToProduct(stubHandle, airDevice.ID, outdoorVariant.ID, "AOD");
                    }

                    // The stub joins the package whether or not it was linked to the outdoor
                    // product.
                    handles.Add(stubHandle);

                    // Roof inlet handling
                    if (devicePackage.IncludesRoofInlet)
                    {
                        RoofInletService roofInletCreator = new RoofInletService(qpdManager, this);
                        roofInletCreator.CreateRoofInletForCombinationCowl(devicePackage, handle, ref handles, stubHandle);
                    }
                }
            }
            return handle;
        }

        // Functions for device insert routines
        private void CreateTempDatabase(ref AirDevice airDevice)
        {
            // Replaces the shared manager and fills a temporary database for the device, closing
            // it again before returning so that only the file remains for the later project insert
            // and deletion.
            qpdManager = new QPDManager();
            qpdManager.OpenTempDb(ref airDevice);

            // `!DatabaseExistent ?? true` is true for both false and null, so new records are
            // created in those cases and existing ones are copied only when it is true.
            if (!airDevice.DatabaseExistent ?? true)
            {
                qpdManager.CreateAirDeviceRecords(airDevice);
            }
            else
            {
                qpdManager.CopyAirDeviceRecords(ref airDevice);

            }
            qpdManager.CloseDB();
        }

        private void DeleteTempDatabase(AirDevice airDevice)
        {
            // Deletes the temporary file through the manager that CreateTempDatabase assigned.
            qpdManager.DeleteDB(airDevice.QpdTempFileName);
        }
        #endregion

        #region "Mccadcommand" line handling
        /// <summary>
        /// Queues the outdoor insert command and its answers. SendStringToExecute runs them only
        /// after the current command ends, so they are queued in the order the command prompts for
        /// them: ID, user code, size index, installation mode, a fixed 0, airflow and collar
        /// length.
        /// </summary>
        private void BelviLixCommandLineOutdoorTerminalDevice(AirDevice airDevice, string devUserCode)
        {
            int installationMode = InstallationDefToInstallationMode(airDevice.InstallationDefinition);
            uint collarLength = airDevice.GetCollarLengthFromQmodelParams();

            Application.DocumentManager.MdiActiveDocument.SendStringToExecute("_MAGIOUTX\n", false, false, false);
            Application.DocumentManager.MdiActiveDocument.SendStringToExecute(airDevice.ID + "\n", false, false, false);
            Application.DocumentManager.MdiActiveDocument.SendStringToExecute(devUserCode + "\n", false, false, false);
            Application.DocumentManager.MdiActiveDocument.SendStringToExecute(airDevice.VariantSizeIndex.ToString() + "\n", false, false, false);
            Application.DocumentManager.MdiActiveDocument.SendStringToExecute(installationMode.ToString() + "\n", false, false, false);
            Application.DocumentManager.MdiActiveDocument.SendStringToExecute(0.ToString() + "\n", false, false, false);
            // The airflow is written with the current culture's number format.
            Application.DocumentManager.MdiActiveDocument.SendStringToExecute(airDevice.GetSelectedVariant().AirFlow.ToString() + "\n", false, false, false);
            Application.DocumentManager.MdiActiveDocument.SendStringToExecute(collarLength.ToString() + "\n", false, false, false);
        }

        /// <summary>
        /// Queues the same input sequence as the outdoor method, but for the supply insert command.
        /// </summary>
        private void BelviLixCommandLineSupplyTerminalDevice(AirDevice airDevice, string devUserCode)
        {
            int installationMode = InstallationDefToInstallationMode(airDevice.InstallationDefinition);
            uint collarLength = airDevice.GetCollarLengthFromQmodelParams();

            Application.DocumentManager.MdiActiveDocument.SendStringToExecute("_MAGIDSUX\n", false, false, false);
            Application.DocumentManager.MdiActiveDocument.SendStringToExecute(airDevice.ID + "\n", false, false, false);
            Application.DocumentManager.MdiActiveDocument.SendStringToExecute(devUserCode + "\n", false, false, false);
            Application.DocumentManager.MdiActiveDocument.SendStringToExecute(airDevice.VariantSizeIndex.ToString() + "\n", false, false, false);
            Application.DocumentManager.MdiActiveDocument.SendStringToExecute(installationMode.ToString() + "\n", false, false, false);
            Application.DocumentManager.MdiActiveDocument.SendStringToExecute(0.ToString() + "\n", false, false, false);
            Application.DocumentManager.MdiActiveDocument.SendStringToExecute(airDevice.GetSelectedVariant().AirFlow.ToString() + "\n", false, false, false);
            Application.DocumentManager.MdiActiveDocument.SendStringToExecute(collarLength.ToString() + "\n", false, false, false);
        }

        /// <summary>
        /// Queues the same input sequence as the outdoor method, but for the extract insert
        /// command.
        /// </summary>
        private void BelviLixCommandLineExtractTerminalDevice(AirDevice airDevice, string devUserCode)
        {
            int installationMode = InstallationDefToInstallationMode(airDevice.InstallationDefinition);
            uint collarLength = airDevice.GetCollarLengthFromQmodelParams();

            Application.DocumentManager.MdiActiveDocument.SendStringToExecute("_MAGIDEXX\n", false, false, false);
            Application.DocumentManager.MdiActiveDocument.SendStringToExecute(airDevice.ID + "\n", false, false, false);
            Application.DocumentManager.MdiActiveDocument.SendStringToExecute(devUserCode + "\n", false, false, false);
            Application.DocumentManager.MdiActiveDocument.SendStringToExecute(airDevice.VariantSizeIndex.ToString() + "\n", false, false, false);
            Application.DocumentManager.MdiActiveDocument.SendStringToExecute(installationMode.ToString() + "\n", false, false, false);
            Application.DocumentManager.MdiActiveDocument.SendStringToExecute(0.ToString() + "\n", false, false, false);
            Application.DocumentManager.MdiActiveDocument.SendStringToExecute(airDevice.GetSelectedVariant().AirFlow.ToString() + "\n", false, false, false);
            Application.DocumentManager.MdiActiveDocument.SendStringToExecute(collarLength.ToString() + "\n", false, false, false);
        }

        /// <summary>
        /// Queues the same input sequence as the outdoor method, but for the exhaust insert
        /// command.
        /// </summary>
        private void BelviLixCommandLineExhaustTerminalDevice(AirDevice airDevice, string devUserCode)
        {
            int installationMode = InstallationDefToInstallationMode(airDevice.InstallationDefinition);
            uint collarLength = airDevice.GetCollarLengthFromQmodelParams();

            Application.DocumentManager.MdiActiveDocument.SendStringToExecute("_MAGIDETX\n", false, false, false);
            Application.DocumentManager.MdiActiveDocument.SendStringToExecute(airDevice.ID + "\n", false, false, false);
            Application.DocumentManager.MdiActiveDocument.SendStringToExecute(devUserCode + "\n", false, false, false);
            Application.DocumentManager.MdiActiveDocument.SendStringToExecute(airDevice.VariantSizeIndex.ToString() + "\n", false, false, false);
            Application.DocumentManager.MdiActiveDocument.SendStringToExecute(installationMode.ToString() + "\n", false, false, false);
            Application.DocumentManager.MdiActiveDocument.SendStringToExecute(0.ToString() + "\n", false, false, false);
            Application.DocumentManager.MdiActiveDocument.SendStringToExecute(airDevice.GetSelectedVariant().AirFlow.ToString() + "\n", false, false, false);
            Application.DocumentManager.MdiActiveDocument.SendStringToExecute(collarLength.ToString() + "\n", false, false, false);
        }

        /// <summary>
        /// The other-component command takes only the ID and the user code.
        /// </summary>
        private void BelviLixCommandLineOtherDuctComponent(AirDevice airDevice, string devUserCode)
        {
            Application.DocumentManager.MdiActiveDocument.SendStringToExecute("_MAGIOTHX\n", false, false, false);
            Application.DocumentManager.MdiActiveDocument.SendStringToExecute(airDevice.ID + "\n", false, false, false);
            Application.DocumentManager.MdiActiveDocument.SendStringToExecute(devUserCode + "\n", false, false, false);
        }

        /// <summary>
        /// Classes not listed here queue nothing, so no insert command follows the project insert.
        /// </summary>
        private void BelviLixCommandLine(AirDevice airDevice, string selectedVariantUserCode)
        {
            // Generate command line to enter insert command automatically
            switch (airDevice.Class)
            {
                case "dOutdoorType":
                    // Add Outdoor device
                    BelviLixCommandLineOutdoorTerminalDevice(airDevice, selectedVariantUserCode);
                    break;
                case "dSupplyType":
                    // Add Air delivery device
                    BelviLixCommandLineSupplyTerminalDevice(airDevice, selectedVariantUserCode);
                    break;
                case "dExtractType":
                    // Add Air extraction device
                    BelviLixCommandLineExtractTerminalDevice(airDevice, selectedVariantUserCode);
                    break;
                case "dExhaustType":
                    // Add Exhaust device
                    BelviLixCommandLineExhaustTerminalDevice(airDevice, selectedVariantUserCode);
                    break;
                case "dOtherComponentType":
                    BelviLixCommandLineOtherDuctComponent(airDevice, selectedVariantUserCode);
                    break;
            }
        }

        // Conversion from installation definition to installation mode
        private int InstallationDefToInstallationMode(string installationDef)
        {
            // Only the first character counts, case-sensitively: "Wall" gives 10, while "wall" or
            // an unlisted letter gives 0. An empty string throws IndexOutOfRangeException, and
            // null throws NullReferenceException.
            switch (installationDef[0])
            {
                case 'C': return 0;
                case 'W': return 10;
                case 'F': return 20;
                case 'S': return 30;
                default: break;
            }
            return 0;
        }
        #endregion

        /// <summary>
        /// Adds the device to the project and queues its insert command, returning the selected
        /// variant's combined product code. The in-memory stream is used when present; otherwise
        /// the temporary file is used.
        /// </summary>
        private string McCommandLineInsert(AirDevice airDevice)
        {
            // Sets selected variant user code
            string selectedVariantUserCode = airDevice.GetSelectedVariantUserCode();
            string variantId = null;

            // The variant ID and the size index are supplied only when DatabaseExistent is null or
            // false; otherwise variantId stays null.
            if (!airDevice.DatabaseExistent.HasValue || !airDevice.DatabaseExistent.Value)
            {
                variantId = airDevice.GetSelectedVariantId();
            }

            // Insert device to BelviLix database
            int returnValue = 0;

            if (airDevice.QpdMemoryStream != null)
            {
                returnValue = magiCom.AddDeviceToBelviLixProject(airDevice.QpdMemoryStream, airDevice.Class, selectedVariantUserCode,
                    airDevice.ID, variantId);
            }
            else
            {
                returnValue = magiCom.AddDeviceToBelviLixProject(airDevice.QpdTempFileName, airDevice.Class, selectedVariantUserCode,
                    airDevice.ID, variantId);
            }

            // A failure reported by either insert stops here.
            if (returnValue != 0)
            {
                throw new Exception(string.Empty);
            }

            if (!airDevice.DatabaseExistent.HasValue || !airDevice.DatabaseExistent.Value)
            {
                // The size index is one of the queued answers, so it must be set before
                // BelviLixCommandLine runs.
                airDevice.VariantSizeIndex = magiCom.FindVariantSizeIndexFromFamily(airDevice.Class, airDevice.ID, airDevice.GetSelectedVariantId());
            }
            
            BelviLixCommandLine(airDevice, selectedVariantUserCode);

            return airDevice.GetSelectedVariantProductCodeAll();
        }

        /// <summary>
        /// Shows the insert dialog with the project's ventilation and cooling/heating systems; only
        /// an explicit true result counts, so closing the dialog or a null result means cancel.
        /// </summary>
        private bool ShowInsertProductsView(AirDevice airDevice, PlatformSettings settings)
        {
            var systems = magiCom.GetVentilationSystems();
            var coolingAndHeatingSystems = magiCom.GetCoolingAndHeatingSystems();

            // Show products view
            InsertProductsView insertProductsView = new InsertProductsView(new InsertProductsViewModel(new List<AirDevice>() { airDevice }, systems, coolingAndHeatingSystems, true, null, settings, null));
            var result = insertProductsView.ShowDialog();
            return result == true;
        }
    }
}
