/*
 * Tree view whose background is the part of an assigned image under it, stretched over the
 * top-level client area minus 24 pixels at top and bottom and sampled bilinearly, and whose
 * OnPaint draws that background before the node texts.
 */
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

using System.ComponentModel;

/// <summary>
/// Tree view variant that draws its visible nodes' texts over the gradient slice.
/// </summary>
class c_TreeView2 : TreeView
{
    public Rectangle background_image_rect;
    Image background_image = null;
    /// <summary>
    /// Declared without override, so code holding this control as a TreeView or Control gets the
    /// inherited property rather than the field painted here.
    /// </summary>
    [Browsable(true)]
    public Image BackgroundImage
    {
        get { return background_image; }
        set { background_image = value; }
    }

    public c_TreeView2()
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

        // Offset inside the top-level client area: this control's Location plus that of each
        // ancestor below the top-level one.
        aaa = i.Location;
        while (i.Parent.Parent != null)
        {
            aaa.Offset(i.Parent.Location);

            i = i.Parent;
        }

        pevent.Graphics.InterpolationMode = InterpolationMode.Bilinear;
        if (background_image != null)
        {
            // Map the control's area into image pixels; a 512x800 image over a 1024x800 area
            // halves widths, so a 300-wide tree at X 200 samples 150 pixels from x 100.
            float image_x_scale = ((float)background_image.Width) / background_image_rect.Width;
            float image_y_scale = ((float)background_image.Height) / background_image_rect.Height;
            float source_x = (aaa.X - background_image_rect.Left) * image_x_scale;
            float source_y = (aaa.Y - background_image_rect.Top) * image_y_scale;
            float width = this.Width * image_x_scale;
            float height = this.Height * image_y_scale;
            if (width > 0 && height > 0 && width < 10000 && height < 10000)
            {
                pevent.Graphics.DrawImage(background_image, this.ClientRectangle, source_x, source_y,
                   width, height, GraphicsUnit.Pixel);
            }
        }
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        // Paints the gradient first so the node texts go on top of it. With UserPaint set the
        // native control draws no nodes, so the visible ones are drawn here.
        OnPaintBackground(e);
        // An empty tree has no TopNode and draws no text; each text goes at its node's Bounds
        // location, so indentation and scrolling follow the native layout.
        for (TreeNode n = TopNode; n != null; n = n.NextVisibleNode)
            TextRenderer.DrawText(e.Graphics, n.Text, Font, n.Bounds.Location, ForeColor);
        base.OnPaint(e);
    }
}
