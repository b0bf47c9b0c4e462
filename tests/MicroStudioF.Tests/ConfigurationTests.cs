/*
 * Tests reading the shipped settings.xml and sensor configuration files, and round-tripping
 * settings through a temporary file. They also cover the defaults left by missing or malformed
 * files and culture-independent number formatting. Paths are resolved against the test output
 * folder, with the program's backslash separators converted for the platform. The first test ties
 * the two readers together: the default file named by the settings must exist and contain the
 * default mode.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using MicroStudioF.Classes;
using Xunit;

namespace MicroStudioF.Tests
{
    /// <summary>
    /// The settings and sensor configuration readers on the shipped files, and the unit display rule.
    /// </summary>
    public class ConfigurationTests
    {
        /// <summary>
        /// A path as the program names it, in the output folder where settings.xml and XML/ lie
        /// </summary>
        private static string shipped(string _path) {
            // Backslashes become the platform separator, so "XML\\Default.xml" also resolves on
            // Linux. Basing the path on AppContext.BaseDirectory makes it independent of the
            // working directory.
            return Path.Combine(AppContext.BaseDirectory, _path.Replace('\\', Path.DirectorySeparatorChar));
        }

        [Fact]
        public void ShippedSettingsAndDefaultFileGiveWhatStartAndConnectNeed() {
            XMLAppConf settings = new XMLAppConf(shipped("settings.xml"));
            Assert.True(settings.MainTimerValue > 0);
            Assert.True(settings.ProfileTimerValue > 0);
            // DefaultXML is relative to the output folder, the same base as settings.xml.
            Assert.True(File.Exists(shipped(settings.DefaultXML)));

            XMLConfigurations conf = new XMLConfigurations(shipped(settings.DefaultXML));
            Assert.Contains(conf.Modes, mode => mode.ModeNumber == settings.DefaultMode);
            // FirstActivePix + NumActivePix is one past the last active pixel, so it must lie
            // within 1..Bytes: for Default.xml, 8 + 240 = 248, which is within 256.
            Assert.InRange(conf.SIGNAL.FirstActivePix + conf.SIGNAL.NumActivePix, 1, conf.SIGNAL.Bytes);
        }

        [Fact]
        public void ShippedConfigurationsGiveWhatShowAndApplyRead() {
            XMLConfigurations full = new XMLConfigurations(shipped("XML\\Default.xml"));
            Assert.Equal("LS-256, LS-256E", full.SENSOR_LIST_string);
            Assert.True(full.SIGNAL_READ);
            Assert.True(full.ETH_ENABLED);
            Assert.True(full.EEPROM_RW);
            Assert.Equal(3, full.DATA_BYTES);
            Assert.Equal(115200, full.BAUD_RATE);
            Assert.Equal(4096, full.SPIX_RANGE);
            Assert.Equal(14, full.SPIX_SIZE);
            Assert.Equal("256 B, active 8..247", full.SIGNAL_string_short);
            Assert.Equal("Edge, Width, Center", full.MODE_LIST_string);
            Assert.Equal(new[] { 0, 1, 2 }, full.Modes.Select(mode => mode.ModeNumber));
            Assert.Equal("Gain, Exposure, Threshold", full.EEPROM_PAR_string);
            Assert.Equal("0x40", full.USER_LOW);
            Assert.Equal("0x7F", full.USER_HIGH);

            XMLConfigurations serialOnly = new XMLConfigurations(shipped("XML\\SerialOnly.xml"));
            // Each of these flags is asserted true for Default.xml and false here, so a reader
            // that ignored the element text would fail one of the two.
            Assert.False(serialOnly.SIGNAL_READ);
            Assert.False(serialOnly.ETH_ENABLED);
            Assert.False(serialOnly.EEPROM_RW);
            Assert.Equal(57600, serialOnly.BAUD_RATE);
            Assert.Equal(10.5, serialOnly.SPIX_SIZE);
            Assert.Equal("Edge, Width", serialOnly.MODE_LIST_string);
            Assert.Empty(serialOnly.EEPROM_PARS);
            Assert.Null(serialOnly.USER_LOW);
        }

        [Fact]
        public void WrittenSettingsAreReadBackWithEachUnit() {
            // GetTempFileName creates an empty file that writeXML then fills.
            string file = Path.GetTempFileName();
            XMLAppConf written = new XMLAppConf(file);
            written.DefaultIP = "127.0.0.5";
            written.DefaultCom = "/dev/ttyS1";
            written.DefaultXML = "SerialOnly.xml";
            written.DefaultMode = 2;
            written.DefaultUnit = Units.Milimeters;
            written.writeXML();

            XMLAppConf read = new XMLAppConf(file);
            Assert.Equal("127.0.0.5", read.DefaultIP);
            Assert.Equal("/dev/ttyS1", read.DefaultCom);
            // Written as a bare file name but expected back with the XML\\ folder prefix.
            Assert.Equal("XML\\SerialOnly.xml", read.DefaultXML);
            Assert.Equal(2, read.DefaultMode);
            Assert.Equal(Units.Milimeters, read.DefaultUnit);

            // Each unit differs from the one read before it, so a unit that is not read fails.
            foreach (Units unit in new[] { Units.Inches, Units.Pixels }) {
                written.DefaultUnit = unit;
                written.writeXML();
                // readXML reloads the same instance, so this also checks that rereading replaces
                // the unit read earlier.
                read.readXML();
                Assert.Equal(unit, read.DefaultUnit);
            }
        }

        [Fact]
        public void MissingOrBrokenFilesLeaveDefaults() {
            // A fresh GUID as the file name gives a path that does not exist.
            string missing = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            XMLAppConf settings = new XMLAppConf(missing);
            Assert.Null(settings.DefaultIP);
            Assert.Equal(0, settings.MainTimerValue);
            // Unlike the other settings, DefaultXML is expected to have a non-empty default even
            // when nothing is read.
            Assert.Equal("XML\\Default.xml", settings.DefaultXML);
            XMLConfigurations conf = new XMLConfigurations(missing);
            Assert.Empty(conf.Modes);
            Assert.Equal(0, conf.SIGNAL.Bytes);
            Assert.Equal(0, conf.BAUD_RATE);
            Assert.Null(conf.USER_LOW);

            string broken = Path.GetTempFileName();
            // MAIN_TIMER is not a number. DEFAULT_IP before it is expected to be kept, while
            // PROFILE_TIMER and DEFAULT_MODE after it stay 0, so reading stops at the first
            // failure.
            File.WriteAllText(broken, "<APPLICATION><DEFAULT_IP>127.0.0.5</DEFAULT_IP><MAIN_TIMER>fast</MAIN_TIMER>"
                + "<PROFILE_TIMER>100</PROFILE_TIMER><DEFAULT_MODE>2</DEFAULT_MODE></APPLICATION>");
            settings = new XMLAppConf(broken);
            Assert.Equal("127.0.0.5", settings.DefaultIP);
            Assert.Equal(0, settings.ProfileTimerValue);
            Assert.Equal(0, settings.DefaultMode);
        }

        [Fact]
        public void UnitDisplayIsInvariantWithGroupSeparator() {
            CultureInfo culture = CultureInfo.CurrentCulture;
            try {
                // de-DE swaps the roles of comma and point, so matching the expected strings shows
                // the helpers ignore the current culture.
                CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                Assert.Equal("1,234.500", 1234.5.numberToThreeDecimals());
                // 60 / 25.4 = 2.362204…, which rounds to 2.3622 at four places.
                Assert.Equal("2.3622", (60 / 25.4).numberToFourDecimals());
            }
            finally {
                // Restored so that later tests on this thread see the original culture.
                CultureInfo.CurrentCulture = culture;
            }
        }
    }
}
