using System;
using System.IO;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using BelviLix.Plugins.AutoCAD.Utils;
using Xunit;

namespace BelviLix.Tests
{
    /// <summary>
    /// Base of the tests that redirect Console's input or output: each gets them back when it
    /// ends, and the "Console" collection keeps such tests from running in parallel.
    /// </summary>
    public abstract class ConsoleTests : IDisposable
    {
        /// <summary>
        /// Field initializers run before the test body, so these hold the streams as they were
        /// before any SetIn or SetOut in the test.
        /// </summary>
        private readonly TextReader input = Console.In;
        private readonly TextWriter output = Console.Out;

        public void Dispose()
        {
            Console.SetIn(input);
            Console.SetOut(output);
        }
    }

    /// <summary>
    /// Through the AutoCAD stand-in.
    /// </summary>
    [Collection("Console")]
    public class AutoCADUtilsTests : ConsoleTests
    {
        private static Document Document
        {
            get { return Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument; }
        }

        [Theory]
        [InlineData("2A0 2A1\n", SelectObjectsRetVal.OK, "2A0,2A1")]
        [InlineData("\n", SelectObjectsRetVal.RETURN, "")]
        [InlineData("esc\n", SelectObjectsRetVal.RETURN, "")]
        public void SelectionOutcomeGivesItsRetVal(string input, SelectObjectsRetVal expected, string expectedHandles)
        {
            Console.SetIn(new StringReader(input));

            AcadHandlesList handles = ACADUtils.SelectObjects("Select:", out SelectObjectsRetVal retVal);

            Assert.Equal(expected, retVal);
            Assert.Equal(expectedHandles, string.Join(",", handles));
        }

        [Fact]
        public void SingleSelectionKeepsFirstPickedObject()
        {
            Console.SetIn(new StringReader("2A0 2A1\n"));
            SelectObjectsRetVal retVal = SelectObjectsRetVal.RetOkNone;

            // Given true, this overload keeps only the first of the two typed handles.
            AcadHandlesList handles = ACADUtils.SelectObjects("Select product:", ref retVal, true);

            Assert.Equal(new[] { "2A0" }, handles);
        }

        [Fact]
        public void InstalledObjectsAreThoseAddedAfterTheLastOne()
        {
            // Because the shared database may already hold objects, the test takes the current
            // last id rather than assuming an empty drawing. The two objects added after it are
            // expected back in order of addition.
            ObjectId last = ACADUtils.GetLastObjectId();
            ObjectId first = Document.Database.AddObject();
            ObjectId second = Document.Database.AddObject();

            Assert.Equal(new[] { first.Handle, second.Handle }, ACADUtils.GetInstalledObjectHandles(last));
        }
    }
}
