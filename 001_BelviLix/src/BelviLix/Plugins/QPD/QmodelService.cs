using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Media.Media3D;
using System.Xml.Linq;

namespace BelviLix.Plugins.QPD
{
    /// <summary>
    /// Reads a Qmodel: XML with one Port element per connection (ID; Position, Direction, Normal as
    /// "x,y,z"). The ports do not depend on the geometry model parameters in this format.
    /// </summary>
    public class QmodelService
    {
        MemoryStream mModelStream;

        public QmodelService(ref MemoryStream modelStream, string modelParams)
        {
            mModelStream = modelStream;
        }

        public List<ConnectionPort> GetConnectionPorts()
        {
            mModelStream.Position = 0;
            return XElement.Load(mModelStream).Elements("Port").Select(port => new ConnectionPort()
            {
                ID = (short)(int)port.Attribute("ID"),
                Position = Point3D.Parse((string)port.Attribute("Position")),
                Direction = Vector3D.Parse((string)port.Attribute("Direction")),
                Normal = Vector3D.Parse((string)port.Attribute("Normal"))
            }).ToList();
        }
    }
}
