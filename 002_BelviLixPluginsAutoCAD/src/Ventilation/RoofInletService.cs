using System;
using System.Windows.Media.Media3D;
using BelviLix.Plugins.AutoCAD.Utils;
using BelviLix.Plugins.MagiCOM;
using BelviLix.Plugins.Models.Ventilation;
using BelviLix.Plugins.QPD;

namespace BelviLix.Plugins.AutoCAD.Ventilation
{
    /// <summary>
    /// Creates the roof inlet of an air device package under the package's main part.
    /// </summary>
    public class RoofInletService
    {
        private readonly MagiComUtils magiCom;
        private readonly QPDManager qpdManager;

        /// <summary>
        /// Works in the product database that the ventilation service opened for the package; the
        /// inlet needs nothing from the service itself.
        /// </summary>
        public RoofInletService(QPDManager qpdManager, VentilationACADService ventilationService)
        {
            this.qpdManager = qpdManager;
            magiCom = MagiComUtils.GetMagiComUtilsInstance();
        }

        /// <summary>
        /// The inlet carries the system and air flow of the package's single device.
        /// </summary>
        public void CreateRoofInlet(AirDevicePackage package, string mainHandle, ref AcadHandlesList handles)
        {
            handles.Add(CreateInlet(package, mainHandle,
                package.IncludesExhaustDevice ? package.ExhaustSystemID : package.OutdoorSystemID,
                package.IncludesExhaustDevice ? package.ExhaustAirflow : package.OutdoorAirflow));
        }

        /// <summary>
        /// The inlet of a combination cowl carries the outdoor side and is linked to the outdoor
        /// connection stub.
        /// </summary>
        public void CreateRoofInletForCombinationCowl(AirDevicePackage package, string mainHandle, ref AcadHandlesList handles, string stubHandle)
        {
            handles.Add(CreateInlet(package, mainHandle, package.OutdoorSystemID, package.OutdoorAirflow));
            magiCom.LinkStubToProduct(stubHandle, package.Inlet.ID, package.Inlet.Variant.ID, "AOD");
        }

        /// <summary>
        /// Adds the inlet product to the project and creates it at the main part's position and
        /// direction. Throws when the project refuses the product.
        /// </summary>
        private string CreateInlet(AirDevicePackage package, string mainHandle, string systemId, double airflow)
        {
            RoofInlet inlet = package.Inlet;
            qpdManager.OpenDb(inlet.QpdMemoryStream);

            // IDs are resolved from product codes only when both the product and variant IDs
            // are empty, as for the package's devices.
            if (string.IsNullOrEmpty(inlet.ID) && string.IsNullOrEmpty(inlet.Variant.ID))
            {
                inlet.ID = qpdManager.FindRecordIDWithProductCode(inlet.GetProductCodeAll(), inlet.Class, false, "");
                inlet.Variant.ID = qpdManager.FindRecordIDWithProductCode(inlet.Variant.GetProductCodeAll(), inlet.Class, true, "");
            }

            if (magiCom.AddDeviceToBelviLixProject(inlet.QpdMemoryStream, inlet.Class, package.InletUserCode, inlet.ID, inlet.Variant.ID) != 0)
            {
                throw new Exception("Roof inlet could not be added to the BelviLix project.");
            }

            Point3D position = magiCom.GetPartAttribute<Point3D>(mainHandle, "/part/position/wcs");
            Vector3D direction = magiCom.GetPartAttribute<Vector3D>(mainHandle, "/part/direction/wcs");
            return magiCom.CreateAirTerminalDevice(inlet.Class, package.InletUserCode, inlet.ID, inlet.Variant.ID,
                MagiDefines.GetTypeDefineByQPDClassName(inlet.Class), systemId, position, direction,
                new Vector3D(0.0, 0.0, 1.0), airflow, 90, 1);
        }
    }
}
