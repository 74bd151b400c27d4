// Stand-in for AutoCAD: the application, its one open document and the document's editor and database.
using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;

namespace Autodesk.AutoCAD.ApplicationServices
{
    public static class Application
    {
        public static void ShowAlertDialog(string message)
        {
            Console.WriteLine(message);
        }
    }

    public class DocumentCollection
    {
        public Document MdiActiveDocument { get; } = new Document();
    }

    public class Document
    {
        public Document()
        {
            Editor = new Editor(Database);
        }

        public Editor Editor { get; }
        public Database Database { get; } = new Database();

        /// <summary>
        /// Writes the command string; the flags (activate, wrapUpInactiveDoc, echoCommand) change nothing here.
        /// </summary>
        public void SendStringToExecute(string command, bool activate, bool wrapUpInactiveDoc, bool echoCommand)
        {
            Console.WriteLine(command);
        }
    }
}

namespace Autodesk.AutoCAD.ApplicationServices.Core
{
    public static class Application
    {
        public static DocumentCollection DocumentManager { get; } = new DocumentCollection();

        public static Version Version { get; } = new Version(24, 0);
    }
}
