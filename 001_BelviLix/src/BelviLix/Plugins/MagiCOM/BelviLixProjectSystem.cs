namespace BelviLix.Plugins.MagiCOM
{
    /// <summary>
    /// A system of the BelviLix project, as MagiComUtils.GetSystems reads it.
    /// </summary>
    public class BelviLixProjectSystem
    {
        public string ID { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Position of the system in the project's list of its kind; attribute paths such as
        /// /project/heating/system[Index] use it.
        /// </summary>
        public int Index { get; set; }

        public MagiDefines.EWA_SystemType SystemTypeID { get; set; }

        /// <summary>
        /// COOLING or HEATING for the systems read as cooling or heating systems, NONE otherwise.
        /// </summary>
        public Utils.PipeSystemType PipeSystemType { get; set; }
    }
}
