/*
 * Drives two drop-down property editors through EditorService, each lambda doing the user's clicks
 * and entries, then checks the value written back to the page.
 */
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace autopilot_control_panel.Tests
{
    public class EditorTests
    {
        /// <summary>
        /// Searches the whole control tree by name; Single throws unless exactly one control has
        /// that name.
        /// </summary>
        private static T Find<T>(Control form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true).Single();
        }

        [Fact]
        public void MixersEditorStoresTheBoxes()
        {
            pp_mixers mixers = new pp_mixers("pp_mixers", 56, 57, 58);
            new EditorService(panel =>
            {
                NumericUpDown[] boxes = panel.Controls.OfType<NumericUpDown>().ToArray();
                // Only the first two boxes in control order are set; the other four values stay 0.
                boxes[0].Value = 40;
                boxes[1].Value = -25;
            }).Edit(mixers, "ch2");
            Assert.Equal("40; -25; 0; 0; 0; 0", mixers.ch2.ToString());
        }

        [Fact]
        public void WaypointsEditorAddsAndEditsPoints()
        {
            pp_waypoints page = new pp_waypoints("pp_waypoints", 59, 60, 61);
            EditorService service = new EditorService(form =>
            {
                Button add = Find<Button>(form, "button1");
                ListBox list = Find<ListBox>(form, "listBox1");
                // Focus entering the editor redraws its list with nothing selected, as a click
                // into it would.
                list.Focus();
                // Two points are added; the first keeps the values the form gives a new point,
                // which the assertion expects to be 600,300,100.
                add.PerformClick();
                add.PerformClick();
                list.SelectedIndex = 1;
                foreach (var box in new[] { ("numericUpDown1", 1000), ("numericUpDown2", -2500), ("numericUpDown3", 450) })
                {
                    NumericUpDown spin = Find<NumericUpDown>(form, box.Item1);
                    // Each box is focused before its value changes, as a user would do.
                    spin.Focus();
                    spin.Value = box.Item2;
                }
                Find<Button>(form, "ApplyButton").PerformClick();
            });
            service.Edit(page, "waypoints");
            Assert.True(service.DropDownClosed);
            // The leading 2 is num_waypoints, which WaypointsEditor sets from the array's length.
            Assert.Equal("2;600,300,100;1000,-2500,450", page.waypoints.ToString());
        }
    }
}
