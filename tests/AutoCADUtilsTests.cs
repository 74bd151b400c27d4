using System;
using System.IO;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using BelviLix.Plugins.AutoCAD.Utils;
using Xunit;

namespace BelviLix.Tests
{
    /// <summary>
    /// Through the AutoCAD stand-in; "Console" collection: tests that redirect Console.In must not run in parallel.
    /// </summary>
    [Collection("Console")]
    public class AutoCADUtilsTests
    {
        private static Document Document
        {
            get { return Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument; }
        }

        [Fact]
        public void XrecordIsReadBackUnderItsNamesAndMissingOneIsEmpty()
        {
            string handle = Document.Database.AddObject().Handle;

            XDataUtils.SetXrecord(handle, "TestApp", "Product", "first");
            XDataUtils.SetXrecord(handle, "TestApp", "Product", "second");
            XDataUtils.SetXrecord(handle, "TestApp", "Room", "room");

            Assert.Equal("second", XDataUtils.GetXrecord(handle, "TestApp", "Product"));
            Assert.Equal("room", XDataUtils.GetXrecord(handle, "TestApp", "Room"));
            Assert.Equal(string.Empty, XDataUtils.GetXrecord(handle, "OtherApp", "Product"));
            Assert.Equal(string.Empty, XDataUtils.GetXrecord(Document.Database.AddObject().Handle, "TestApp", "Product"));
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

            AcadHandlesList handles = ACADUtils.SelectObjects("Select product:", ref retVal, true);

            Assert.Equal(SelectObjectsRetVal.RetOkNone, retVal);
            Assert.Equal(new[] { "2A0" }, handles);
        }

        [Fact]
        public void PickFirstSelectionAndInstalledObjectsAreFound()
        {
            ObjectId last = ACADUtils.GetLastObjectId();
            ObjectId first = Document.Database.AddObject();
            ObjectId second = Document.Database.AddObject();

            Assert.Equal(new[] { first.Handle, second.Handle }, ACADUtils.GetInstalledObjectHandles(last));
            Assert.Equal(second.Handle, ACADUtils.GetLastObjectId().Handle);
            Assert.Equal(new[] { first.Handle, second.Handle }, ACADUtils.GetAllObjectHandles().GetRange(ACADUtils.GetAllObjectHandles().Count - 2, 2));

            Document.Editor.SetImpliedSelection(new[] { first });
            Assert.True(ACADUtils.SingleObjectSelected(out string handle));
            Assert.Equal(first.Handle, handle);

            Document.Editor.SetImpliedSelection(new[] { first, second });
            Assert.False(ACADUtils.SingleObjectSelected(out handle));
            Document.Editor.SetImpliedSelection(new ObjectId[0]);
        }
    }
}
