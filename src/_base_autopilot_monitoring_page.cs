/*
 * Holds a monitoring page's 64-byte payload and its two report IDs, and adds every constructed
 * page to a shared static registry. SetReportData loads incoming data and marks it obtained;
 * GetReportData builds an outgoing calibration report. Subclasses override the virtual scale,
 * text, math and calibration hooks, whose base versions do nothing or return empty values.
 */
using System;
using System.Text;

namespace autopilot_control_panel
{
    public class _base_autopilot_monitoring_page
    {

        protected byte dataReportId;
        protected byte calibrationReportId;
        protected bool data_obtained;
        protected bool calibration_active;

        /// <summary>
        /// Grows by one element per constructor call, in construction order; nothing shown removes
        /// entries.
        /// </summary>
        public static _base_autopilot_monitoring_page[]  instances;


        public string Name;
        public string GetName()
        {
            return pagenames.ResourceManager.GetString(Name, System.Globalization.CultureInfo.CurrentUICulture);
        }


        protected byte[] reportData = new byte[64];
        public _base_autopilot_monitoring_page(string name, byte dataId, byte endCalibrationReportId)
        {
            dataReportId = dataId;
            calibrationReportId = endCalibrationReportId;
            // Array.Resize on a null array creates a new one, so the first page gets a one-element
            // array.
            if (instances == null)
            {
                Array.Resize(ref instances, 1);
            }
            else
            {
                Array.Resize(ref instances, instances.Length + 1);
            }
            instances[instances.Length - 1] = this;
            Name = name;
        }

        public void SetReportData(byte[] rd)
        {
            // Skips rd[0], so rd needs at least 65 elements; e.g. rd[1] lands in reportData[0].
            for (int i = 0; i < 64; i++)
            {
                reportData[i] = rd[i + 1];
            }
            data_obtained = true;
        }


        public virtual int GetScalesCount()
        {
            return 0;
        }
        public byte GetDataReportId()
        {
            return dataReportId;
        }
        public virtual void GetCalibrationReportData(ref byte[] rd)
        {
            
        }
        public virtual void GetScale(int sn, ref Scale sc)
        {
            
        }
        public virtual string GetText()
        {
            return "";
        }
        public virtual void DoMath()
        {
            
        }
        public virtual void StartCalibration()
        {
            calibration_active = true;
        }
        public virtual void CompleteCalibration()
        {

        }


        public bool IsCalibrationActive()
        {
            return calibration_active;
        }

        public void GetReportData(ref byte[] rd)
        {
            // Copies reportData[0..58] into rd[5..63], so rd needs at least 64 elements.
            for (int i = 0; i < 59; i++)
            {
                rd[i + 5] = reportData[i];
            }
            rd[0] = 0x00;
            rd[1] = 0x55;
            rd[2] = 0xaa;
            rd[3] = 0x55;
            rd[4] = 0xaa;
            // Written after the copy, so rd[5] holds calibrationReportId rather than
            // reportData[0].
            rd[5] = calibrationReportId;
        }
    };
}
