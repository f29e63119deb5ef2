/*
 * Defines two fixed binary layouts: a 72-byte log sample and a 56-byte GPS report. Both use
 * sequential layout with 1-byte packing, so fields sit back to back in declaration order with no
 * padding. A raw byte buffer of exactly that size can then be mapped onto the struct field by
 * field through interop marshalling.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace autopilot_control_panel
{
    /// <summary>
    /// Packing of 1 keeps offsets contiguous: samplenumber fills bytes 0 to 3, flightnumber byte 4,
    /// and gps_date starts at byte 5 rather than 8; adding, removing or reordering a field shifts
    /// every later offset.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    struct dumpsampletype
    {
        public uint samplenumber;
        public byte flightnumber;
        public uint gps_date;
        public float gps_time;
        public byte gps_numsatellites_fixmode;
        public byte ap_status;
        public ushort ap_active_reasons;
        public byte ap_inactive_reasons;
        public float gps_curlat;
        public float gps_curlon;
        public Int16 gps_curalt;
        public UInt16 gps_curspeed;
        public Int16 gps_curheading;
        public Int16 compass_curheading;
        public Int16 bearing_to_base;
        public Int16 turn_rate;
        public byte voltage1;
        public byte voltage2;
        public byte voltage3;
        public ushort current;
        public ushort mah;
        public Int16 temperature;
        public ushort baro_curspeed;
        public Int16 baro_curalt;
        public Int16 curroll;
        /// <summary>
        /// Pitch is a single signed byte (-128 to 127), while roll takes two bytes.
        /// </summary>
        public sbyte curpitch;
        public Int16 targetroll;
        public sbyte targetpitch;
        public sbyte curthrottle;
        public sbyte targetthrottle;
        public UInt16 rpm;
        public byte current_waypoint;
        public byte log_interval;
        public sbyte in_ppm_curwidth0;
        public sbyte in_ppm_curwidth1;
        public sbyte in_ppm_curwidth2;
        public sbyte in_ppm_curwidth3;
        public sbyte in_ppm_curwidth4;
        public sbyte in_ppm_curwidth5;
        public sbyte in_ppm_curwidth6;
        public sbyte in_ppm_curwidth7;
        public byte controlbyte;
    }

    /// <summary>
    /// Four leading bytes, twelve floats and a trailing uint give 56 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct gps_report_type
    {
        public byte gps_numvalidstrings;
        public byte gps_initialized;
        public byte fixmode;
        public byte numsatellites;
        public float startlat; //start position for displacement calculation
        public float startlon;
        public float startalt;
        public float curlat; //position
        public float curlon;
        public float curalt;
        public float curheading;
        public float azimuth_to_base;
        public float distance;
        public float curspeed;
        public float dz;
        public float bearing_to_base; //from start position to waypoint
        public uint timestamp;
    }

}
