namespace autopilot_control_panel {
    /// <summary>
    /// Structure for waypoint coordinate offset data. DX and DY are offsets, and DZ is altitude.
    /// </summary>
    public struct waypoint_type {
        public int DX;
        public int DY;
        public int DZ;

        /// <summary>
        /// Each unit string is appended with no space, so it directly follows the number it belongs
        /// to.
        /// </summary>
        public override string ToString() {
            return "DX = " + DX + autopilot_control_panel._settings_pages._base_autopilot_property_page_strings.Meters + ", DY = " + DY + autopilot_control_panel._settings_pages._base_autopilot_property_page_strings.Meters + ", " + autopilot_control_panel._settings_pages._base_autopilot_property_page_strings.Altitude + " = " + DZ + autopilot_control_panel._settings_pages._base_autopilot_property_page_strings.Meters;
        }
    }
}
