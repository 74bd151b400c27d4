using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Windows.Media.Media3D;
using BelviLix.Plugins.AutoCAD.Utils;
using BelviLix.Plugins.MagiCOM;
using BelviLix.Plugins.Models;
using BelviLix.Plugins.Models.AHU;
using MagiDefines;

namespace BelviLix.Plugins.AutoCAD.AHU
{
    /// <summary>
    /// An air handling unit or unit component in the drawing. Its construction data is stored as
    /// JSON in an xrecord on its part; the rest is read from BelviLix.
    /// </summary>
    [DataContract]
    public class BaseBelviLixAhu : PluginAhu
    {
        [DataMember]
        public string Handle { get; set; }

        /// <summary>
        /// Handle of the unit linked to this one; empty when there is none.
        /// </summary>
        [DataMember]
        public string RelatedAhusHandle { get; set; }

        [DataMember]
        public bool IsComponent { get; set; }

        [DataMember]
        public CustomerData CustomerData { get; set; }

        public string UserCode { get; set; }

        /// <summary>
        /// Height of the part's position above the world XY plane, in mm.
        /// </summary>
        public double Offset { get; set; }

        /// <summary>
        /// The construction string stored on the part; empty when the part has none.
        /// </summary>
        public static string ReadAhu(string handle, CustomerData customerData)
        {
            return XDataUtils.GetXrecord(handle, customerData.XRecordApplicationName, customerData.XRecordVariableName);
        }

        /// <summary>
        /// Throws ApplicationException when BelviLix cannot read the part.
        /// </summary>
        public void LoadBelviLixAttributes()
        {
            MagiComUtils magiCom = MagiComUtils.GetMagiComUtilsInstance();
            try
            {
                UserCode = magiCom.GetPartAttribute<string>(Handle, "/part/usercode");
            }
            catch (Exception)
            {
                throw new ApplicationException("The attributes of the selected unit could not be read from BelviLix.");
            }
        }

        /// <summary>
        /// Reads the part's connections, each with the part connected to it, and passes the systems
        /// of the connected parts to the configurator input values. Unconnected connections are kept
        /// with an empty handle.
        /// </summary>
        public void GetDataFromConnections(bool separateInletAndOutlet)
        {
            MagiComUtils magiCom = MagiComUtils.GetMagiComUtilsInstance();
            AirSides airSides = new AirSides();
            Connections = new List<AhuConnection>();

            int count = magiCom.GetPartAttribute<int>(Handle, "count(/part/connection)", 0);
            for (int i = 0; i < count; i++)
            {
                AutoCADAhuConnection connection = new AutoCADAhuConnection(i.ToString());
                connection.Handle = magiCom.GetPartAttribute<string>(Handle, "/part/connection[" + i + "]/connectedto", string.Empty);
                Connections.Add(connection);
                if (connection.Handle == string.Empty)
                    continue;

                connection.SystemID = magiCom.GetPartAttribute<string>(connection.Handle, "/Part/System/ID", string.Empty);
                if (!airSides.ContainsSystem(connection.SystemID))
                {
                    airSides.AddSystem(connection.SystemID,
                        magiCom.GetPartAttribute<EWA_SystemType>(connection.Handle, "/Part/System/Type/ID", (EWA_SystemType)(-1)),
                        magiCom.GetPartAttribute<double>(connection.Handle, "/Part/qv_SizingFlow/ls", 0.0),
                        magiCom.GetPartAttribute<double>(connection.Handle, "/Part/p_SizingFlow/Pa", 0.0));
                }
            }
            SetConfiguratorInputValues(airSides, separateInletAndOutlet);
        }

        public void GetOffset()
        {
            Offset = MagiComUtils.GetMagiComUtilsInstance().GetPartAttribute<Point3D>(Handle, "/part/position/wcs").Z;
        }

        [OnDeserializing()]
        private void OnDeserializingMethod(StreamingContext context)
        {
            // Construction strings without customer data still give an object to read it from.
            this.InitializeProperties();
        }

        private void InitializeProperties()
        {
            this.Handle = String.Empty;
            this.RelatedAhusHandle = String.Empty;
            this.CustomerData = new CustomerData();
        }
    }
}
