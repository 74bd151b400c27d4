using System.Runtime.Serialization;
using BelviLix.Plugins.AutoCAD.Utils;

namespace BelviLix.Plugins.AutoCAD.AHU
{
    /// <summary>
    /// One component of an air handling unit, read on its own.
    /// </summary>
    [DataContract]
    public class BelviLixAhuComponent : BaseBelviLixAhu
    {
        public static BelviLixAhuComponent CreateAhu(string constructionString)
        {
            return JSonSerializeUtils.DeserializeObject<BelviLixAhuComponent>(constructionString);
        }
    }
}
