using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace BelviLix.Plugins.Models.Pump
{
    /// <summary>
    /// A pump picked from the product selection, with its variants.
    /// </summary>
    public class Pump
    {
        private TempDatabaseDataSource tempDatabaseDataSource;

        public string ID { get; set; }

        /// <summary>
        /// QPD class name of the pump.
        /// </summary>
        public string Class { get; set; }

        /// <summary>
        /// Path of the temporary QPD database file of this pump.
        /// </summary>
        public string QpdTempFileName { get; set; }

        /// <summary>
        /// The QPD database of this pump in memory, when it has one.
        /// </summary>
        [XmlIgnore]
        public MemoryStream QpdMemoryStream { get; set; }

        /// <summary>
        /// QpdMemoryStream's bytes, the way the product file carries the database (base64).
        /// </summary>
        [XmlElement("QpdDatabase")]
        public byte[] QpdDatabase
        {
            get { return QpdMemoryStream?.ToArray(); }
            set { QpdMemoryStream = value != null ? new MemoryStream(value) : null; }
        }

        public List<PumpVariant> Variants { get; set; }

        /// <summary>
        /// Returns the variant whose Selected is "1", or the first variant when none is.
        /// </summary>
        public PumpVariant GetSelectedVariant()
        {
            PumpVariant selected = Variants.Find(variant => variant.Selected == "1");
            return selected != null ? selected : Variants[0];
        }

        public TempDatabaseDataSource GetTempDatabaseDataSource()
        {
            return tempDatabaseDataSource;
        }

        public void SetTempDatabaseDataSource(TempDatabaseDataSource source)
        {
            tempDatabaseDataSource = source;
        }
    }
}
