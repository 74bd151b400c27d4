using System.Collections.Generic;
using System.Runtime.Serialization;
using BelviLix.Plugins.AutoCAD.Utils;
using BelviLix.Plugins.MagiCOM;

namespace BelviLix.Plugins.AutoCAD.AHU
{
    /// <summary>
    /// A whole air handling unit: its main part and the components among the other parts of its
    /// package.
    /// </summary>
    [DataContract]
    public class BelviLixAhu : BaseBelviLixAhu
    {
        public List<BelviLixAhuComponent> Components { get; set; }

        public static BelviLixAhu CreateAhu(string constructionString)
        {
            return JSonSerializeUtils.DeserializeObject<BelviLixAhu>(constructionString);
        }

        /// <summary>
        /// Reads every other part of the unit's package that carries a construction string, with
        /// the unit's customer data.
        /// </summary>
        public void ReadChildComponents()
        {
            Components = new List<BelviLixAhuComponent>();
            foreach (string partHandle in MagiComUtils.GetMagiComUtilsInstance().GetPackagePartList(Handle))
            {
                string constructionString = ReadAhu(partHandle, CustomerData);
                if (constructionString.Length > 0)
                {
                    BelviLixAhuComponent component = BelviLixAhuComponent.CreateAhu(constructionString);
                    component.Handle = partHandle;
                    Components.Add(component);
                }
            }
        }
    }
}
