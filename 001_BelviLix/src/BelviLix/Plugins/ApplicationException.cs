using System;

namespace BelviLix.Plugins
{
    /// <summary>
    /// Error of the plug-in itself, with a message meant for the user.
    /// </summary>
    [Serializable]
    public class ApplicationException : Exception
    {
        public ApplicationException(string message)
            : base(message)
        { }
    }
}
