/*
 * Loads a semicolon-separated flight log into one float series per column while a progress window
 * reports each stage. The whole file goes into the text field; every '.' and ',' becomes the
 * current culture's decimal separator, and the text is split into lines. The first line names the
 * columns and sizes the caller's datasets array. Each line, header included, whose field 42 is
 * "123" fills one row of per-column buffers, which are trimmed to the row count and passed to
 * SetData.
 */
using System;
using System.Windows.Forms;
using System.Globalization; //NumberFormatInfo.CurrentInfo.NumberDecimalSeparator

namespace autopilot_control_panel
{
    public class log_parser
    {
        public string text;
        /// <summary>
        /// Returns true when at least one row is accepted. It shows a message and returns false
        /// when no row matches or parsing throws, and rethrows only when the file cannot be read.
        /// Existing dataset objects are reused and get new names and data.
        /// </summary>
        public bool parse_log_file(string filename, ref log_dataset[] datasets)
        {
            progress_form pf;
            string[] SplitedArray = null;
            int num_rows_added = 0;
            string[] sRow, sHeader;
            float[][] float_out;

            string cultureSeparator;

            float_out = null;
            cultureSeparator = NumberFormatInfo.CurrentInfo.NumberDecimalSeparator;
            
            pf = new progress_form();
            pf.Text = "Чтение файла бортового журнала";
            pf.Show();
            pf.progressBar1.Value = 0;
            pf.label1.Text = "Чтение файла";

            try
            {
                using (System.IO.StreamReader reader = new System.IO.StreamReader(filename))
                {
                    text = reader.ReadToEnd();
                };
            }
            catch (Exception)
            {
                // A file that cannot be read closes the progress window before the error goes on.
                pf.Close();
                throw;
            }

            pf.Refresh();

            // Both swaps let float.Parse accept either separator under the current culture: with
            // ',' as separator, "12.5" becomes "12,5". Header names change too.
            text = System.Text.RegularExpressions.Regex.Replace(text, @"[\.]", cultureSeparator);
            text = System.Text.RegularExpressions.Regex.Replace(text, @"[\,]", cultureSeparator);

            SplitedArray = text.Split(new char[] { '\n' });

            pf.label1.Text = "Поиск записей";

            try
            {
                sHeader = (SplitedArray[0].Split(new char[] { ';' }));

                System.Array.Resize(ref datasets, sHeader.Length);

                for (int i = 0; i < sHeader.Length; i++)
                {
                    if (datasets[i] == null) datasets[i] = new log_dataset();
                    datasets[i].Name = sHeader[i];
                }

                float_out = new float[sHeader.Length][];
                for (int i = 0; i < sHeader.Length; i++) float_out[i] = new float[SplitedArray.Length];

                for (int i = 0; i < SplitedArray.Length; i++)
                {
                    if (i % 1000 == 0)
                    {
                        pf.progressBar1.Value = (1000 * i) / SplitedArray.Length;
                        pf.Refresh();
                    }

                    // Skips short lines, such as an empty last line or one holding only a carriage
                    // return.
                    if (SplitedArray[i].Length > 3)
                    {
                        sRow = SplitedArray[i].Split(new char[] { ';' });
                        // A line with fewer than 43 fields throws here and ends the whole parse in
                        // the catch below, including a header that has fewer than 43 columns.
                        if (sRow[42] == "123")
                        {
                            // The last field is skipped, so a trailing separator or carriage
                            // return does no harm. A row longer than the header throws; a shorter
                            // row leaves zeros in the missing columns.
                            for (int ri = 0; ri < (sRow.Length - 1); ri++)
                            {
                                float_out[ri][num_rows_added] = float.Parse(sRow[ri]);
                            }
                            if (i % 1000 == 0)
                            {
                                pf.progressBar1.Value = (1000 * i) / SplitedArray.Length;
                                pf.Refresh();
                            }

                            pf.label1.Text = "Анализ записей";
                            num_rows_added++;
                        }
                    }

                }

                if (num_rows_added == 0)
                {
                    pf.Close();
                    MessageBox.Show("Файл \"" + filename + "\": не найдено корректных записей");
                    return false;
                }

                for (int i = 0; i < sHeader.Length; i++) System.Array.Resize(ref float_out[i], num_rows_added);

                if (datasets == null) datasets = new log_dataset[1];

                for (int si = 0; si < float_out.Length; si++)
                    datasets[si].SetData(float_out[si], float_out[si].Length);


                pf.Close();
                return true;
            }
            catch (Exception)
            {
                pf.Close();
                MessageBox.Show("Ошибка анализа файла бортового журнала: \r\n\r\n файл содержит поврежденные данные или данные в неподдерживаемом формате.");
                return false;
            }
        }
    }
}
