/*
 * Checks the settings pages in two ways. SettingsTests works through the running boards and files:
 * values uploaded to the autopilot must come back in a download after a reset. A saved file must
 * also load back into every page, and a file of foreign text must be rejected with a message.
 * SettingsGridTests needs no board and checks one page's defaults, the texts its type converters
 * show for enums and booleans, and the order in which PropertySorter lists properties.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using autopilot_control_panel._settings_pages;
using Xunit;

namespace autopilot_control_panel.Tests
{
    [Collection("boards")]
    public class SettingsTests : IDisposable
    {
        private readonly Form1 form = new Form1();
        private readonly string file = Path.GetTempFileName();

        public SettingsTests(Boards boards)
        {
            // Settings transfers go through the station port, set here before any test runs.
            form.hid.SerialPort.PortName = Boards.StationPort;
        }

        public void Dispose()
        {
            form.hid.CloseHandles();
            form.Dispose();
            File.Delete(file);
        }

        private T Page<T>()
        {
            return form.settingsPages.OfType<T>().Single();
        }

        [Fact]
        public void UploadedValuesComeBackInTheNextDownload()
        {
            Assert.Equal("", form.DownloadSettings());
            Page<pp_horizon>().horizon_pitch_range = "45";
            Page<pp_cruisecontrol>().cruisecontrol_min_throttle = "40";
            Page<pp_gs>().tracking_off_distance = "35";
            Page<pp_mixers>().ch1 = Mix(50, -50, 0, 0, 0, 0);
            Page<pp_waypoints>().waypoints = Waypoints(3);
            Assert.Equal("", form.UploadSettings());
            // Resetting between upload and download makes the checked values come from the
            // autopilot and not from the pages.
            form.ResetSettings();
            Assert.Equal("", form.DownloadSettings());
            // Values are entered as bare numbers and come back with their unit, so "45" reads back
            // as "45 " followed by the Degrees text.
            Assert.Equal("45 " + _base_autopilot_property_page_strings.Degrees, Page<pp_horizon>().horizon_pitch_range);
            Assert.Equal("40 %", Page<pp_cruisecontrol>().cruisecontrol_min_throttle);
            Assert.Equal("35 " + _base_autopilot_property_page_strings.Meters, Page<pp_gs>().tracking_off_distance);
            Assert.Equal("50; -50; 0; 0; 0; 0", Page<pp_mixers>().ch1.ToString());
            Assert.Equal(Waypoints(3).ToString(), Page<pp_waypoints>().waypoints.ToString());
        }

        private static channelmix Mix(int m1, int m2, int m3, int m4, int m5, int m6)
        {
            return new channelmix { m1 = m1, m2 = m2, m3 = m3, m4 = m4, m5 = m5, m6 = m6 };
        }

        private static waypoints_struct_type Waypoints(int count)
        {
            // Waypoint i gets DX = 300(i + 1), DY = -200i and DZ = 100 + 50i, so Waypoints(3)
            // gives (300, 0, 100), (600, -200, 150) and (900, -400, 200). Results are compared
            // through ToString, so the same count builds the same expected text.
            waypoints_struct_type wp = new waypoints_struct_type { num_waypoints = count, waypoints = new waypoint_type[count] };
            for (int i = 0; i < count; i++)
            {
                wp.waypoints[i].DX = 300 * (i + 1);
                wp.waypoints[i].DY = -200 * i;
                wp.waypoints[i].DZ = 100 + 50 * i;
            }
            return wp;
        }

        [Fact]
        public void SavedFileLoadsBackEveryPage()
        {
            bool loaded;
            // The values are set on freshly reset pages and reset again after saving, so after
            // loading they can only have come from the file.
            form.ResetSettings();
            Page<pp_cruisecontrol>().cruisecontrol_heading_type = headingtype.compass;
            Page<pp_horizon>().horizon_pitch_outofrange_blink = true;
            Page<pp_logging>().logging_interval = loggingintervalenum.type5;
            Page<pp_gs>().sound_data_bad = gs_sound_types.type3;
            Page<pp_mixers>().ch3 = Mix(-20, 0, 70, 0, 0, 10);
            Page<pp_waypoints>().waypoints = Waypoints(2);
            form.SaveSettings(file);
            form.ResetSettings();
            string results = form.LoadSettings(file, out loaded);
            Assert.True(loaded, results);
            Assert.Equal(headingtype.compass, Page<pp_cruisecontrol>().cruisecontrol_heading_type);
            Assert.True(Page<pp_horizon>().horizon_pitch_outofrange_blink);
            Assert.Equal(loggingintervalenum.type5, Page<pp_logging>().logging_interval);
            Assert.Equal(gs_sound_types.type3, Page<pp_gs>().sound_data_bad);
            Assert.Equal("-20; 0; 70; 0; 0; 10", Page<pp_mixers>().ch3.ToString());
            Assert.Equal(Waypoints(2).ToString(), Page<pp_waypoints>().waypoints.ToString());
        }

        [Fact]
        public void DamagedFileIsReported()
        {
            bool loaded;
            // The temporary file is overwritten with text that is not a settings file.
            File.WriteAllText(file, "settings of some other program");
            string results = form.LoadSettings(file, out loaded);
            Assert.False(loaded);
            Assert.Contains(_base_autopilot_property_page_strings.IncorrectOrDamagedData, results);
        }
    }

    public class SettingsGridTests
    {
        /// <summary>
        /// A page built directly, with no window or board; xUnit builds a new one for each test.
        /// </summary>
        private readonly pp_cruisecontrol page = new pp_cruisecontrol("pp_cruisecontrol", 38, 39, 40);

        [Fact]
        public void NewPageHoldsItsDefaults()
        {
            Assert.Equal("30 %", page.cruisecontrol_min_throttle);
        }

        [Fact]
        public void EnumValuesAreShownAndChosenByTheirTexts()
        {
            // The converter comes from the page's property descriptor, as a property grid gets it,
            // and must turn the enum into its resource text and back.
            TypeConverter converter = TypeDescriptor.GetProperties(page)["cruisecontrol_heading_type"].Converter;
            string text = converter.ConvertToString(headingtype.compass);
            Assert.Equal(_base_autopilot_property_page_strings._pp_pcontrol_enum_headingtype_compass, text);
            Assert.Equal(headingtype.compass, converter.ConvertFromString(text));
            Assert.Equal(headingtype.GPS, converter.ConvertFromString(converter.ConvertToString(headingtype.GPS)));
        }

        [Fact]
        public void YesAndNoStandForTrueAndFalse()
        {
            TypeConverter converter = TypeDescriptor.GetProperties(page)["cruisecontrol_speed_hold"].Converter;
            Assert.Equal(_base_autopilot_property_page_strings.Yes, converter.ConvertToString(true));
            Assert.Equal(_base_autopilot_property_page_strings.No, converter.ConvertToString(false));
            // Assert.Equal compares with the returned object, so ConvertFromString must give a
            // bool, not the text.
            Assert.Equal(true, converter.ConvertFromString(_base_autopilot_property_page_strings.Yes));
            Assert.Equal(false, converter.ConvertFromString(_base_autopilot_property_page_strings.No));
        }

        [Fact]
        public void GridListsPropertiesInTheirOrder()
        {
            PropertyDescriptorCollection properties = TypeDescriptor.GetConverter(page).GetProperties(page);
            Assert.Equal("cruisecontrol_auto_enabled", properties[0].Name);
            // The page's own properties are checked only at both ends of the sorted list.
            Assert.Equal("cruisecontrol_heading_d", properties[properties.Count - 1].Name);
            string[] names = TypeDescriptor.GetConverter(typeof(Reordered)).GetProperties(new Reordered()).Cast<PropertyDescriptor>().Select(p => p.Name).ToArray();
            // Ordered properties come first by their PropertyOrder values, and the one without the
            // attribute follows them.
            Assert.Equal(new[] { "Second", "Third", "First", "Unordered" }, names);
        }

        /// <summary>
        /// Declared out of order, so that the order can only come from PropertyOrder.
        /// </summary>
        [TypeConverter(typeof(PropertySorter))]
        private class Reordered
        {
            public int Unordered { get; set; }
            [PropertyOrder(3)]
            public int First { get; set; }
            [PropertyOrder(1)]
            public int Second { get; set; }
            [PropertyOrder(2)]
            public int Third { get; set; }
        }
    }
}
