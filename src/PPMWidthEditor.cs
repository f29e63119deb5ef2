/*
 * Provides a drop-down property-grid editor for a numeric text value on a pp_gs page. It opens
 * that page's serial port and sets servo_type from the property's category. It then loads the
 * digits of the current text into a form, shows the form in the drop-down, and turns the form's
 * integer back into three-decimal text.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing.Drawing2D;
using System.Drawing.Design;
using System.Text.RegularExpressions;

namespace autopilot_control_panel
{
    public class PPMWidthEditor : System.Drawing.Design.UITypeEditor
    {
        /// <summary>
        /// DropDown makes the property grid show an arrow button and call EditValue to host the
        /// form under the grid row.
        /// </summary>
        public override UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            IWindowsFormsEditorService editorService = provider.GetService(
                typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
            if (editorService != null)
            {
                gs_servoposition_uieditor_frm uiform = new gs_servoposition_uieditor_frm();
                uiform._pp_gs = (pp_gs)context.Instance;
                bool opened = false;
                try
                {
                    uiform._pp_gs._hid.SerialPort.Open();
                    opened = true;
                    uiform._pp_gs._hid.SerialPort.DiscardOutBuffer();
                    // A category name whose first character is '1' selects servo_type 0; any other
                    // first character selects 1.
                    if (context.PropertyDescriptor.Category[0] == '1')
                    {
                        uiform._pp_gs.servo_type = 0;
                    }
                    else
                    {
                        uiform._pp_gs.servo_type = 1;
                    }
                    string newValue = (string)value;
                    // \D strips every non-digit, so a shown "1.500", or "1,500" under a culture
                    // with a comma separator, becomes "1500" and _mc gets 1500.
                    newValue = Regex.Replace(newValue, @"\D", "");
                    uiform._mc = Int32.Parse(newValue);
                    uiform.UpdateControls();
                    uiform._wfes = editorService;
                    uiform.Visible = true;
                    editorService.DropDownControl(uiform);
                    // DropDownControl returns only once the drop-down closes, so _mc here holds
                    // the form's final value; 1500 becomes 1.5 and then "1.500", with the
                    // separator of the current culture.
                    value = (uiform._mc/1000f).ToString("F3");
                    uiform._pp_gs._hid.SerialPort.Close();
                }
                catch (Exception ex)
                {
                    // Any failure, such as a port already open or empty digits, is shown, the port
                    // opened here is closed again, and the unchanged value is returned.
                    if (opened)
                        uiform._pp_gs._hid.SerialPort.Close();
                    MessageBox.Show(_settings_pages._base_autopilot_property_page_strings.WritingDataToGSError1 + "\r\n\r\n" + ex.Message,
                        _settings_pages._base_autopilot_property_page_strings.ErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            return value;
        }
        


    }
}
