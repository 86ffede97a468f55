/*
 * Tests the digital cam switch plug-in: a table written by DcsIO and parsed back, a file rejected
 * on parsing, DcsTest's search for the switch a move crosses, and the tool's save button refusing
 * a grid with an incomplete row. Data files are read from Data/DigitalCamSwitch beside this source
 * file. The save test calls the tool's private click handler by reflection, while a WinForms timer
 * answers the modal dialogs it opens.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Dorrevia.Toolbox.BusinessLogic;
using Dorrevia.Toolbox.DigitalCamSwitch;
using Xunit;

namespace Dorrevia.Toolbox.Tests
{
    public class DigitalCamSwitchTests
    {
        /// <summary>
        /// CallerFilePath fills sourceFile at compile time, so the name resolves against the source
        /// tree rather than the build output.
        /// </summary>
        static string DataFile(string name, [CallerFilePath] string sourceFile = "")
        {
            return Path.Combine(Path.GetDirectoryName(sourceFile), "Data", "DigitalCamSwitch", name);
        }

        [Fact]
        public void SavedTableParsesBackToTheSameSwitches()
        {
            // Nonzero compensations of both signs and a fractional hysteresis make a lost sign or
            // fraction show up after parsing.
            DigitalCamSwitch.DigitalCamSwitch dcs = new DigitalCamSwitch.DigitalCamSwitch { OnCompensation = 3, OffCompensation = -2, Hysteresis = 0.5f, PositionUnit = eDcsPositionUnit.eDcsPositionUnit_revolutions };
            dcs.Switches.Add(new SwitchInstance { SwitchType = eDcsCamSwitchMode.eDcsCamSwitchMode_position, OnPosition = 10, OffPosition = 20, AxisDirection = eDcsAxisDirection.eDcsAxisDirection_both });
            // The second switch is time based and sets OffTime instead of OffPosition; parsing
            // must bring back both the mode and the time.
            dcs.Switches.Add(new SwitchInstance { SwitchType = eDcsCamSwitchMode.eDcsCamSwitchMode_time, OnPosition = 30, OffTime = 15, AxisDirection = eDcsAxisDirection.eDcsAxisDirection_negative });
            // A fixed temporary name, so each run overwrites the file of the previous one.
            string file = Path.Combine(Path.GetTempPath(), "dcs_roundtrip.dcs");

            Assert.True(DcsIO.Serialize(dcs, file));
            DigitalCamSwitch.DigitalCamSwitch parsed;
            Assert.True(DcsIO.Parse(file, out parsed));

            Assert.Equal(3, parsed.OnCompensation);
            Assert.Equal(-2, parsed.OffCompensation);
            Assert.Equal(0.5f, parsed.Hysteresis);
            Assert.Equal(eDcsPositionUnit.eDcsPositionUnit_revolutions, parsed.PositionUnit);
            Assert.Equal(2, parsed.Switches.Count);
            Assert.Equal(20f, parsed.Switches[0].OffPosition);
            Assert.Equal(eDcsAxisDirection.eDcsAxisDirection_both, parsed.Switches[0].AxisDirection);
            Assert.Equal(eDcsCamSwitchMode.eDcsCamSwitchMode_time, parsed.Switches[1].SwitchType);
            Assert.Equal(15, parsed.Switches[1].OffTime);
            Assert.Equal(eDcsAxisDirection.eDcsAxisDirection_negative, parsed.Switches[1].AxisDirection);
        }

        [Fact]
        public void TableWithAnUnknownAxisDirectionIsRejected()
        {
            DigitalCamSwitch.DigitalCamSwitch parsed;
            Assert.False(DcsIO.Parse(DataFile("malformed.dcs"), out parsed));
            // On failure Parse sets the out value to null rather than returning a partly read
            // table.
            Assert.Null(parsed);
        }

        /// <summary>
        /// DcsTest's table: positive switches at 10, 20, 40, 50, negative ones at 10, 30, 40, 50,
        /// axis modulo 55; imax is the number of switches.
        /// </summary>
        [Theory]
        [InlineData(eDcsAxisDirection.eDcsAxisDirection_positive, 15, 25, 1)]
        [InlineData(eDcsAxisDirection.eDcsAxisDirection_positive, 21, 39, -1)]
        [InlineData(eDcsAxisDirection.eDcsAxisDirection_positive, 51, 54, -1)]
        [InlineData(eDcsAxisDirection.eDcsAxisDirection_positive, 45, 3, 3)]
        [InlineData(eDcsAxisDirection.eDcsAxisDirection_negative, 35, 25, 1)]
        [InlineData(eDcsAxisDirection.eDcsAxisDirection_negative, 45, 35, 2)]
        [InlineData(eDcsAxisDirection.eDcsAxisDirection_negative, 5, 45, 3)]
        public void BinarySearchFindsTheSwitchTheMoveCrosses(eDcsAxisDirection direction, int from, int to, int expected)
        {
            DcsTest test = new DcsTest();
            // Test() must run first to fill the table described above.
            test.Test();

            SwitchInstance[] switches;
            // Worked cases: positive from 15 to 25 crosses the switch at 20, index 1; from 45 to 3
            // wraps past 55 and crosses 50, index 3; negative from 5 down to 45 wraps and also
            // crosses 50; a move crossing no switch, such as 21 to 39, gives -1.
            Assert.Equal(expected, test.BinarySearch(direction, from, to, 0, 0, 0, 55, 0, 4, out switches));
        }

        /// <summary>
        /// The tool on an offline DDS drive, made by the plug-in's factory: a row left without its
        /// last on position keeps the table from being saved, instead of being left out of the file.
        /// </summary>
        [Fact]
        public void SaveRefusesATableWithAnUnreadableRow()
        {
            MainForm.LoadApplicationFolder(Path.GetDirectoryName(new Uri(typeof(DigitalCamSwitchTests).Assembly.CodeBase).LocalPath));
            FirmwareVersion firmware = new FirmwareVersion(1, 0, 0) { ApplicationTypeCode = 0x310 };
            Device drive = Device.CreateDevice(enumBaudrate.NONE, firmware, 7, "firmware_drive",
                Path.Combine(MainForm.ApplicationFolder, "Config"), false);
            IExtensionFactory factory = Dorrevia.Toolbox.DigitalCamSwitch.ExtensionFactory.Instance;
            using (ExtensionForm tool = factory.CreateInstance(factory.ExtensionTypes.Single(), drive))
            {
                // The grid is a private field of the form, so it is read by reflection; the second
                // row leaves its third cell empty.
                DataGridView grid = (DataGridView)tool.GetType().GetField("dataGridView1", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(tool);
                grid.Rows.Add("position", "10", "20", null, "both");
                grid.Rows.Add("position", "40", null, null, "both");
                string file = Path.Combine(Path.GetTempPath(), "dcs_unreadable_row.dcs");
                // Deleting the file first means it can only exist at the end if this save wrote
                // it.
                File.Delete(file);
                // The save dialog gets the file name and is confirmed; message boxes are closed.
                Timer answer = new Timer { Interval = 100 };
                answer.Tick += (s, e) =>
                {
                    // The first modal form is taken as the open dialog; message boxes are closed,
                    // and a save dialog is recognised by its editable file name combo box.
                    Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal);
                    ComboBox name = dialog == null ? null : Descendants(dialog).OfType<ComboBox>().FirstOrDefault(c => c.DropDownStyle == ComboBoxStyle.DropDown);
                    if (dialog != null && dialog.GetType().Name == "MessageBoxForm")
                        dialog.Close();
                    else if (name != null)
                    {
                        name.Text = file;
                        // Confirming hands the file name back to the handler, which must then
                        // refuse to write because of the incomplete row.
                        dialog.AcceptButton.PerformClick();
                    }
                };
                answer.Start();

                tool.GetType().GetMethod("saveToolStripButton_Click", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(tool, new object[] { tool, EventArgs.Empty });

                // Stopped once the handler returns, so no later dialog gets answered by this test.
                answer.Stop();
                Assert.False(File.Exists(file));
            }
        }

        /// <summary>
        /// Yields each child control followed by its own descendants, depth first, so nested
        /// controls of a dialog are found.
        /// </summary>
        private static System.Collections.Generic.IEnumerable<Control> Descendants(Control parent)
        {
            return parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Descendants(c)));
        }
    }
}
