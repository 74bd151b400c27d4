/*
 * Attaches to an already running automation server through the COM running object table and
 * forwards server operations through typed wrappers. Each wrapper takes the one static lock,
 * checks that the needed interface was obtained, calls the server, stores a text form of the call
 * when any logging flag is set, and passes the result code to CheckCOMResult. That method reads
 * the server's last error text and throws MagiCOMException for a negative code while error logging
 * is on. Otherwise the wrapper returns the code, with non-negative values reduced to 0. Each call
 * overwrites the stored call text, and turning a flag off clears it.
 */
using System;
using System.Runtime.InteropServices;
using System.Xml;

using MagiComSrv;

namespace BelviLix.Plugins.MagiCOM
{
    /// <summary>
    /// Wraps the running BelviLix automation server; every server call is made under one static
    /// lock shared by all instances of this class.
    /// </summary>
    public class MagiCOM
    {
        /// <summary>
        /// Separator used when CheckCOMResult joins the texts of several ErrorMsg elements.
        /// </summary>
        const string NEWLINE = "\n";
        /// <summary>
        /// Static, so the lock is shared by every instance; a C# lock is reentrant on one thread,
        /// which lets CheckCOMResult call GetLastError inside a wrapper's lock without deadlock.
        /// </summary>
        static object mLockObject = new object();

        /// <summary>
        /// Older server interface; null means the server was not found or does not implement it,
        /// and CheckLoaded then throws for every wrapper.
        /// </summary>
        IBelviLix201104 mMc = null;
        /// <summary>
        /// Newer interface taken from the same object; it can be null while mMc is set, and only
        /// GetDatasetStreamAsBase64 needs it.
        /// </summary>
        IBelviLix202107 mMc202107 = null;

        bool mTrackCalls = false;
        bool mLogEverything = false; // Means to track all calls.
        /// <summary>
        /// On by default, so call text is recorded and negative codes throw unless a caller turns
        /// it off.
        /// </summary>
        bool mLogErrors = true;
        /// <summary>
        /// Holds the last call's text, or the message of the last CheckLoaded failure; read by
        /// GetLastCallString and passed into exception messages.
        /// </summary>
        string mCallTrackerStr = string.Empty; // Text for debugging COM.

        /// <summary>
        /// Throws the ApplicationException from CheckLoaded when no running server implementing the
        /// older interface is found, so a constructed instance always has mMc set.
        /// </summary>
        public MagiCOM()
        {
            try
            {
                // Attempt to get the COM object instance in order to call the following methods.
                // Multiple simultaneous instance creation is not allowed and crashes Autocad, hence the lock.
                lock (mLockObject)
                {
                    // GetActiveObject attaches to an instance already registered as running under
                    // this ProgID and throws when none is running; it does not start the server.
                    object lInstance = System.Runtime.InteropServices.Marshal.GetActiveObject("MagiComSrv.BelviLix");
                    // The as casts yield null instead of throwing when the object lacks an
                    // interface.
                    mMc = lInstance as IBelviLix201104;
                    mMc202107 = lInstance as IBelviLix202107;
                }
            }
            catch 
            {
                // Means the COM object is not loaded.
                mMc = null;
            }

            // Check the COM object is loaded when MagiCOM instance is created.
            CheckLoaded(201104);
        }

        /// <summary>
        /// Any one of the three flags enables recording of call text; turning any one off clears
        /// the text even while another flag stays on.
        /// </summary>
        public bool TrackCalls
        {
            set
            {
                if (value == false)
                {
                    // Clear the string when tracking is turned off.
                    mCallTrackerStr = string.Empty;
                }
                mTrackCalls = value;
            }
            get { return mTrackCalls; }
        }

        /// <summary>
        /// Besides enabling recording, this flag decides in CheckCOMResult whether a negative code
        /// throws or is returned to the caller.
        /// </summary>
        public bool LogErrors
        {
            set
            {
                if ( value == false )
                {
                    // Clear the string when tracking is turned off.
                    mCallTrackerStr = string.Empty;
                }
                mLogErrors = value;
            }
            get { return mLogErrors; }
        }

        public bool McComInstanceCreated
        {
            get
            {
                return mMc != null;
            }
        }

        public bool LogEverything
        {
            set
            {
                if (value == false)
                {
                    // Clear the string when tracking is turned off.
                    mCallTrackerStr = string.Empty;
                }
                mLogEverything = value;
            }
            get { return mLogEverything; }
        }

        /// <summary>
        /// Checks only the older interface; Is2022UR1OrNewerLoaded covers the newer one.
        /// </summary>
        public bool IsLoaded()
        {
            return mMc != null;
        }

        public bool Is2022UR1OrNewerLoaded()
        {
            return mMc202107 != null;
        }

        /// <summary>
        /// Any apiVersion other than the two listed leaves isLoaded false, so the call always
        /// throws.
        /// </summary>
        private void CheckLoaded(int apiVersion = 201104)
        {
            bool isLoaded = false;
            switch (apiVersion)
            {
                case 201104:
                    isLoaded = IsLoaded();
                    break;
                case 202107:
                    isLoaded = Is2022UR1OrNewerLoaded();
                    break;
            }

            if ( isLoaded == false )
            {
                // Example: with apiVersion 202107, mMc set and mMc202107 null, the message asks
                // for a newer server; with mMc null it reports the server as not loaded.
                mCallTrackerStr = apiVersion > 201104 && IsLoaded() ? 
                    $"Newer version of BelviLix (API {apiVersion}) is required" :
                    "BelviLix is not loaded";
                throw new BelviLix.Plugins.ApplicationException(mCallTrackerStr);
            }

        }

        /// <summary>
        /// Returns the text of the last recorded call or of the last CheckLoaded failure; it is
        /// empty after a flag has been turned off.
        /// </summary>
        public string GetLastCallString()
        {
            return mCallTrackerStr;
        }

        /// <summary>
        /// Called from CheckCOMResult after every wrapped call, so it re-enters the lock the
        /// wrapper already holds.
        /// </summary>
        public string GetLastError()
        {
            lock (mLockObject)
            {
                CheckLoaded();

                return mMc.getLastError();
            }
        }

        // Error codes < 0 means that the method finished badly.
        /// <summary>
        /// Gets BelviLix version
        /// </summary>
        /// <returns>
        /// Returns version of the BelviLix.
        /// </returns>
        public int GetVersion()
        {
            lock (mLockObject)
            {
                CheckLoaded();

                int err = mMc.getVersion();

                if ((mTrackCalls == true) || (mLogErrors == true) || (mLogEverything == true))
                {
                    mCallTrackerStr = String.Format("int getVersion()");
                }
                CheckCOMResult(err);
                // The raw value is returned here, not reduced to 0 as in the other wrappers,
                // because a non-negative result is the version.
                return err;
            }
        }

        /// <summary>
        /// Gets the part atttribute.
        /// </summary>
        /// <param name="PartHandle">Part handle.</param>
        /// <param name="AttName">Atribute name.</param>
        /// <param name="AttrValue">Out value for of the attribute.</param>
        public int GetPartAtt(string PartHandle, string AttName, out string AttrValue)
        {
            // Preset so the parameter holds a value before the lock; the server call then
            // overwrites it.
            AttrValue = "";
            lock (mLockObject)
            {
                CheckLoaded();
                int err = mMc.getPartAtt(PartHandle, AttName, out AttrValue);
                // The text is built after the call so it shows the returned out values, and before
                // CheckCOMResult, which puts it into the error message.
                if ((mTrackCalls == true) || (mLogErrors == true) || (mLogEverything == true))
                {
                    mCallTrackerStr = String.Format("int getPartAtt ( '{0}', '{1}', out '{2}' )", PartHandle, AttName, AttrValue);
                }
                CheckCOMResult(err);

                // Example: a server result of 3 returns 0; a result of -4 gets here only when
                // LogErrors is off, since CheckCOMResult throws otherwise, and it is returned
                // unchanged.
                return err < 0 ? err : 0;
            }
        }

        public int SetPartAtt(string PartHandle, string AttName, string AttrValue)
        {
            lock (mLockObject)
            {
                CheckLoaded();
                int err = mMc.setPartAtt(PartHandle, AttName, AttrValue);
                if ((mTrackCalls == true) || (mLogErrors == true) || (mLogEverything == true))
                {
                    mCallTrackerStr = String.Format("int setPartAtt ( '{0}', '{1}', '{2}' )", PartHandle, AttName, AttrValue);
                }
                CheckCOMResult(err);
                return err < 0 ? err : 0;
            }
        }

        public int GetPartAttPoint(string PartHandle, string AttName, out double x, out double y, out double z)
        {
            x = 0.0;
            y = 0.0;
            z = 0.0;
            lock (mLockObject)
            {
                CheckLoaded();
                int err = mMc.getPartAttPoint(PartHandle, AttName, out x, out y, out z);
                if ((mTrackCalls == true) || (mLogErrors == true) || (mLogEverything == true))
                {
                    mCallTrackerStr = String.Format("int getPartAttPoint ( '{0}', '{1}', out {2}, out {3}, out {4} )", 
                               PartHandle, AttName, x, y, z);
                }
                CheckCOMResult(err);
                return err < 0 ? err : 0;
            }
        }

        public int SetPartAttPoint(string PartHandle, string AttName, double x, double y, double z)
        {
            lock (mLockObject)
            {
                CheckLoaded();
                int err = mMc.setPartAttPoint(PartHandle, AttName, x, y, z);
                if ((mTrackCalls == true) || (mLogErrors == true) || (mLogEverything == true))
                {
                    mCallTrackerStr = String.Format("int setPartAttPoint ( '{0}', '{1}', out {2}, out {3}, out {4} )",
                               PartHandle, AttName, x, y, z);
                }
                CheckCOMResult(err);
                return err < 0 ? err : 0;
            }
        }

        public int GetPartAttDouble(string PartHandle, string AttName, out double AttrValue)
        {
            AttrValue = 0.0;
            lock (mLockObject)
            {
                CheckLoaded();
                int err = mMc.getPartAttDouble(PartHandle, AttName, out AttrValue);
                if ((mTrackCalls == true) || (mLogErrors == true) || (mLogEverything == true))
                {
                    mCallTrackerStr = String.Format("int getPartAttDouble ( '{0}', '{1}', out '{2}' )", PartHandle, AttName, AttrValue);
                }
                CheckCOMResult(err);
                return err < 0 ? err : 0;
            }
        }

        public int SetPartAttDouble(string PartHandle, string AttName, double AttrValue)
        {
            lock (mLockObject)
            {
                CheckLoaded();
                int err = mMc.setPartAttDouble(PartHandle, AttName, AttrValue);
                if ((mTrackCalls == true) || (mLogErrors == true) || (mLogEverything == true))
                {
                    mCallTrackerStr = String.Format("int setPartAttDouble ( '{0}', '{1}', out '{2}' )", PartHandle, AttName, AttrValue);
                }
                CheckCOMResult(err);
                return err < 0 ? err : 0;
            }
        }

        public int CreatePart(string XmlParams, out string PartHandle)
        {
            PartHandle = "";
            lock (mLockObject)
            {
                CheckLoaded();
                int err = mMc.createPart(XmlParams, out PartHandle);
                if ((mTrackCalls == true) || (mLogErrors == true) || (mLogEverything == true))
                {
                    // XmlParams and the returned handle go whole into the call text, so long XML
                    // yields long exception messages.
                    mCallTrackerStr = String.Format("int createPart ( '{0}', out '{1}' )", XmlParams, PartHandle);
                }
                CheckCOMResult(err);
                return err < 0 ? err : 0;
            }
        }

        public int SelectPart(string XmlParams, out string HandleList)
        {
            HandleList = "";
            lock (mLockObject)
            {
                CheckLoaded();
                int err = mMc.selectPart(XmlParams, out HandleList);
                if ((mTrackCalls == true) || (mLogErrors == true) || (mLogEverything == true))
                {
                    mCallTrackerStr = String.Format("int selectPart ( '{0}', out '{1}' )", XmlParams, HandleList);
                }
                CheckCOMResult(err);
                return err < 0 ? err : 0;
            }
        }

        public int CreateConnectionStub(string XmlParams, out string PartHandle)
        {
            PartHandle = "";
            lock (mLockObject)
            {
                CheckLoaded();
                int err = mMc.createConnectionStub(XmlParams, out PartHandle);
                if ((mTrackCalls == true) || (mLogErrors == true) || (mLogEverything == true))
                {
                    mCallTrackerStr = String.Format("int createConnectionStub ( '{0}', out '{1}' )", XmlParams, PartHandle);
                }
                CheckCOMResult(err);
                return err < 0 ? err : 0;
            }
        }

        public int SetBinVariableSize(int IVar, int SizeInBytes)
        {
            lock (mLockObject)
            {
                CheckLoaded();
                int err = mMc.setBinVariableSize(IVar, SizeInBytes);
                if ((mTrackCalls == true) || (mLogErrors == true) || (mLogEverything == true))
                {
                    mCallTrackerStr = String.Format("int setBinVariableSize ( {0}, {1} )", IVar, SizeInBytes);
                }
                CheckCOMResult(err);
                return err < 0 ? err : 0;
            }
        }

        public int SetBinVariableData(int IVar, int OffsetInBytes, string HexData)
        {
            lock (mLockObject)
            {
                CheckLoaded();
                int err = mMc.setBinVariableData(IVar, OffsetInBytes, HexData);
                if ((mTrackCalls == true) || (mLogErrors == true) || (mLogEverything == true))
                {
                    // Only the first 32 hex characters go into the call text; null or shorter data
                    // is used as is, and "..." is appended either way.
                    string hexStart = (HexData != null && HexData.Length > 32) ? HexData.Substring(0, 32) : HexData;
                    mCallTrackerStr = String.Format("int setBinVariableData ( {0}, {1}, '{2}...' )", IVar, OffsetInBytes, hexStart);
                }
                CheckCOMResult(err);
                return err < 0 ? err : 0;
            }
        }

        public int FreeBinVariable(int IVar)
        {
            lock (mLockObject)
            {
                CheckLoaded();
                int err = mMc.freeBinVariable(IVar);
                if ((mTrackCalls == true) || (mLogErrors == true) || (mLogEverything == true))
                {
                    mCallTrackerStr = String.Format("int freeBinVariable ( {0} )", IVar);
                }
                CheckCOMResult(err);
                return err < 0 ? err : 0;
            }
        }

        public int ManageProductData(string XmlParams)
        {
            lock (mLockObject)
            {
                CheckLoaded();
                int err = mMc.manageProductData(XmlParams);
                if ((mTrackCalls == true) || (mLogErrors == true) || (mLogEverything == true))
                {
                    mCallTrackerStr = String.Format("int manageProductData ( '{0}' )", XmlParams);
                }
                CheckCOMResult(err);
                return err < 0 ? err : 0;
            }
        }

        public int ErasePart(string XmlParams)
        {
            lock (mLockObject)
            {
                CheckLoaded();
                int err = mMc.erasePart(XmlParams);
                if ((mTrackCalls == true) || (mLogErrors == true) || (mLogEverything == true))
                {
                    mCallTrackerStr = String.Format("int erasePart ( '{0}' )", XmlParams);
                }
                CheckCOMResult(err);
                return err < 0 ? err : 0;
            }
        }

        public int MovePart(string XmlParams)
        {
            lock (mLockObject)
            {
                CheckLoaded();
                int err = mMc.movePart(XmlParams);
                if ((mTrackCalls == true) || (mLogErrors == true) || (mLogEverything == true))
                {
                    mCallTrackerStr = String.Format("int movePart ( '{0}' )", XmlParams);
                }
                CheckCOMResult(err);
                return err < 0 ? err : 0;
            }
        }

        public int ManageCalculationDatabase(string XmlParams, out string XMLResults)
        {
            XMLResults = "";
            lock (mLockObject)
            {
                CheckLoaded();
                int err = mMc.manageCalculationDatabase(XmlParams, out XMLResults);
                if ((mTrackCalls == true) || (mLogErrors == true) || (mLogEverything == true))
                {
                    mCallTrackerStr = String.Format("int manageCalculationDatabase ( '{0}', out '{1}' )", XmlParams, XMLResults);
                }
                CheckCOMResult(err);
                return err < 0 ? err : 0;
            }
        }

        public int SelectProduct(string XmlParams)
        {
            lock (mLockObject)
            {
                CheckLoaded();
                int err = mMc.selectProduct(XmlParams);
                if ((mTrackCalls == true) || (mLogErrors == true) || (mLogEverything == true))
                {
                    mCallTrackerStr = String.Format("int SelectProduct ( '{0}' )", XmlParams);
                }
                CheckCOMResult(err);
                return err < 0 ? err : 0;
            }
        }

        public int Calculate(string XmlParams)
        {
            lock (mLockObject)
            {
                CheckLoaded();
                int err = mMc.calculate(XmlParams);
                if ((mTrackCalls == true) || (mLogErrors == true) || (mLogEverything == true))
                {
                    mCallTrackerStr = String.Format("int calculate ( '{0}' )", XmlParams);
                }
                CheckCOMResult(err);
                return err < 0 ? err : 0;
            }
        }

        /// <summary>
        /// Internal helper function to handle error codes.
        /// </summary>
        /// <param name="err"></param>
        private void CheckCOMResult(int err)
        {
            // Fetched after every call, whether it succeeded or not, and handed to the exception
            // as LastError.
            string lastErrorMsg = GetLastError();

            // Fallback message. Example: call text "int erasePart ( 'a' )", err -3 and a last
            // error of "failed" give "int erasePart ( 'a' ) return -3. failed".
            string callStr = mCallTrackerStr + " return " + err.ToString() + ". " + lastErrorMsg;

            // With LogErrors off a negative code does not throw, and the wrapper returns it
            // instead.
            if ( (err < 0) && (mLogErrors == true))
            {
                // Attempt to get better error message.
                string betterErrStr = String.Empty;
                try
                {
                    XmlDocument doc = new XmlDocument();
                    // With no resolver, external DTDs or entities referenced in the server text
                    // are not fetched.
                    doc.XmlResolver = null;

                    // Text that is not XML makes LoadXml throw; the empty catch then leaves
                    // betterErrStr empty, so the fallback message is used.
                    doc.LoadXml(lastErrorMsg);

                    // Example: two ErrorMsg elements with texts A and B give A and B joined by a
                    // newline, in document order.
                    XmlNodeList errors = doc.GetElementsByTagName("ErrorMsg");

                    foreach (XmlNode node in errors)
                    {
                        if (betterErrStr.Length > 0)
                        {
                            betterErrStr += NEWLINE;
                        }
                        betterErrStr += node.InnerText;
                    }
                }
                catch { }

                // Also taken when the XML parses but contains no ErrorMsg element, or only empty
                // ones.
                if (betterErrStr == string.Empty)
                {
                    betterErrStr = callStr;
                }
                throw new MagiCOMException(betterErrStr, err, lastErrorMsg, mCallTrackerStr);
            }

        }

        public int GetDatasetStreamAsBase64(out string datasetQpdStreamBase64)
        {
            lock (mLockObject)
            {
                // Needs the 202107 interface; CheckLoaded throws when the server lacks it.
                CheckLoaded(202107);
                // CheckLoaded(202107) has already thrown if the newer interface is missing, so
                // mMc202107 is not null here.
                int err = mMc202107.getProductQpdStreamAsBase64(out datasetQpdStreamBase64);
                if ((mTrackCalls == true) || (mLogErrors == true) || (mLogEverything == true))
                {
                    // The Base64 output is left out of the call text, unlike the out strings that
                    // other wrappers record.
                    mCallTrackerStr = $"int getProductQpdStreamAsBase64()";
                }
                CheckCOMResult(err);
                return err < 0 ? err : 0;
            }
        }
    }
}
