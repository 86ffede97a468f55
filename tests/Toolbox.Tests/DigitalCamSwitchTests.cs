using System.IO;
using System.Runtime.CompilerServices;
using Dorrevia.Toolbox.DigitalCamSwitch;
using Xunit;

namespace Dorrevia.Toolbox.Tests
{
    public class DigitalCamSwitchTests
    {
        static string DataFile(string name, [CallerFilePath] string sourceFile = "")
        {
            return Path.Combine(Path.GetDirectoryName(sourceFile), "Data", "DigitalCamSwitch", name);
        }

        [Fact]
        public void SavedTableParsesBackToTheSameSwitches()
        {
            // Compensations of opposite sign and a fractional hysteresis check that signs and
            // floats survive the file.
            DigitalCamSwitch.DigitalCamSwitch dcs = new DigitalCamSwitch.DigitalCamSwitch { OnCompensation = 3, OffCompensation = -2, Hysteresis = 0.5f, PositionUnit = eDcsPositionUnit.eDcsPositionUnit_revolutions };
            dcs.Switches.Add(new SwitchInstance { SwitchType = eDcsCamSwitchMode.eDcsCamSwitchMode_position, OnPosition = 10, OffPosition = 20, AxisDirection = eDcsAxisDirection.eDcsAxisDirection_both });
            // A time-mode switch carries OffTime instead of OffPosition.
            dcs.Switches.Add(new SwitchInstance { SwitchType = eDcsCamSwitchMode.eDcsCamSwitchMode_time, OnPosition = 30, OffTime = 15, AxisDirection = eDcsAxisDirection.eDcsAxisDirection_negative });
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
            // On failure the out value is null, not a half-filled table.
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
            // Test() sets up the table the search runs on. Switch indexes are zero-based: positive
            // 15→25 crosses 20 at index 1, and 45→3 wraps past 55 and crosses 50 at index 3.
            // Negative 5→45 wraps down past 0 and crosses 50 at index 3. Moves that cross no
            // switch give -1.
            DcsTest test = new DcsTest();
            test.Test();

            SwitchInstance[] switches;
            Assert.Equal(expected, test.BinarySearch(direction, from, to, 0, 0, 0, 55, 0, 4, out switches));
        }
    }
}
