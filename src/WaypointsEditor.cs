using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms.Design;

namespace autopilot_control_panel
{
    /// <summary>
    /// Drop-down editor of the waypoints: waypoints_uieditor_frm, with its map, list and Apply.
    /// </summary>
    public class WaypointsEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            IWindowsFormsEditorService editorService = provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
            if (editorService == null || !(value is waypoints_struct_type))
                return value;
            waypoints_struct_type wp = (waypoints_struct_type)value;
            // The form works on its own copy and always on an array, empty when there are no
            // waypoints.
            waypoint_type[] waypoints = new waypoint_type[wp.waypoints == null ? 0 : Math.Min(wp.num_waypoints, wp.waypoints.Length)];
            if (waypoints.Length > 0)
                Array.Copy(wp.waypoints, waypoints, waypoints.Length);

            waypoints_uieditor_frm uiform = new waypoints_uieditor_frm();
            uiform.waypoints_struct.waypoints = waypoints;
            uiform.waypoints_struct.num_waypoints = waypoints.Length;
            uiform._wfes = editorService;
            uiform.Visible = true;
            editorService.DropDownControl(uiform);

            wp.waypoints = uiform.waypoints_struct.waypoints;
            // The page's setter stores num_waypoints entries, so the count follows the array.
            wp.num_waypoints = wp.waypoints.Length;
            uiform.Dispose();
            return wp;
        }
    }
}
