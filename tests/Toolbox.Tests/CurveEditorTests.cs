/*
 * Tests of the CAM editor plug-in. The static constructor points the application at the test
 * output folder once, and OpenEditor builds an editor through the plug-in's factory. Each test
 * imports a profile from Data/CurveEditor next to this source file, then checks the curve, the
 * undo stack, the written file or the output window. Wizard pages are built by reflection on the
 * plug-in's nonpublic types and are fed text through their Validated event, so their bindings
 * write into segment objects the test holds. The print test renders one page into a bitmap and
 * scans its pixels.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Xml;
using Dorrevia.Toolbox.BusinessLogic;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl;
using Dorrevia.Toolbox.CurveEditor2;
using Dorrevia.Toolbox.CurveEditor2.Elements;
using Dorrevia.Toolbox.CurveEditor2.Wizards;
using Xunit;
using Editor = Dorrevia.Toolbox.CurveEditor2.CurveEditor2;

namespace Dorrevia.Toolbox.Tests
{
    /// <summary>
    /// CAM editor plug-in (CurveEditor2): its factory as the Toolbox loads it, and the editor's own
    /// commands on an offline drive: open and save a profile, undo and redo, the Nolte import and
    /// its error path.
    /// </summary>
    public class CurveEditorTests
    {
        /// <summary>
        /// Runs once before any test of the class, so MainForm.ApplicationFolder is set before
        /// OpenEditor reads its Config subfolder.
        /// </summary>
        static CurveEditorTests()
        {
            MainForm.LoadApplicationFolder(Path.GetDirectoryName(new Uri(typeof(CurveEditorTests).Assembly.CodeBase).LocalPath));
        }

        /// <summary>
        /// CallerFilePath fills sourceFile with this source file's path at compile time, so data is
        /// read from the source tree rather than the build output; callers pass only the name.
        /// </summary>
        private static string DataFile(string name, [CallerFilePath] string sourceFile = "")
        {
            return Path.Combine(Path.GetDirectoryName(sourceFile), "Data", "CurveEditor", name);
        }

        /// <summary>
        /// The CAM editor on an offline DDS drive, made by the plug-in's factory.
        /// </summary>
        private static Editor OpenEditor()
        {
            // The drive is built from firmware 1.0.0 with this application type code, node 7, no
            // bus baud rate and the Config folder under the application folder.
            FirmwareVersion firmware = new FirmwareVersion(1, 0, 0) { ApplicationTypeCode = 0x310 };
            Device drive = Device.CreateDevice(enumBaudrate.NONE, firmware, 7, "firmware_drive",
                Path.Combine(MainForm.ApplicationFolder, "Config"), false);
            IExtensionFactory factory = ExtensionFactory.Instance;
            // ElementAt(1) takes the second type the factory lists; the cast throws if that type's
            // instance is not a CurveEditor2.
            return (Editor)factory.CreateInstance(factory.ExtensionTypes.ElementAt(1), drive);
        }

        /// <summary>
        /// An event segment page of the plug-in, built as its wizard builds pages: on a wrapper
        /// that holds the segment.
        /// </summary>
        private static UserControl SegmentPage(string page, TimeSegment segment)
        {
            // Nonpublic wizard types are looked up by full name; the '+' in the wrapper's name is
            // how reflection names a type nested in AddCamEventSegmentWiz.
            const string wizards = "Dorrevia.Toolbox.CurveEditor2.Wizards.CamEventSegment.";
            Assembly plugin = typeof(Editor).Assembly;
            // The true argument lets Activator call a nonpublic parameterless constructor; Segment
            // has a nonpublic setter, so it is set by reflection as well.
            object wrapper = Activator.CreateInstance(plugin.GetType(wizards + "AddCamEventSegmentWiz+SegmentWrapper"), true);
            wrapper.GetType().GetProperty("Segment", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(wrapper, segment);
            // The page's constructor takes the wrapper, so the page's bindings end up on the
            // segment set above.
            UserControl control = (UserControl)Activator.CreateInstance(plugin.GetType(wizards + page), wrapper);
            // A page that is never placed on a form has no BindingContext to inherit, and its data
            // bindings would stay inactive without this one.
            control.BindingContext = new BindingContext();
            return control;
        }

        /// <summary>
        /// Types the text into the page's box and leaves the box.
        /// </summary>
        private static void Enter(Control page, string box, string text)
        {
            TextBox textBox = ExtensionSet500Tests.Field<TextBox>(page, box);
            textBox.Text = text;
            // OnValidated is protected, so it is invoked by reflection; raising Validated has the
            // effect of leaving the box, without needing a window or focus.
            typeof(Control).GetMethod("OnValidated", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(textBox, new object[] { EventArgs.Empty });
        }

        /// <summary>
        /// The plug-in's print document, with its page printing open to a test.
        /// </summary>
        private class PagePrinter : ImagePrintDocument
        {
            /// <summary>
            /// The base class takes a list of images; this printer always holds exactly the one
            /// image it is given.
            /// </summary>
            public PagePrinter(Image image) : base(new List<Image> { image })
            {
            }

            public void PrintPage(PrintPageEventArgs e)
            {
                // OnPrintPage is protected on PrintDocument, so this public method lets the test
                // call it with its own Graphics instead of running a print job.
                OnPrintPage(e);
            }
        }

        [Fact]
        public void FactoryRegistersBothEditorsThroughTheExtensionEnvironment()
        {
            // Both expected names are looked up among extensions whose runtime type is the editor
            // class, so the one class must be registered under two entries.
            string[] names = ExtensionEnvironment.Instance.Extensions
                .Where(t => t.RuntimeType == typeof(Editor)).Select(t => t.Name).ToArray();

            Assert.Contains("Curve Editor", names);
            Assert.Contains("CAM Editor", names);
        }

        [Fact]
        public void ProfileOpenedAndSavedThroughTheEditorReadsBackEqual()
        {
            using (Editor editor = OpenEditor())
            {
                Curve curve = editor.ImportCam(DataFile("basic.cam"));
                // A GUID name keeps runs from sharing a file; it is deleted right after being read
                // back, before any assert can fail.
                string saved = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".cam");
                editor.SaveCam(curve, saved);

                Curve reopened = editor.ImportCam(saved);
                File.Delete(saved);

                Assert.Equal(Isd510CamProfileType.Basic, curve.ProfileType);
                Assert.Equal(3, curve.GuideNodeCount);
                // Comparing the serialized inner XML of both profiles covers every saved field,
                // not just the profile type and node count asserted above.
                Assert.Equal(((CamProfile)curve.IsdCurve).Serialize().DocumentElement.InnerXml,
                    ((CamProfile)reopened.IsdCurve).Serialize().DocumentElement.InnerXml);
            }
        }

        [Fact]
        public void OpenedAdvancedProfilePlacesEachNodeWhereItsSegmentEnds()
        {
            using (Editor editor = OpenEditor())
            {
                // The file holds only master positions: a guide poly of 0.25 rev from node 0 to
                // node 1, and a return segment back to node 0.
                Curve curve = editor.ImportCam(DataFile("advanced.cam"));

                Assert.Equal(Isd510CamProfileType.Advanced, curve.ProfileType);
                // 0.25 rev is 90 degrees, so node 1 sits where the guide poly ends, and node 0
                // stays at 0 where the return segment ends.
                Assert.Equal(90.0, curve.GuideNodeValues.Single(n => n.Id == 1).PositionYDeg, 6);
                Assert.Equal(0.0, curve.GuideNodeValues.Single(n => n.Id == 0).PositionYDeg, 6);
            }
        }

        [Fact]
        public void OpenedProfilePlacesTheNodeAfterAMoveDistanceSegmentWhereTheSegmentEnds()
        {
            using (Editor editor = OpenEditor())
            {
                // The move distance segment starts at 0.5 rev and simulates no distance, so it ends
                // at 180 deg, away from node 0.
                Curve curve = editor.ImportCam(DataFile("movedistance.cam"));

                Assert.Equal(180.0, curve.GuideNodeValues.Single(n => n.Id == 1).PositionYDeg, 6);
            }
        }

        [Fact]
        public void OpenedProfileKeepsTheEventNodesOfItsContainer()
        {
            using (Editor editor = OpenEditor())
            {
                Curve curve = editor.ImportCam(DataFile("container.cam"));

                // Names are compared in order and carry the node IDs in brackets, so IDs 3 and 4
                // must come through as stored in the file.
                Assert.Equal(new[] { "[3]: Event node", "[4]: Event node" }, curve.TimeNodeValues.Select(n => n.Name));
                Assert.Equal(1, curve.TimeSegmentCount);
            }
        }

        [Fact]
        public void UndoRemovesTheOpenedCurveAndRedoBringsItBack()
        {
            using (Editor editor = OpenEditor())
            {
                Curve curve = editor.ImportCam(DataFile("basic.cam"));

                // Importing counts as one undoable step: undoing it clears CurrentCurve, and redo
                // restores the same Curve instance, as Assert.Same requires, not a reloaded copy.
                editor.Undo();
                Curve afterUndo = editor.CurrentCurve;
                editor.Redo();

                Assert.Null(afterUndo);
                Assert.Same(curve, editor.CurrentCurve);
            }
        }

        [Fact]
        public void NolteImportMakesNodesAndClosedSegments()
        {
            using (Editor editor = OpenEditor())
            {
                string error;
                // The error text is passed as the assertion message, so a failed import reports
                // why.
                Assert.True(editor.ImportNolte(DataFile("nolte.txt"), out error), error);

                Curve curve = editor.CurrentCurve;
                // The 360 line repeats the 0 line and is skipped; the last node joins the first.
                Assert.Equal(4, curve.GuideNodeCount);
                Assert.Equal(4, curve.GuideSegmentCount);
                // Single throws if no node, or more than one, has PositionX exactly 90, so this
                // also checks that the import kept that X value exactly.
                Assert.Equal(45.0, curve.GuideNodeValues.Single(n => n.PositionX == 90.0).PositionYDeg, 6);
            }
        }

        [Fact]
        public void LabelingBlockAddedInItsWindowIsPlacedInDegreesAndUndone()
        {
            using (Editor editor = OpenEditor())
            {
                Curve curve = editor.ImportCam(DataFile("labeling.cam"));
                // The window is opened first so that its drawn curve can be read; the cast throws
                // if a labeling profile opens some other window type.
                LabelingCurveWindow window = (LabelingCurveWindow)editor.OpenCurveWindow(curve);

                editor.AddLabelingBlock(enumBlockType.ConstantSpeedBlock, new System.Windows.Point(300.0, 0.0));
                // Only the added block starts past 250, so Single picks it out from the profile's
                // existing blocks.
                Block added = curve.BlockValues.Single(b => b.StartGuideValue > 250.0);
                // The drawn node count is read before Undo: it is 6 with the added block and 4
                // after undo, while the block count goes back to 2.
                int drawnNodes = window.getCurve().GuideNodeCount;
                editor.Undo();

                Assert.Equal(300.0, added.StartGuideValue.Value, 6);
                Assert.Equal(6, drawnNodes);
                Assert.Equal(2, curve.BlockCount);
                Assert.Equal(4, window.getCurve().GuideNodeCount);
            }
        }

        [Fact]
        public void GridPointsPast360DegreesImportWithTheWarningShown()
        {
            using (Editor editor = OpenEditor())
            {
                string error;
                Assert.True(editor.ImportGridPoints(DataFile("gridpoints.csv"), out error), error);

                // Values past 360 degrees still import; the warning is read from the first control
                // in the editor's private outputWin field.
                Assert.Contains("WARNING: There is at least one value bigger than 360 degrees.",
                    ExtensionSet500Tests.Field<System.Windows.Forms.Control>(editor, "outputWin").Controls[0].Text);
            }
        }

        [Fact]
        public void GridPointsWithCommaDecimalsAfterAnIntegerRowImportAsFractions()
        {
            using (Editor editor = OpenEditor())
            {
                string error;
                Assert.True(editor.ImportGridPoints(DataFile("gridpoints_comma.csv"), out error), error);

                // Read as 25 and 5 in en-US, the second row would be left out with the warning.
                Assert.Equal(string.Empty, error);
            }
        }

        [Fact]
        public void CurveRenamedToATakenNameEndingIn999GetsTheNextNumber()
        {
            using (Editor editor = OpenEditor())
            {
                Curve first = editor.ImportCam(DataFile("basic.cam"));
                Curve second = editor.ImportCam(DataFile("basic.cam"));
                // Giving first the name cam_999 takes that name, so second cannot keep it when
                // renamed below; its suffix must count on as a number, 999 to 1000.
                first.Name = "cam_999";

                second.Name = "cam_999";

                Assert.Equal("cam_1000", second.Name);
            }
        }

        [Fact]
        public void MalformedNolteFileIsRejectedWithItsLine()
        {
            using (Editor editor = OpenEditor())
            {
                string error;
                bool imported = editor.ImportNolte(DataFile("nolte_malformed.txt"), out error);

                Assert.False(imported);
                Assert.Equal("There is an error when trying to parse abc in line 2", error);
                Assert.Null(editor.CurrentCurve);
            }
        }

        [Fact]
        public void DetectionSegmentPagesWriteTheValuesEnteredToTheirSegments()
        {
            using (Editor editor = OpenEditor())
            {
                Curve curve = editor.ImportCam(DataFile("advanced.cam"));
                var start = new CurveEditor2.Elements.TimeNode(editor, curve, "A", new System.Windows.Point(0, 0), 0);
                var end = new CurveEditor2.Elements.TimeNode(editor, curve, "B", new System.Windows.Point(10, 0), 0);
                RectangleMarkSegment mark = new RectangleMarkSegment(editor, curve, "MARK", start, end);
                PatternSearchSegment pattern = new PatternSearchSegment(editor, curve, "PATTERN", start, end);
                // The pages are disposed before the asserts, so the values checked below are what
                // the pages wrote while the text was entered.
                using (UserControl markPage = SegmentPage("RectangleMarkSegmentPage", mark))
                using (UserControl patternPage = SegmentPage("PatternSearchSegmentPage", pattern))
                {
                    ((IWizardPage)markPage).Load();
                    // Each value goes in as text and is checked below as float or ushort, so the
                    // page converts the text to the type of the segment's property.
                    Enter(markPage, "tB_Threshold", "3");
                    Enter(markPage, "tB_MinLength", "4");
                    Enter(markPage, "tB_MaxLength", "5");
                    ExtensionSet500Tests.Field<ComboBox>(markPage, "cB_SourceID").SelectedItem = enumSourceType.digitalInput;
                    // The pattern page is never loaded, yet its entries are expected on the
                    // pattern segment as well.
                    Enter(patternPage, "tB_SubSample", "6");
                    Enter(patternPage, "tB_Threshold", "7");
                    Enter(patternPage, "tB_CheckLength", "8");
                }

                // Boxed values are compared with Equals, so a ushort 3 would not match 3f; the
                // expected types pin each property's type as well as its value.
                Assert.Equal(new object[] { 3f, (ushort)4, (ushort)5, enumSourceType.digitalInput },
                    new object[] { mark.Threshold, mark.MinLength, mark.MaxLength, mark.SourceID });
                Assert.Equal(new object[] { (ushort)6, 7f, (ushort)8 },
                    new object[] { pattern.SubSample, pattern.Threshold, pattern.CheckLength });
            }
        }

        [Fact]
        public void TimePolyPageTakesADurationOfTenThousandMillisecondsAndMore()
        {
            using (Editor editor = OpenEditor())
            {
                Curve curve = editor.ImportCam(DataFile("advanced.cam"));
                var start = new CurveEditor2.Elements.TimeNode(editor, curve, "A", new System.Windows.Point(0, 0), 0);
                var end = new CurveEditor2.Elements.TimeNode(editor, curve, "B", new System.Windows.Point(10, 0), 0);
                // The poly starts at a duration of 100, so the check at the end shows that the
                // page changed it.
                TimePoly poly = new TimePoly(editor, curve, "POLY", start, end, 0f, 0f) { Duration = 100 };
                using (UserControl page = SegmentPage("TimePolyParamsPage", poly))
                {
                    ((IWizardPage)page).Load();
                    // Shown with four significant digits, as "1.235E+04".
                    ExtensionSet500Tests.Field<NumericUpDown>(page, "nu_Duration").Value = 12345;

                    // A five-digit duration must pass the page's validation, and Run must then
                    // write it to the segment.
                    Assert.True(((IWizardPage)page).PageValid, ((IWizardPage)page).ValidationMessage);
                    Assert.True(((IWizardPage)page).Run());
                }

                Assert.Equal(12345, poly.Duration);
            }
        }

        [Fact]
        public void PrintedImageLowerThanThePageLiesBelowTheHeadlineInsideTheMargins()
        {
            // The margins are 40 px in from the sides of the 400 x 500 page, so the printable area
            // ends at x 360 and y 460.
            Rectangle margins = new Rectangle(40, 40, 320, 420);
            // The 340 px image fits inside the 420 px margin height, so only the headline drawn
            // above it can push it toward the bottom margin.
            using (Bitmap image = new Bitmap(100, 340))
            using (Bitmap page = new Bitmap(400, 500))
            using (PagePrinter document = new PagePrinter(image))
            {
                using (Graphics graphics = Graphics.FromImage(image))
                {
                    graphics.Clear(Color.Red);
                }
                using (Graphics graphics = Graphics.FromImage(page))
                {
                    graphics.Clear(Color.White);
                    // The page is printed onto the white bitmap through its Graphics, so the
                    // result can be checked pixel by pixel.
                    document.PrintPage(new PrintPageEventArgs(graphics, margins, new Rectangle(0, 0, 400, 500), new PageSettings()));
                }

                // The headline's rule is the only mark at the right margin.
                int rule = Enumerable.Range(0, page.Height).Last(y => page.GetPixel(margins.Right - 1, y).ToArgb() != Color.White.ToArgb());
                // Each row holding a red pixel belongs to the image; its first and last such rows
                // must both lie between the row after the rule and 459, the last row inside the
                // bottom margin.
                int[] rows = Enumerable.Range(0, page.Height)
                    .Where(y => Enumerable.Range(0, page.Width).Any(x => page.GetPixel(x, y).ToArgb() == Color.Red.ToArgb())).ToArray();
                Assert.InRange(rows.First(), rule + 1, margins.Bottom - 1);
                Assert.InRange(rows.Last(), rule + 1, margins.Bottom - 1);
            }
        }
    }
}
