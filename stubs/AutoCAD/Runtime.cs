// Stand-in for AutoCAD: the runtime types a plug-in uses to declare its start and its commands.
using System;

namespace Autodesk.AutoCAD.Runtime
{
    /// <summary>
    /// Implemented by a plug-in's start class: Initialize when it is loaded, Terminate at the end.
    /// </summary>
    public interface IExtensionApplication
    {
        void Initialize();
        void Terminate();
    }

    /// <summary>
    /// Names the class that the host creates as the plug-in's start.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class ExtensionApplicationAttribute : Attribute
    {
        public ExtensionApplicationAttribute(Type type)
        {
            Type = type;
        }

        public Type Type { get; }
    }

    /// <summary>
    /// Marks a public method as the command typed under GlobalName.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class CommandMethodAttribute : Attribute
    {
        public CommandMethodAttribute(string globalName)
        {
            GlobalName = globalName;
        }

        public string GlobalName { get; }
    }

    public static class SystemObjects
    {
        public static DynamicLinker DynamicLinker { get; } = new DynamicLinker();
    }

    public class DynamicLinker
    {
        /// <summary>
        /// Locale id of the program's language: 1033, English (United States).
        /// </summary>
        public int ProductLcid
        {
            get { return 1033; }
        }
    }
}
