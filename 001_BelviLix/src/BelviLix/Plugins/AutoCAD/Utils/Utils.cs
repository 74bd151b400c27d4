using System;
using System.Windows;


using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;

using BelviLix.Plugins.MagiCOM;

namespace BelviLix.Plugins.AutoCAD.Utils
{
    /// <summary>
    /// Enum MtextAlign
    /// </summary>
    public enum MtextAlign
    {
        /// <summary>
        /// Starts at 1, so default(MtextAlign), which is 0, is not one of the named values.
        /// </summary>
        Left = 1,
        Center = 2,
        Right = 3,
        /// <summary>
        /// 7, not 4: the values follow the text attachment points (1-3 top row, 7 bottom left).
        /// </summary>
        BottomLeft = 7
    }

     //
    // Summary:
    //     Specifies retVal of the SelectObjects* methods.
    //
    /// <summary>
    /// Enum for SelectObject* methods ret val.
    /// </summary>
    public enum SelectObjectsRetVal
    {
        /// <summary>
        /// User selected OK
        /// </summary>
        OK,
        /// <summary>
        /// User selected Cancel or close window
        /// </summary>
        Cancelled,
        /// <summary>
        /// Error
        /// </summary>
        Error,
        /// <summary>
        /// User pressed Enter without selecting
        /// </summary>
        RETURN,
        /// <summary>
        /// Enter pressed twice in a row (SelectObjects reports each Enter as RETURN)
        /// </summary>
        DOUBLERETURN,
        // Other names of the values above.
        Success = OK,
        RetOkNone = OK,
        Fail = RETURN
    }
}

namespace BelviLix.Plugins
{
    public partial class Utils
    {
        /// <summary>
        /// System type enum of ED2BelviLix
        /// </summary>
        [FlagsAttribute]
        public enum PipeSystemType
        {
            /// <summary>
            /// NONE is 0x1, not zero, so a zero value means no flag set, which differs from NONE;
            /// BOTH is its own bit and is not COOLING | HEATING, which would be 0x6.
            /// </summary>
            NONE = 0x1,
            COOLING = 0x2,
            HEATING = 0x4,
            BOTH = 0x8,
            Cooling = COOLING,
            Heating = HEATING
        }
    }
}
