using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace autopilot_control_panel
{
    /// <summary>
    /// Drop-down editor of one output channel's mix: six signed percentages, one per input
    /// channel, each the value a signed byte holds.
    /// </summary>
    public class MixersEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            IWindowsFormsEditorService editorService = provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
            if (editorService == null || !(value is channelmix))
                return value;
            channelmix cm = (channelmix)value;
            int[] mix = { cm.m1, cm.m2, cm.m3, cm.m4, cm.m5, cm.m6 };

            TableLayoutPanel panel = new TableLayoutPanel();
            panel.ColumnCount = 2;
            panel.RowCount = mix.Length;
            panel.Size = new Size(170, 26 * mix.Length + 4);
            NumericUpDown[] boxes = new NumericUpDown[mix.Length];
            for (int i = 0; i < mix.Length; i++)
            {
                Label label = new Label();
                label.Text = "PPM " + (i + 1).ToString() + ", %";
                label.TextAlign = ContentAlignment.MiddleLeft;
                label.Size = new Size(80, 22);
                boxes[i] = new NumericUpDown();
                boxes[i].Minimum = SByte.MinValue;
                boxes[i].Maximum = SByte.MaxValue;
                boxes[i].Value = Math.Max(SByte.MinValue, Math.Min(SByte.MaxValue, mix[i]));
                boxes[i].Size = new Size(70, 22);
                panel.Controls.Add(label, 0, i);
                panel.Controls.Add(boxes[i], 1, i);
            }
            editorService.DropDownControl(panel);

            cm.m1 = (int)boxes[0].Value;
            cm.m2 = (int)boxes[1].Value;
            cm.m3 = (int)boxes[2].Value;
            cm.m4 = (int)boxes[3].Value;
            cm.m5 = (int)boxes[4].Value;
            cm.m6 = (int)boxes[5].Value;
            return cm;
        }
    }
}
