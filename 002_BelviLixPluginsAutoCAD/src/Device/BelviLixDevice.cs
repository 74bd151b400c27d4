/*
 * AutoCAD implementation of a BelviLix device. Installing registers the device in the BelviLix
 * project from its database file under the application temp path. It then runs the _MAGISILX
 * command with the device's family key and user code. The class reports AutoCAD as its platform
 * and sets its part-type label from the customer name.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using BelviLix.Plugins.MagiCOM;
using BelviLix.Plugins.Models.Device;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace BelviLix.Plugins.AutoCAD.Device
{
    [DataContract]
    [KnownType("GetKnownTypes")]
    public class BelviLixDevice : BaseBelviLixDevice
    {
        public override bool Install()
        {
            MagiComUtils magiCom = MagiComUtils.GetMagiComUtilsInstance();
            // Registration comes before the _MAGISILX command runs; the database file name is
            // resolved to the customer application temp path.
            magiCom.AddDeviceToBelviLixProject(
                this.CustomerData.GetApplicationTempFilePath(this.DatabaseFileName),
                this.ClassName,
                this.UserCode,
                this.FamilyKey,
                this.ID);

            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            ed.Command("_MAGISILX", this.FamilyKey, this.UserCode);
            // The message starts with a newline so it begins on its own command-line row; Install
            // always returns true when no exception occurs.
            ed.WriteMessage("\n" + this.Name + " device installation has finished.");
            return true;
        }

        public override string GetPlatform()
        {
            return "AutoCAD";
        }

        public override string GetPlatformVersion()
        {
            // Example: AutoCAD version 24.1 yields "24.1".
            return String.Format("{0}.{1}",
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.Version.Major,
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.Version.Minor);
        }

        /// <summary>
        /// Appends this type to the base list so data-contract deserialization can resolve
        /// BelviLixDevice as well.
        /// </summary>
        public new static List<Type> GetKnownTypes()
        {
            List<Type> known = BaseBelviLixDevice.GetKnownTypes();
            known.Add(typeof(BelviLixDevice));
            return known;
        }

        public BelviLixDevice()
        {
            // Runs after the base constructor, so it overwrites the empty MagiPartType set there.
            InitializeProperties();
        }

        [OnDeserializing()]
        private void OnDeserializingMethod(StreamingContext context)
        {
            // Handle properties that may be set with object data but are missing
            // from the saved presetData-file because of version upgrade.
            this.InitializeProperties();
        }

        /// <summary>
        /// With CustomerData.Customer "Foo" the label becomes "Foo device"; without CustomerData it
        /// is the fixed "BelviLix Device". It is public, so it can be run again after CustomerData
        /// is assigned.
        /// </summary>
        public void InitializeProperties()
        {
            if (this.CustomerData != null)
                this.MagiPartType = String.Format("{0} device", this.CustomerData.Customer);
            else
                this.MagiPartType = "BelviLix Device";
        }
    }
}
