namespace autopilot_control_panel
{
    /// <summary>
    /// The ground station's serial link to the panel.
    /// </summary>
    public class uart
    {
        /// <summary>
        /// What the station receives from the aircraft, as $GSSTA's datatype field tells: the
        /// OSD's data alone, or the OSD's with the autopilot's.
        /// </summary>
        public enum DATA_CHUNK_TYPE_ENUM
        {
            DATA_CHUNK_TYPE__OSD = 1,
            DATA_CHUNK_TYPE__OSD_AP = 2
        }
    }
}
