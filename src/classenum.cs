/*
 * Declares the fixed option sets that settings and displays choose from, plus two small range
 * structs. Most enums are backed by byte, so each value fits in one byte (0 to 255) and converts
 * to and from byte with a plain cast. Every member of those byte enums, except log_dataset_type,
 * carries a LocalizedDescription attribute with its own string argument. Members count up from 0
 * without gaps. Casting a byte with no matching member, such as 9 to channelnumenum, succeeds and
 * yields an unnamed value rather than failing.
 */
namespace autopilot_control_panel
{
    /// <summary>
    /// Four members, 0 to 3; a stored byte above 3 matches none of them.
    /// </summary>
    public enum XY_board_enum : byte
    {
        [LocalizedDescription("_pp_assist_enum_pyro_xy_position0")]
        type0 = 0,
        [LocalizedDescription("_pp_assist_enum_pyro_xy_position1")]
        type1 = 1,
        [LocalizedDescription("_pp_assist_enum_pyro_xy_position2")]
        type2 = 2,
        [LocalizedDescription("_pp_assist_enum_pyro_xy_position3")]
        type3 = 3
    }

    /// <summary>
    /// Eight members spanning 0 to 7, so three bits can hold any of them; actionenum_short reuses
    /// the values 0 to 2 with its own description strings.
    /// </summary>
    public enum actionenum : byte
    {
        [LocalizedDescription("_pp_controlchannel_enum_actionenum_type0")]
        type0 = 0,
        [LocalizedDescription("_pp_controlchannel_enum_actionenum_type1")]
        type1 = 1,
        [LocalizedDescription("_pp_controlchannel_enum_actionenum_type2")]
        type2 = 2,
        [LocalizedDescription("_pp_controlchannel_enum_actionenum_type3")]
        type3 = 3,
        [LocalizedDescription("_pp_controlchannel_enum_actionenum_type4")]
        type4 = 4,
        [LocalizedDescription("_pp_controlchannel_enum_actionenum_type5")]
        type5 = 5,
        [LocalizedDescription("_pp_controlchannel_enum_actionenum_type6")]
        type6 = 6,
        [LocalizedDescription("_pp_controlchannel_enum_actionenum_type7")]
        type7 = 7
    }

    public enum actionenum_short : byte
    {
        [LocalizedDescription("_pp_controlchannel_enum_actionenum_short_type0")]
        type0 = 0,
        [LocalizedDescription("_pp_controlchannel_enum_actionenum_short_type1")]
        type1 = 1,
        [LocalizedDescription("_pp_controlchannel_enum_actionenum_short_type2")]
        type2 = 2
    }

    public enum altitude_control_mode : byte
    {
        [LocalizedDescription("_pp_pcontrol_enum_altitude_control_mode_mode0")]
        mode0 = 0,
        [LocalizedDescription("_pp_pcontrol_enum_altitude_control_mode_mode1")]
        mode1 = 1
    }

    /// <summary>
    /// Has the same numbers and description strings for baro and GPS as baro_gps_control_advanced,
    /// so casting a value of this type to that one keeps the same member name; casting min_baro_GPS
    /// (2) back gives an unnamed value here.
    /// </summary>
    public enum baro_gps_control : byte
    {
        [LocalizedDescription("_pp_pcontrol_enum_baro_gps_control_baro")]
        baro = 0,
        [LocalizedDescription("_pp_pcontrol_enum_baro_gps_control_gps")]
        GPS = 1
    }

    public enum baro_gps_control_advanced : byte
    {
        [LocalizedDescription("_pp_pcontrol_enum_baro_gps_control_baro")]
        baro = 0,
        [LocalizedDescription("_pp_pcontrol_enum_baro_gps_control_gps")]
        GPS = 1,
        [LocalizedDescription("_pp_pcontrol_enum_baro_gps_control_minbarogps")]
        min_baro_GPS = 2
    }

    public enum centripetal_correction_enum : byte
    {
        [LocalizedDescription("_pp_assist_enum_centripetal_correction_none")]
        type0 = 0,
        [LocalizedDescription("_pp_assist_enum_centripetal_correction_GPS")]
        type1 = 1,
        [LocalizedDescription("_pp_assist_enum_centripetal_correction_baro_gyro")]
        type2 = 2
    }

    /// <summary>
    /// Zero is turnedoff and channels start at 1, unlike ppmremappingenum where channel1 is 0; a
    /// direct numeric cast between the two shifts by one, so channelnumenum.channel3 (3) becomes
    /// ppmremappingenum.channel4.
    /// </summary>
    public enum channelnumenum : byte
    {
        [LocalizedDescription("NotUsed")]
        turnedoff = 0,
        [LocalizedDescription("_pp_lostppm_enum_channel1")]
        channel1 = 1,
        [LocalizedDescription("_pp_lostppm_enum_channel2")]
        channel2 = 2,
        [LocalizedDescription("_pp_lostppm_enum_channel3")]
        channel3 = 3,
        [LocalizedDescription("_pp_lostppm_enum_channel4")]
        channel4 = 4,
        [LocalizedDescription("_pp_lostppm_enum_channel5")]
        channel5 = 5,
        [LocalizedDescription("_pp_lostppm_enum_channel6")]
        channel6 = 6,
        [LocalizedDescription("_pp_lostppm_enum_channel7")]
        channel7 = 7,
        /// <summary>
        /// Sits after channel7 as value 8, so a range check covering only 1 to 7 would leave it
        /// out.
        /// </summary>
        [LocalizedDescription("_pp_lostppm_enum_anychannel")]
        anychannel = 8
    }

    /// <summary>
    /// Value 0 uses the "NotUsed" string, as do the zero members of channelnumenum,
    /// loggingintervalenum and servoslowdown, so these four types give their zero member the same
    /// description string.
    /// </summary>
    public enum gs_sound_types : byte
    {
        [LocalizedDescription("NotUsed")]
        type0 = 0,
        [LocalizedDescription("_pp_gs_enum_sound_on")]
        type1 = 1,
        [LocalizedDescription("_pp_gs_enum_sound_off")]
        type2 = 2,
        [LocalizedDescription("_pp_gs_enum_sound_high")]
        type3 = 3,
        [LocalizedDescription("_pp_gs_enum_sound_low")]
        type4 = 4,
        [LocalizedDescription("_pp_gs_enum_sound_trill")]
        type5 = 5,
        [LocalizedDescription("_pp_gs_enum_sound_siren")]
        type6 = 6
    }

    public enum gyro_sensitivity_enum : byte
    {
        [LocalizedDescription("_pp_assist_enum_gyro_sensitivity_500")]
        type0 = 0,
        [LocalizedDescription("_pp_assist_enum_gyro_sensitivity_2000")]
        type1 = 1
    }

    public enum headingtype : byte
    {
        [LocalizedDescription("_pp_pcontrol_enum_headingtype_compass")]
        compass = 0,
        [LocalizedDescription("_pp_pcontrol_enum_headingtype_gps")]
        GPS = 1
    }

    /// <summary>
    /// Has no description attributes, like parameter_type_enum and scale_type_enum, so reading
    /// LocalizedDescription from its members finds none.
    /// </summary>
    public enum log_dataset_type : byte
    {
        y_dataset = 0,
        xy_dataset = 1,
        bitfield_dataset = 2
    }

    /// <summary>
    /// Members 1 to 6 name intervals only in their description strings, while the stored number is
    /// just the member's position; 3 is type3, not three of any unit.
    /// </summary>
    public enum loggingintervalenum : byte
    {
        [LocalizedDescription("NotUsed")]
        type0 = 0,
        [LocalizedDescription("_pp_logging_enum_interval_0_2_sec")]
        type1 = 1,
        [LocalizedDescription("_pp_logging_enum_interval_0_5_sec")]
        type2 = 2,
        [LocalizedDescription("_pp_logging_enum_interval_1_sec")]
        type3 = 3,
        [LocalizedDescription("_pp_logging_enum_interval_2_sec")]
        type4 = 4,
        [LocalizedDescription("_pp_logging_enum_interval_5_sec")]
        type5 = 5,
        [LocalizedDescription("_pp_logging_enum_interval_10_sec")]
        type6 = 6
    }

    /// <summary>
    /// Holds a float lower and upper bound with no check that fmin is at most fmax; a default
    /// instance has both at 0.
    /// </summary>
    public struct minmax_struct_float
    {
        public float fmin;
        public float fmax;
    }

    /// <summary>
    /// Integer counterpart of minmax_struct_float, with the same lack of an ordering check and 0
    /// for both bounds by default.
    /// </summary>
    public struct minmax_struct_int
    {
        public int imin;
        public int imax;
    }

    /// <summary>
    /// Uses the default int backing type, unlike the byte enums, so its values are not limited to
    /// one byte.
    /// </summary>
    public enum parameter_type_enum
    {
        standard = 0,
        scale_left = 1,
        scale_right = 2,
        heading = 3,
        angle_to_base = 4,
        variometer = 5,
        battery_gauge = 6,
        horizon = 7
    }

    /// <summary>
    /// channel1 through channel8 map to the zero-based values 0 through 7.
    /// </summary>
    public enum ppmremappingenum : byte
    {
        [LocalizedDescription("_pp_ppmremapping_enum_channel1")]
        channel1 = 0,
        [LocalizedDescription("_pp_ppmremapping_enum_channel2")]
        channel2 = 1,
        [LocalizedDescription("_pp_ppmremapping_enum_channel3")]
        channel3 = 2,
        [LocalizedDescription("_pp_ppmremapping_enum_channel4")]
        channel4 = 3,
        [LocalizedDescription("_pp_ppmremapping_enum_channel5")]
        channel5 = 4,
        [LocalizedDescription("_pp_ppmremapping_enum_channel6")]
        channel6 = 5,
        [LocalizedDescription("_pp_ppmremapping_enum_channel7")]
        channel7 = 6,
        [LocalizedDescription("_pp_ppmremapping_enum_channel8")]
        channel8 = 7
    }

    public enum rcsystemenum : byte
    {
        [LocalizedDescription("_pp_rcsystem_enum_ppm_default")]
        ppm_default = 0,
        [LocalizedDescription("_pp_rcsystem_enum_ppm_complex")]
        ppm_complex = 1,
        [LocalizedDescription("_pp_rcsystem_enum_i2c")]
        i2c = 2
    }

    /// <summary>
    /// Int-backed, with eleven members from 0 to 10 and no description attributes.
    /// </summary>
    public enum scale_type_enum
    {
        scale_simple = 0,
        scale_ppm = 1,
        scale_compass = 2,
        scale_bearing = 3,
        scale_roll = 4,
        scale_pitch = 5,
        scale_stick = 6,
        scale_idle_decorative = 7,
        scale_ahi = 8,
        scale_gauge = 9,
        scale_orientation = 10
    }

    /// <summary>
    /// Zero is turnedoff; 1 to 4 are light and heavy variants, linear before nonlinear.
    /// </summary>
    public enum servoslowdown : byte
    {
        [LocalizedDescription("NotUsed")]
        turnedoff = 0,
        [LocalizedDescription("_pp_servofunc_enum_slow_light_linear")]
        light_linear = 1,
        [LocalizedDescription("_pp_servofunc_enum_slow_heavy_linear")]
        heavy_linear = 2,
        [LocalizedDescription("_pp_servofunc_enum_slow_light_nl_ss")]
        light_nonlinear = 3,
        [LocalizedDescription("_pp_servofunc_enum_slow_heavy_nl_ss")]
        heavy_nonlinear = 4
    }

    public enum throttlecontrol : byte
    {
        [LocalizedDescription("_pp_pcontrol_enum_throttlecontrol_speed")]
        speed = 0,
        [LocalizedDescription("_pp_pcontrol_enum_throttlecontrol_throttle")]
        throttle = 1
    }

    /// <summary>
    /// This enum and the next both use mode0 and mode1 for 0 and 1, so only the enum type tells
    /// them apart.
    /// </summary>
    public enum waypoint_autoincrement_mode_enum : byte
    {
        [LocalizedDescription("_pp_waypoints_enum_autoincrement_hold")]
        mode0 = 0,
        [LocalizedDescription("_pp_waypoints_enum_autoincrement_next_point")]
        mode1 = 1
    }

    public enum waypoint_cycling_mode_enum : byte
    {
        [LocalizedDescription("_pp_waypoints_enum_waypoint_cycling_mode_restart")]
        mode0 = 0,
        [LocalizedDescription("_pp_waypoints_enum_waypoint_cycling_mode_home")]
        mode1 = 1
    }

}
