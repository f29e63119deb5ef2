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
                bar.Value = 745;
                Assert.Single(form.Controls.OfType<MenuStrip>());
                Assert.Single(form.Controls.OfType<PropertyGrid>());
                Assert.Single(form.Controls.OfType<c_treeView>());
            }
        }

        [Fact]
        public void AboutBoxTakesItsTextsFromResources()
        {
            using (var about = new AboutBox1())
            {
                Assert.False(string.IsNullOrEmpty(about.Text));
                var labels = about.Controls.OfType<TableLayoutPanel>().Single().Controls.OfType<Label>().ToList();
                Assert.Equal(5, labels.Count);
                Assert.All(labels, l => Assert.False(string.IsNullOrEmpty(l.Text)));
            }
        }
    }
}
