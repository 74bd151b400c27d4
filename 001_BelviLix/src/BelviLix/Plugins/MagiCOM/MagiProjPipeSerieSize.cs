using System;
using System.Collections.Generic;

namespace BelviLix.Plugins.MagiCOM
{
    /// <summary>
    /// Struct BelviLix pipe spec size name for ED2BelviLix.
    /// </summary>
    public class MagiProjPipeSerieSize
    {
        /// <summary>
        /// Property for getting internal pipe size.
        /// </summary>
        public string Name { get; protected set; }

        /// <summary>
        /// Display text, the same as Name.
        /// </summary>
        public string Title
        {
            get
            {
                return Name;
            }
        }

        /// <summary>
        /// Initializes a new instance of the MagiProjPipeSerieSize class.
        /// </summary>
        /// <param name="_Name">String of the pipe size.</param>
        public MagiProjPipeSerieSize(string _Name)
        {
            this.Name = _Name;
        }
    }

    /// <summary>
    /// Class BelviLix project pip serie for ED2BelviLix. Derived by BelviLix project duct serie
    /// </summary>
    public class MagiProjPipeSerie
    {
        /// <summary>
        /// String for BelviLix pipe serie id.
        /// </summary>
        public string ID { get; protected set; }

        /// <summary>
        /// String for BelviLix pipe serie name.
        /// </summary>
        public string Name { get; protected set; }

        /// <summary>
        /// String for BelviLix pipe serie user code.
        /// </summary>
        public string UserCode { get; protected set; }

        /// <summary>
        /// The constructor replaces this default list with the one passed in, which may be null;
        /// the list is kept by reference, not copied.
        /// </summary>
        public List<MagiProjPipeSerieSize> Sizes = new List<MagiProjPipeSerieSize>();

        public string Title
        {
            get
            {
                // Example: UserCode "P1" with Name "Steel" gives P1 "Steel"; a null part becomes
                // empty.
                return UserCode + " \"" + Name + "\"";
            }
        }

        /// <summary>
        /// Initializes a new instance of the MagiProjPipeSerie class.
        /// </summary>
        /// <param name="_ID">String of the PipeSerie id.</param>
        /// <param name="_Name">String of the Pipe Serie name.</param>
        /// <param name="_UserCode">String of the Pipe Serie user code.</param>
        public MagiProjPipeSerie(string _ID, string _Name, string _UserCode, List<MagiProjPipeSerieSize> _Sizes)
        {
            this.ID = _ID;
            this.Name = _Name;
            this.UserCode = _UserCode;
            this.Sizes = _Sizes;
        }
    }

    /// <summary>
    /// Class for MagiProjDuctSerie.
    /// </summary>
    public class MagiProjDuctSerie : MagiProjPipeSerie
    {
        /// <summary>
        /// Initializes a new instance of the MagiProjDuctSerie class.
        /// </summary>
        /// <param name="_ID">String of the duct serie id.</param>
        /// <param name="_Name">String of the duct serie name.</param>
        /// <param name="_UserCode">String of the duct serie user code.</param>
        public MagiProjDuctSerie(string _ID, string _Name, string _UserCode, List<MagiProjPipeSerieSize> _Sizes)
            : base(_ID, _Name, _UserCode, _Sizes)
        { }
    }
}
