using System;
using System.Windows.Forms;

namespace autopilot_control_panel
{
	public class pp_versions : _base_autopilot_property_page
	{
		public pp_versions(string pp_name, byte getSettingsId, byte setSettingsId, byte dataId)
            : base(pp_name, getSettingsId, setSettingsId, dataId)
		{
		}

		public string autopilot_version_string
		{
			get
			{
				// Three zero bytes mean no version was reported, so the fallback text is shown;
				// otherwise bytes 1, 2, 3 give "1.2.3".
				if (reportData[1] == 0 && reportData[2] == 0 && reportData[3] == 0)
					return "Неизвестно";
				else
					return (((((reportData[1].ToString() + ".") + reportData[2].ToString()) + ".") + reportData[3].ToString()));
			}
		}

		public string gs_version_string;

		public string autopilot_date_string
		{
			get
			{
				// Same zero rule; each byte is padded to two digits and the last one gets a "20"
				// prefix.
				if (reportData[4] == 0 && reportData[5] == 0 && reportData[6] == 0)
					return "Неизвестно";
				else
					return ((((((reportData[4].ToString("D2") + ".") + reportData[5].ToString("D2")) + ".20") + reportData[6].ToString("D2"))));
			}
		}

		public string gs_date_string;

		/// <summary>
		/// Reads up to 20 lines, waiting up to 10 s for each, until the first $GSSTA line. No such
		/// line, or any exception, such as a timeout or a line with too few fields, makes this
		/// return false; the port is closed again in either case.
		/// </summary>
		public bool DownloadSettingsThroughCOM(Hid uHid, ToolStripStatusLabel uLabel, ToolStripProgressBar uBar, ToolStrip uStrip)
		{
			bool result = false;
			string read_string;
			string[] parts;
			int i;
			bool opened = false;
			try
			{
				uLabel.Text = ("Открытие порта");
				uBar.Value = (0);
				uStrip.Update();
				uHid.SerialPort.ReadTimeout = (10000);
				uHid.SerialPort.Open();
				opened = true;
				uLabel.Text = ("Чтение данных");
				uBar.Value = (50);
				uStrip.Update();

				// Drops bytes buffered before this read so that only newly arriving lines are
				// parsed.
				uHid.SerialPort.DiscardInBuffer();
				for (i = 0; i < 20; i++)
				{
					uBar.Value = (i * 5);
					uStrip.Update();
					read_string = uHid.SerialPort.ReadLine();
					parts = read_string.Split(new char[] { ',' });
					if (parts[0] == "$GSSTA")
					{
						// Fields 12-14 give the version and 15-17 the date, taken from the
						// comma-split line.
						gs_version_string = parts[12] + "." + parts[13] + "." + parts[14];
						gs_date_string = parts[15] + "." + parts[16] + "." + parts[17];
						// Pushes i past 20 so the loop ends after the first $GSSTA line.
						i = 25;
					}
				}
				uLabel.Text = ("Закрытие порта");
				uBar.Value = (75);
				uStrip.Update();
				uHid.SerialPort.Close();
				uLabel.Text = ("Обработка данных");
				uBar.Value = (90);
				uStrip.Update();
				uLabel.Text = ("Ожидание команды");
				uBar.Value = (0);
				uStrip.Update();
				// i is past 20 only when a $GSSTA line was found.
				result = (i > 20);
			}
			catch (System.Exception)
			{
				if (opened)
					uHid.SerialPort.Close();
				result = false;
			}
			return result;
		}

	}

}
