/*
 * Builds windows without any board and checks their layout and drawing. It covers the main
 * window's status strip, menu, property grid and tree; a custom button and tree painted over a
 * dark gradient; and the about box's resource texts. Drawn renders a control into a new bitmap of
 * its own size, which the caller disposes.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace autopilot_control_panel.Tests
{
    public class MainWindowTests
    {
        [Fact]
        public void MainWindowHasStatusLabelAndProgressBar()
        {
            using (var form = new Form1())
            {
                var strip = form.Controls.OfType<StatusStrip>().Single();
                Assert.Single(strip.Items.OfType<ToolStripStatusLabel>());
                var bar = strip.Items.OfType<ToolStripProgressBar>().Single();
                // A ToolStripProgressBar throws ArgumentOutOfRangeException for a value above its
                // Maximum, so this passes only when the bar's range reaches 745.
                bar.Value = 745;
                Assert.Single(form.Controls.OfType<MenuStrip>());
                Assert.Single(form.Controls.OfType<PropertyGrid>());
                Assert.Single(form.Controls.OfType<c_treeView>());
            }
        }

        private static Bitmap Drawn(Control control)
        {
            Bitmap bitmap = new Bitmap(control.Width, control.Height);
            control.DrawToBitmap(bitmap, new Rectangle(0, 0, bitmap.Width, bitmap.Height));
            return bitmap;
        }

        [Fact]
        public void ButtonAndTreeDrawOverTheGradient()
        {
            using (var form = new Form { ClientSize = new Size(400, 300) })
            {
                var panel = new Panel { Dock = DockStyle.Fill };
                form.Controls.Add(panel);
                var button = new c_button { Location = new Point(200, 250), Size = new Size(170, 28), Text = "Начать калибровку" };
                var tree = new c_TreeView2 { Location = new Point(0, 30), Size = new Size(150, 200), ForeColor = Color.White };
                tree.BackgroundImage = Properties.Resources.gradient_background_blue_dark;
                tree.Nodes.Add("Настройки").Nodes.Add("Версии прошивок");
                tree.ExpandAll();
                panel.Controls.Add(button);
                panel.Controls.Add(tree);
                // The form is shown so the controls get their handles and layout before
                // DrawToBitmap paints them.
                form.Show();
                // The button's corner shows the dark gradient, not the grey of a plain button.
                using (Bitmap bitmap = Drawn(button))
                    Assert.InRange(bitmap.GetPixel(2, button.Height - 3).GetBrightness(), 0f, 0.3f);
                // The tree's node texts stand in white on it.
                Rectangle node = tree.Nodes[0].Nodes[0].Bounds;
                // Every pixel inside the child node's bounds is scanned; one bright pixel is
                // enough to show the text was drawn light on the dark background.
                using (Bitmap bitmap = Drawn(tree))
                    Assert.Contains(Enumerable.Range(node.Left, node.Width), x => Enumerable.Range(node.Top, node.Height).Any(y => bitmap.GetPixel(x, y).GetBrightness() > 0.7f));
            }
        }

        [Fact]
        public void AboutBoxTakesItsTextsFromResources()
        {
            using (var about = new AboutBox1())
            {
                Assert.False(string.IsNullOrEmpty(about.Text));
                var labels = about.Controls.OfType<TableLayoutPanel>().Single().Controls.OfType<Label>().ToList();
                // Exactly five labels sit in the about box's table layout, and none may be empty.
                Assert.Equal(5, labels.Count);
                Assert.All(labels, l => Assert.False(string.IsNullOrEmpty(l.Text)));
            }
        }
    }
}
