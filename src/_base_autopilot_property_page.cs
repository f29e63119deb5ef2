/*
 * Holds one page of autopilot settings as a 64-byte buffer and moves that buffer between a
 * property grid, a HID device and a text file. The constructor zeroes the buffer, lets the page's
 * UseDefaults fill it, marks the page not yet obtained and appends it to the static instances
 * list. DownloadSettingsThroughUSB sends a get-settings request and stores the matching data
 * report through SetReportData. UploadSettingsThroughUSB packs the buffer with GetReportData,
 * writes it, then downloads again. GenerateSettingsString and LoadSettingsFromFile save and
 * restore the public properties by reflection, so a derived page only declares properties over
 * reportData.
 */
using System;
using System.IO;
using System.Text;
using System.Resources;
using System.Globalization;
using System.ComponentModel;
using System.Windows.Forms;

namespace autopilot_control_panel
{
    /// <summary>
    /// Base for settings pages: a derived page exposes typed public properties whose getters and
    /// setters read and write bytes of reportData, and this class handles transfer, saving and
    /// loading of that buffer.
    /// </summary>
    [TypeConverter(typeof(PropertySorter))]
    public class _base_autopilot_property_page
    {
        /// <summary>
        /// Report IDs. getSettingsReportId is sent to ask for data, dataReportId is what byte 1 of
        /// the device's reply must hold, and setSettingsReportId heads an upload.
        /// </summary>
        protected byte setSettingsReportId;
        protected byte getSettingsReportId;
        protected byte dataReportId;
        /// <summary>
        /// Set by SetReportData, UseDefaults and a file load that restored at least one parameter;
        /// the constructor clears it after its own UseDefaults call, so a new page is not valid
        /// until data arrives.
        /// </summary>
        protected bool settingsObtained;
        /// <summary>
        /// Resource key for GetName; the title it yields is also matched against a group header
        /// when a file is loaded.
        /// </summary>
        private string Name;
        /// <summary>
        /// Each constructed page is appended here, and nothing in this class removes one.
        /// </summary>
        public static _base_autopilot_property_page[] instances;
        /// <summary>
        /// reportData[0] receives the report ID byte of an incoming report, and bytes 1 onward hold
        /// the page's parameters.
        /// </summary>
        protected byte[] reportData = new byte[64];
        [Browsable(false)] // Not show these properties in propertygrid
        public Hid _hid;

        /// <summary>
        /// Looks Name up in the pagenames resources for the current UI culture; the result is the
        /// page title written into and checked in saved files.
        /// </summary>
        public string GetName()
        {
            return pagenames.ResourceManager.GetString(Name, CultureInfo.CurrentUICulture);
        }

        public _base_autopilot_property_page(string pp_name, byte getSettingsId, byte setSettingsId, byte dataId)
        {
            getSettingsReportId = getSettingsId;
            setSettingsReportId = setSettingsId;
            dataReportId = dataId;
            Name = pp_name;
            // reportData is cleared before UseDefaults, so the page starts with its defaults.
            for (int i = 0; i < 64; i++)
                reportData[i] = 0;
            // Virtual call: a derived page's override runs here, before that derived constructor's
            // body, so it must rely only on reportData and base fields.
            UseDefaults();
            // Comes after UseDefaults, which sets the flag true, so defaults alone never count as
            // obtained settings.
            settingsObtained = false;
            // Array.Resize creates a one-element array when instances is null and otherwise copies
            // into an array one longer, so each new page copies the whole list.
            if (instances == null)
                Array.Resize<_base_autopilot_property_page>(ref instances, 1);
            else
                Array.Resize<_base_autopilot_property_page>(ref instances, instances.Length + 1);
            instances[instances.Length - 1] = this;
        }

        [Browsable(false)]
        public void SetHid(Hid sHid)
        {
            _hid = sHid;
        }

        // Check Data is Valid
        [Browsable(false)]
        public bool settingsValid
        {
            get
            {
                return settingsObtained;
            }
        }

        /// <summary>
        /// rd must hold at least 65 bytes; skipping rd[0] puts rd[1], the report ID that
        /// DownloadSettingsThroughUSB checks, into reportData[0].
        /// </summary>
        public void SetReportData(byte[] rd)
        {
            for (int i = 0; i < 64; i++)
            {
                reportData[i] = rd[i+1];
            }
            settingsObtained = true;
        }

        /// <summary>
        /// Fills rd[0..63]: a zero byte, the 55 AA 55 AA prefix, the set-settings ID, then
        /// reportData[1..58] at rd[6..63]. For example, reportData[1] goes to rd[6].
        /// </summary>
        public void GetReportData(ref byte[] rd)
        {
            // Only 59 bytes fit after the five prefix bytes within 64, so reportData[59..63] are
            // not sent.
            for (int i = 0; i < 59; i++)
            {
                rd[i+5] = reportData[i];
            }
            rd[0] = 0;
            rd[1] = 0x55;
            rd[2] = 0xAA;
            rd[3] = 0x55;
            rd[4] = 0xAA;
            // Overwrites rd[5], which the loop filled from reportData[0], with the set-settings
            // ID.
            rd[5] = setSettingsReportId;
        }

        //Get Report ID
        public byte GetDataReportId()
        {
            return dataReportId;
        }

        public byte GetGetSettingsReportId()
        {
            return getSettingsReportId;
        }

        //Use Default value
        public virtual void UseDefaults()
        {
            // The base page has no bytes to reset; overrides fill reportData and set this flag as
            // well.
            settingsObtained = true;
        }
        //Save settings
        public virtual String GenerateSettingsString()
        {
            String str;
            // Public properties only, so the _hid field and the protected buffer are not written;
            // rows follow the order GetProperties returns.
            System.Reflection.PropertyInfo[] properties = this.GetType().GetProperties();

            // Header such as "<group>TypeName = Title". ToString() is the full type name unless a
            // page overrides it, and LoadSettingsFromFile compares both sides of this header.
            str = "<group>" + ToString() + " = " + GetName() + "\r\n";

            foreach (System.Reflection.PropertyInfo prop in properties)
            {
                // settingsValid is state, not a setting. Each row holds the getter's display text,
                // units included, which the setters strip back to digits on load.
                if (prop.Name != "settingsValid")
                {
                    str += "   <param>";
                    str += prop.Name;
                    str += " = ";
                    str += prop.GetValue(this, null);
                    str += "\r\n";
                }
            }
            return str;
        }
        //Get Type of "autopilot page" or "CAMERA page"
        public virtual String GetPropertyPageType()
        {
            return "autopilot";
        }
        //Download Settings
        public virtual Boolean DownloadSettingsThroughUSB(Hid uHid,ToolStripStatusLabel uLabel, ToolStripProgressBar uBar, ToolStrip uStrip)
        {
            // Each buffer is byte 0 plus a 64-byte report.
            byte[] InBuf = new byte[65];
            byte[] OutBuf = new byte[65];

            Array.Clear(InBuf, 0, InBuf.Length);
            Array.Clear(OutBuf, 0, OutBuf.Length);
            OutBuf[1] = 0x55;
            OutBuf[2] = 0xAA;
            OutBuf[3] = 0x55;
            OutBuf[4] = 0xAA;
            // The request frame is a zero byte, the 55 AA 55 AA prefix and the get-settings ID.
            OutBuf[5] = GetGetSettingsReportId();

            uHid.WriteOutputReportBlocking(OutBuf);

            uLabel.Visible = true;
            uBar.Visible = true;
            uLabel.Text = _settings_pages._base_autopilot_property_page_strings.RequestingDataFromAutopilot;
            uStrip.Refresh();
            uBar.Value = 0;

            // Up to 300 reads. The bar shows c / 3, running 0 to 99; for example, read 150 shows
            // 50.
            for (int c = 0; c < 300; c++)
            {
                // Read some input report data with timeout.
                uHid.ReadInputReportWithTimeout(ref InBuf);

                // Replies whose byte 1 holds another ID are skipped, so they never fill this page.
                if (InBuf[1] == GetDataReportId())
                {
                    SetReportData(InBuf);
                    uBar.Value = 0;
                    uBar.Visible = false;
                    uLabel.Visible = false;
                    return true;
                }
                else
                {
                    uBar.Value = c / 3;
                    uLabel.Text = _settings_pages._base_autopilot_property_page_strings.WaitingForDataFromAutopilot;
                    uStrip.Refresh();
                    // Resends on reads 0, 10, 20 … 290, thirty resends in all; read 0 repeats the
                    // request just sent above.
                    if ((c % 10) == 0)
                        uHid.WriteOutputReportBlocking(OutBuf);
                }
            }
            // All 300 reads missed, so nothing is stored and settingsObtained keeps its value.
            uBar.Visible = false;
            uLabel.Visible = false;
            return false;
        }
        //Upload Settings
        public virtual Boolean UploadSettingsThroughUSB(Hid uHid, ToolStripStatusLabel uLabel, ToolStripProgressBar uBar, ToolStrip uStrip)
        {
            byte[] OutBuf = new byte[65];
            Boolean res = false;
            GetReportData(ref OutBuf);
            // trying more then once just to make sure
            for (int i = 0; (i < 10) && !(res); i++)
                res = uHid.WriteOutputReportBlocking(OutBuf);

            if (!res) //can't write to hid
                return false;
            // Reads the settings back, so a successful upload leaves reportData holding what the
            // device reports; a failed read-back fails the upload even though the write succeeded.
            if (!DownloadSettingsThroughUSB(uHid, uLabel, uBar, uStrip)) //can't check response
                return false;

            return true;
        }

        public virtual string LoadSettingsFromFile(string filename)
        {
            string name;
            string[] parts = { " ", " " };
            string[] values = { " ", " " };
            int ParamLoaded = 0;
            // Returned only when every writable property was loaded.
            string StrResult = autopilot_control_panel._settings_pages._base_autopilot_property_page_strings.Successful;

            System.Reflection.PropertyInfo[] properties = this.GetType().GetProperties();

            // Load and parse config file
            try
            {
                StreamReader sr = new StreamReader(filename);
                using (sr)
                {
                    name = sr.ReadToEnd();
                }

                // Checking data for start tokens
                string[] strlist = System.Text.RegularExpressions.Regex.Split(name, "<group>");
                // Text before the first "<group>" is dropped. Fewer than two pieces means the file
                // has no group at all.
                if (strlist.Length < 2)
                    return autopilot_control_panel._settings_pages._base_autopilot_property_page_strings.IncorrectOrDamagedData;

                for (int i = 1; i < strlist.Length; i++)
                {
                    // Splits "Type = Title<param>…" so that parts[1] is the text up to the next "
                    // = ". With whitespace removed, "Title\r\n   <param>roll_limit" becomes
                    // "Title<param>roll_limit", and splitting at "<" leaves "Title" in values[0].
                    parts = System.Text.RegularExpressions.Regex.Split(strlist[i], " = ");
                    parts[0] = System.Text.RegularExpressions.Regex.Replace(parts[0], "[\\n\\r ]", "");
                    parts[1] = System.Text.RegularExpressions.Regex.Replace(parts[1], "[\\n\\r ]", "");
                    values = System.Text.RegularExpressions.Regex.Split(parts[1], "<");

                    //Apply Property Page Name
                    string temp;
                    // Spaces are removed from the title too, so both sides compare without
                    // whitespace; groups for other pages are ignored, so one file can hold many
                    // pages.
                    temp = System.Text.RegularExpressions.Regex.Replace(GetName(), " ", "");
                    if (parts[0] == ToString() && values[0] == temp)
                    {
                            //Load General Params
                            name = strlist[i];
                            // Each piece after "<param>" is one "Name = value" row. The first
                            // piece is the header, whose left side is the type name, so it sets a
                            // property only if one shares that name.
                            parts = System.Text.RegularExpressions.Regex.Split(name, "<param>");
                            for (int j = 0; j < parts.Length; j++)
                            {
                                values = System.Text.RegularExpressions.Regex.Split(parts[j], " = ");
                                if (values.Length > 1) //if string contains " = " than it's a param
                                {
                                    // Removing whitespace turns "30 Degrees" into "30Degrees"; the
                                    // string setters keep only digits, so the unit text does no
                                    // harm.
                                    values[0] = System.Text.RegularExpressions.Regex.Replace(values[0], "[\\n\\r ]", "");
                                    values[1] = System.Text.RegularExpressions.Regex.Replace(values[1], "[\\n\\r ]", "");
                                    for (int k = 0; k < properties.Length; k++)
                                    {
                                        // Read-only properties, such as counters the page
                                        // computes, are written to the file but not loaded.
                                        if (properties[k].Name == values[0] && properties[k].CanWrite)
                                        {
                                            if (properties[k].PropertyType == typeof(string))
                                            {
                                                properties[k].SetValue(this, values[1], null);
                                                ParamLoaded++;
                                            }
                                            if (properties[k].PropertyType == typeof(bool))
                                            {
                                                // Only the exact text "True" gives true; anything
                                                // else, including "true", gives false.
                                                properties[k].SetValue(this, values[1] == "True" ? true : false, null);
                                                ParamLoaded++;
                                            }
                                            if (properties[k].PropertyType.IsEnum)
                                            {
                                                // Reads back the member name that
                                                // GenerateSettingsString wrote; an unknown name
                                                // throws and ends the load.
                                                properties[k].SetValue(this, Enum.Parse(properties[k].PropertyType, values[1]), null);
                                                ParamLoaded++;
                                            }
                                            if (properties[k].PropertyType == typeof(channelmix))
                                            {
                                                channelmix cm = new channelmix();

                                                // The channel number comes from the digits of the
                                                // property name. The value must be at least six
                                                // integers separated by ";", stored in order as m1
                                                // to m6.
                                                values[0] = System.Text.RegularExpressions.Regex.Replace(values[0], "\\D", "");
                                                cm.channelnum = int.Parse(values[0]);
                                                string[] str = System.Text.RegularExpressions.Regex.Split(values[1], ";");
                                                cm.m1 = int.Parse(str[0]);
                                                cm.m2 = int.Parse(str[1]);
                                                cm.m3 = int.Parse(str[2]);
                                                cm.m4 = int.Parse(str[3]);
                                                cm.m5 = int.Parse(str[4]);
                                                cm.m6 = int.Parse(str[5]);

                                                properties[k].SetValue(this, cm, null);
                                                ParamLoaded++;
                                            }
                                            if (properties[k].PropertyType == typeof(waypoints_struct_type))
                                            {
                                                waypoints_struct_type wp_str = new waypoints_struct_type();

                                                wp_str.waypoints = null;
                                                // Commas and semicolons are treated alike. sstr[0]
                                                // is the count, and each waypoint takes three
                                                // numbers: "2;10,20,30;40,50,60" gives (10,20,30)
                                                // and (40,50,60).
                                                values[1] = System.Text.RegularExpressions.Regex.Replace(values[1], ",", ";");
                                                string[] sstr = System.Text.RegularExpressions.Regex.Split(values[1], ";");

                                                sstr[0] = System.Text.RegularExpressions.Regex.Replace(sstr[0], "\\D", "");
                                                // A count with no digits means no waypoints, and
                                                // waypoints stays null.
                                                if (sstr[0] == "")
                                                    wp_str.num_waypoints = 0;
                                                else
                                                    wp_str.num_waypoints = int.Parse(sstr[0]);
                                                if (wp_str.num_waypoints != 0)
                                                {
                                                    Array.Resize<waypoint_type>(ref wp_str.waypoints, wp_str.num_waypoints);
                                                    for (int a = 0; a < wp_str.num_waypoints; a++)
                                                    {
                                                        wp_str.waypoints[a].DX = int.Parse(sstr[1 + a * 3]);
                                                        wp_str.waypoints[a].DY = int.Parse(sstr[2 + a * 3]);
                                                        wp_str.waypoints[a].DZ = int.Parse(sstr[3 + a * 3]);
                                                    }
                                                }
                                                properties[k].SetValue(this, wp_str, null);
                                                ParamLoaded++;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                }
            }
            catch (Exception)
            {
            }
            // Only the writable properties can be loaded; settingsValid and the other read-only
            // ones are left out. A value of zero returns the literal "nothing" rather than a
            // localized string.
            int writable = Array.FindAll(properties, p => p.CanWrite).Length;
            // Every successful set is counted, so a row repeated in the file counts twice; the >=
            // keeps such a file from looking partial.
            if (ParamLoaded == 0)
                return "nothing";
            else if (ParamLoaded >= writable)
            {
                settingsObtained = true;
                return StrResult;
            }
            else
            {
                // A partial load still marks the page valid, and properties missing from the file
                // keep their earlier values. With 19 writable properties and 16 loaded, the
                // message ends in " :3".
                settingsObtained = true;
                StrResult = autopilot_control_panel._settings_pages._base_autopilot_property_page_strings.NumOfParametersNotLoaded + " :" + (writable - ParamLoaded).ToString();
                return StrResult;
            }
        }
    }
}
