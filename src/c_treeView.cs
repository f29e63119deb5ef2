/*
 * Tree view that draws its nodes itself in white over the part of an assigned image lying under it
 * in the top-level window. The selected node glows together with each ancestor, joined by thin
 * connector lines, and nodes that were hovered, selected or revealed by an expand get a glow that
 * shrinks over 20 ticks of a 50 ms timer. Those fading glows live in two parallel arrays, nodes
 * and countdowns, which the hover, select and expand handlers append to and the timer counts down
 * and compacts. Expanding a node collapses its immediate siblings, and selecting a node opens it.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.ComponentModel;

namespace autopilot_control_panel
{
    class c_treeView : TreeView
    {
        public Rectangle background_image_rect;
        Image background_image = null;
        /// <summary>
        /// Stored in its own field; only OnPaintBackground draws it, and with null the background
        /// is left undrawn.
        /// </summary>
        [Browsable(true)]
        public override Image BackgroundImage
        {
            get { return background_image; }
            set { background_image = value; }
        }

        long p_timer_ticks = 0;
        System.Windows.Forms.Timer p_timer;
        /// <summary>
        /// Last node under the mouse or selected; compared with p_old_hovered_node so a node gets
        /// one glow entry per change, not one per mouse move.
        /// </summary>
        TreeNode p_hovered_node = null;
        TreeNode p_old_hovered_node = null;
        /// <summary>
        /// Parallel arrays: slot i of the nodes matches slot i of the countdowns. Entries start at
        /// 20 and are removed once their count reaches zero.
        /// </summary>
        TreeNode[] p_activated_nodes = null;
        long[] p_activated_nodes_timers = null;

        Brush b_w = new SolidBrush(Color.White);
        Brush b_wt = new SolidBrush(Color.FromArgb(12, 255, 255, 255));
        Brush b_wt2 = new SolidBrush(Color.FromArgb(128, 255, 255, 255));

        Pen p_wt = new Pen(Color.FromArgb(128, 255, 255, 255), 1f);

        Brush b_b = new SolidBrush(Color.FromArgb(120, 0, 0, 128));

        TreeNode selectedNode = new TreeNode("");
        public c_treeView()
            : base()
        {
            background_image_rect = this.ClientRectangle;
            SetStyle(
               ControlStyles.UserPaint |
               ControlStyles.AllPaintingInWmPaint |
               ControlStyles.DoubleBuffer |
               ControlStyles.ResizeRedraw |
               ControlStyles.SupportsTransparentBackColor,
               true);
            p_timer = new System.Windows.Forms.Timer();
            p_timer.Interval = 50;
            p_timer.Tick += new EventHandler(p_timer_Tick);
            p_timer.Start();
        }

        void p_timer_Tick(object sender, EventArgs e)
        {
            if (p_activated_nodes_timers != null)
            {
                // Each entry loses one per tick; one reaching zero is removed by shifting later
                // slots down in both arrays and shrinking each by one, keeping them aligned.
                for (int i = 0; i < p_activated_nodes_timers.Length; i++)
                {
                    p_activated_nodes_timers[i]--;
                    if (p_activated_nodes_timers[i] <= 0)
                    {
                        for (int j = i; j < p_activated_nodes_timers.Length - 1; j++)
                        {
                            p_activated_nodes_timers[j] = p_activated_nodes_timers[j + 1];
                            p_activated_nodes[j] = p_activated_nodes[j + 1];
                        }
                        Array.Resize<TreeNode>(ref p_activated_nodes, p_activated_nodes.Length - 1);
                        Array.Resize<long>(ref p_activated_nodes_timers, p_activated_nodes_timers.Length - 1);
                        // The entry moved into slot i is counted down on this tick too.
                        i--;
                    }
                }
            }
            p_timer_ticks++;
            // Repaints only while entries remain. The last repaint shows counts of 1, which
            // PaintNode no longer draws, so removing them needs no repaint.
            if (p_activated_nodes_timers != null && p_activated_nodes_timers.Length > 0)
            {
                this.Invalidate();
            }
        }

        protected override void OnBeforeCollapse(TreeViewCancelEventArgs e)
        {
            // Expanding or collapsing moves the nodes below, and every node is custom drawn, so
            // the whole control is repainted.
            this.Invalidate();
            base.OnBeforeCollapse(e);
        }

        protected override void OnBeforeExpand(TreeViewCancelEventArgs e)
        {
            this.Invalidate();
            base.OnBeforeExpand(e);
        }

        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
            Control p = this;
            Control i = this;
            Point aaa = Location;
            while (p.Parent != null)
            {
                p = p.Parent;
            }
            if (p != null)
            {
                background_image_rect.X = 0;
                background_image_rect.Y = 24;
                background_image_rect.Width = p.ClientRectangle.Width;
                background_image_rect.Height = p.ClientRectangle.Height - 24 - 24;
            }
            else
            {
                background_image_rect.X = 0;
                background_image_rect.Y = 0;
                background_image_rect.Width = 2560;
                background_image_rect.Height = 1600;
            }

            aaa = i.Location;
            // Offset inside the top-level client area: this control's Location plus each
            // ancestor's below the top-level one.
            while (i.Parent.Parent != null)
            {
                aaa.Offset(i.Parent.Location);

                i = i.Parent;
            }

            pevent.Graphics.InterpolationMode = InterpolationMode.NearestNeighbor;
            if (background_image != null)
            {
                float image_x_scale = ((float)background_image.Width) / background_image_rect.Width;
                float image_y_scale = ((float)background_image.Height) / background_image_rect.Height;
                float source_x = (aaa.X - background_image_rect.Left) * image_x_scale;
                float source_y = (aaa.Y - background_image_rect.Top) * image_y_scale;
                float width = this.Width * image_x_scale;
                float height = this.Height * image_y_scale;
                // Stops drawing when the top-level client is 48 pixels high or less, which makes
                // the vertical scale infinite or negative.
                if (width > 0 && height > 0 && width < 10000 && height < 10000)
                {
                     pevent.Graphics.DrawImage(background_image, this.ClientRectangle, source_x, source_y,
                        width, height, GraphicsUnit.Pixel);
                }
            }
        }

        private void PaintPlusMinus(PaintEventArgs p, TreeNode n)
        {
            Rectangle nodeBounds = n.Bounds;
            int nodeOuterX = nodeBounds.X;
            int nodeOuterY = (n.Bounds.Y);

            p.Graphics.TextRenderingHint = TextRenderingHint.AntiAlias;
            // Draws a 9x9 box 12 pixels left of the text, centred on the row: with ItemHeight 18
            // it spans y+5 to y+14, with the bar at y+9.
            p.Graphics.DrawRectangle(p_wt, nodeOuterX - 12, nodeOuterY + (int)Math.Floor(ItemHeight / 2f) - 0 - 4, 9, 9);
            p.Graphics.DrawRectangle(p_wt, nodeOuterX - 12 + 2, nodeOuterY + (int)Math.Floor(ItemHeight / 2f), 5, 1);
            // A vertical 5-pixel bar crosses the horizontal one only when collapsed, turning the
            // minus into a plus.
            if (!n.IsExpanded)
            {
                p.Graphics.DrawRectangle(p_wt, nodeOuterX - 12 + 4, nodeOuterY + (int)Math.Floor(ItemHeight / 2f) - 2, 1, 5);
            }
        }

        private void PaintNode(PaintEventArgs p, TreeNode n)
        {
            p.Graphics.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;
            p.Graphics.DrawString(n.Text, this.Font, b_w, n.Bounds.X, n.Bounds.Y); //no blur
            p.Graphics.DrawString(n.Text, this.Font, b_w, n.Bounds.X+0.1f, n.Bounds.Y); //slight blur

            // The selected node gets 30 faint copies at whole-pixel offsets, -2 to 3 across and -2
            // to 2 down.
            if (n == this.SelectedNode)
            {
                for (int i = -2; i < 4; i++)
                {
                    for (int j = -2; j < 3; j++)
                    {
                        p.Graphics.DrawString(n.Text, this.Font, b_wt, n.Bounds.X + i, n.Bounds.Y + j);
                    }
                }
                TreeNode n1 = n;
                int tx = n.Bounds.X;
                int ty = n.Bounds.Y;

                bool look_for_grandparents = true;
                // Walk up to the root: each parent gets a vertical line from its bottom edge to 7
                // pixels below the child's top (when Bounds.Height equals ItemHeight), a
                // horizontal stub at the child's mid-row, and the same glow, so the whole path is
                // highlighted.
                while (look_for_grandparents)
                {
                    if (n1.Parent != null)
                    {
                        Rectangle p_i = n1.Parent.Bounds;

                        // Both lines sit Indent + 8 pixels left of the child's text; the
                        // horizontal one ends 14 pixels short of it.
                        p.Graphics.DrawRectangle(p_wt, tx - Indent - 8, p_i.Top + p_i.Height, 0.1f, ty - p_i.Top - ItemHeight + 7);
                        p.Graphics.DrawRectangle(p_wt, tx - Indent - 8, ty + (int)Math.Floor(ItemHeight / 2f), Indent - 6, 0.1f);

                        // Move up to the parent and take its position, so the next pass links it
                        // to its own parent.
                        n1 = n1.Parent;
                        tx = p_i.Left;
                        ty = p_i.Top;

                        for (int i = -2; i < 4; i++)
                        {
                            for (int j = -2; j < 3; j++)
                            {
                                p.Graphics.DrawString(n1.Text, this.Font, b_wt, tx + i, ty + j);
                            }
                        }
                    }
                    else
                    {
                        look_for_grandparents = false;
                    }
                }
            }
            if (p_activated_nodes_timers != null)
            {
                for (int i = 0; i < p_activated_nodes_timers.Length; i++)
                {
                    // A node can hold several entries, for example after being hovered twice, and
                    // each one adds its own glow.
                    if (n == p_activated_nodes[i])
                    {
                        if (p_activated_nodes_timers[i] >= 2)
                        {
                            // Spread is the count times the count minus one, over 300: 20 gives
                            // about 1.27 pixels, 10 gives 0.3, 2 gives under 0.01; counts below 2
                            // draw nothing.
                            float timer_factor = (p_activated_nodes_timers[i] - 1) * p_activated_nodes_timers[i] / 300f;
                            for (int j = -2; j < 4; j++)
                            {
                                for (int k = -2; k < 3; k++)
                                {
                                    p.Graphics.DrawString(n.Text, this.Font, b_wt,
                                        n.Bounds.X+j*timer_factor, n.Bounds.Y+k*timer_factor);
                                }
                            }
                        }
                    }
                }
            }
        }

        private void TraverseNode(PaintEventArgs p, TreeNode n)
        {
            // Every reached node is painted, and a node with children also gets its box; children
            // are reached only while their parent is expanded.
            if (n.GetNodeCount(false) > 0)
            {
                PaintPlusMinus(p, n);
            }
            if (n.GetNodeCount(false) > 0)
            {
                if (n.IsExpanded)
                {
                    PaintNode(p, n);
                    for (int i = 0; i < n.GetNodeCount(false); i++)
                    {
                        TraverseNode(p, n.Nodes[i]);
                    }
                }
                else
                {
                    PaintNode(p, n);
                }
            }
            else
            {
                PaintNode(p, n);
            }
        }

        protected override void OnPaint(PaintEventArgs p)
        {
            // Walks each root and, through TraverseNode, every expanded branch beneath it, in
            // top-to-bottom order.
            for (int i = 0; i < this.GetNodeCount(false); i++)
            {
                this.TraverseNode(p, this.Nodes[i]);
            }
        }

        protected override void OnAfterSelect(TreeViewEventArgs e)
        {
            TreeNode n = e.Node;
            // A null node leaves the hovered node as it was, so no entry is added.
            if (n != null)
            {
                p_hovered_node = n;
            }

            if (p_hovered_node != p_old_hovered_node)
            {
                p_old_hovered_node = p_hovered_node;
                // A new array starts with one empty slot, a null node with count 0, which the next
                // tick removes; the selected node goes in the slot added after it.
                if (p_activated_nodes == null)
                {
                    p_activated_nodes = new TreeNode[1];
                }
                if (p_activated_nodes_timers == null)
                {
                    p_activated_nodes_timers = new long[1];
                }
                // While 20 or more entries exist, no new ones are added, so that node gets no
                // glow.
                if (p_activated_nodes.Length < 20) //never resize this array to greater than 20, drop things
                {
                    Array.Resize<TreeNode>(ref p_activated_nodes, p_activated_nodes.Length + 1);
                    p_activated_nodes[p_activated_nodes.Length - 1] = n;
                    Array.Resize<long>(ref p_activated_nodes_timers, p_activated_nodes_timers.Length + 1);
                    p_activated_nodes_timers[p_activated_nodes_timers.Length - 1] = 20;
                }
            }

            // Selecting a node opens it, which runs OnAfterExpand and collapses its neighbours.
            if (!n.IsExpanded)
            {
                n.Expand();
            }
            Invalidate();
            base.OnAfterSelect(e);
        }

        protected override void OnAfterCollapse(TreeViewEventArgs e)
        {
            this.Invalidate();
            base.OnAfterCollapse(e);
        }

        protected override void OnAfterExpand(TreeViewEventArgs e)
        {
            // Created at the child count, so a first expand leaves that many empty slots with
            // count 0 ahead of the children; the next tick removes them.
            if (p_activated_nodes == null)
            {
                p_activated_nodes = new TreeNode[e.Node.GetNodeCount(false)];
            }
            if (p_activated_nodes_timers == null)
            {
                p_activated_nodes_timers = new long[e.Node.GetNodeCount(false)];
            }
            // Only the length before adding is checked, so one expand adds every child: 30
            // children on top of 5 entries gives 35.
            if (p_activated_nodes.Length < 20) //never resize this array to greater than 20, drop things
            {
                Array.Resize<TreeNode>(ref p_activated_nodes, p_activated_nodes.Length + e.Node.GetNodeCount(false));
                Array.Resize<long>(ref p_activated_nodes_timers, p_activated_nodes_timers.Length + e.Node.GetNodeCount(false));
                for (int j = 0; j < e.Node.GetNodeCount(false); j++)
                {
                    // Children fill the new slots from the end backwards, so the first child lands
                    // in the last slot.
                    p_activated_nodes[p_activated_nodes.Length - 1 - j] = e.Node.Nodes[j];
                    p_activated_nodes_timers[p_activated_nodes.Length - 1 - j] = 20;
                }
            }
            // Only the nodes directly before and after are collapsed, along with their own
            // children: among siblings A, B, C, D, expanding C closes B and D but leaves A.
            if (e.Node.PrevNode != null)
            {
                e.Node.PrevNode.Collapse(false); //collapse all the non selected node branches
            }
            if (e.Node.NextNode != null)
            {
                e.Node.NextNode.Collapse(false); //collapse all the non selected node branches
            }
            base.OnAfterExpand(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            // Over blank space GetNodeAt gives null and the last hovered node is kept, so moving
            // off a node and back onto it adds no new glow.
            TreeNode n = this.GetNodeAt(e.Location);

            if (n != null)
            {
                p_hovered_node = n;
            }

            if (p_hovered_node != p_old_hovered_node)
            {
                p_old_hovered_node = p_hovered_node;
                if (p_activated_nodes == null)
                {
                    p_activated_nodes = new TreeNode[1];
                }
                if (p_activated_nodes_timers == null)
                {
                    p_activated_nodes_timers = new long[1];
                }
                if (p_activated_nodes.Length < 20) //never resize this array to greater than 20, drop things
                {
                    Array.Resize<TreeNode>(ref p_activated_nodes, p_activated_nodes.Length + 1);
                    p_activated_nodes[p_activated_nodes.Length - 1] = n;
                    Array.Resize<long>(ref p_activated_nodes_timers, p_activated_nodes_timers.Length + 1);
                    p_activated_nodes_timers[p_activated_nodes_timers.Length - 1] = 20;
                }
            }
            base.OnMouseMove(e);
        }

        protected override void Dispose(bool disposing)
        {
            // The glow timer would otherwise keep ticking, and keep the tree, after its form is
            // closed.
            if (disposing)
            {
                p_timer.Dispose();
                b_w.Dispose();
                b_wt.Dispose();
                b_wt2.Dispose();
                b_b.Dispose();
                p_wt.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
