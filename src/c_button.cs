/*
 * Button that draws its whole face itself: the part of an image from the project resources lying
 * under it in the top-level window, centred white text with an optional image on its left, and a
 * faint highlight across its top. On mouse entry a countdown starts that a 50 ms timer lowers,
 * repainting until it passes zero, and each paint spreads faint copies of the text by the square
 * of the count, so the glow shrinks into the text.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;

public class c_button : Button
{
    public Rectangle background_image_rect;
    
    Brush b_w = new SolidBrush(Color.White);
    Brush b_wt = new SolidBrush(Color.FromArgb(12, 255, 255, 255));
    Brush b_wt2 = new SolidBrush(Color.FromArgb(128, 255, 255, 255));
    Brush b_wtg = new SolidBrush(Color.FromArgb(24, 255, 255, 255));
    Brush b_btg = new SolidBrush(Color.FromArgb(16, 0, 0, 0));
    System.Windows.Forms.Timer p_timer;
    /// <summary>
    /// Glow countdown: set to 20 on mouse entry and lowered once per tick, so the glow lasts about
    /// one second.
    /// </summary>
    long p_timer_ticks = 0;
    void p_timer_Tick(object sender, EventArgs e)
    {
        p_timer_ticks--;
        // Repaints for counts 19 down to 0; after that the count keeps falling but no repaint is
        // asked for.
        if (p_timer_ticks >= 0)
        {
            this.Invalidate();
        }
    }

    Image background_image = autopilot_control_panel.Properties.Resources.gradient_background_blue_dark;
    public c_button()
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

    protected override void OnPaint(PaintEventArgs pevent)
    {
        Pen p_border_pen = new Pen(Color.White, 3f);
        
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

        // Add each ancestor's Location below the top-level one, giving the button's offset in the
        // top-level client area that the image is stretched over.
        aaa = i.Location;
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
                if (width > 0 && height > 0 && width < 10000 && height < 10000)
                {
                     pevent.Graphics.DrawImage(background_image, this.ClientRectangle, source_x, source_y,
                        width, height, GraphicsUnit.Pixel);
                }
            }

        StringFormat string_format = new StringFormat();
        string_format.Alignment = StringAlignment.Center;
        string_format.LineAlignment = StringAlignment.Center;

        pevent.Graphics.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;
        // With an Image the text centre moves right by half its width: a 100-wide button with a
        // 24-wide image centres text at x 62.
        float x_origin = this.Width / 2f;
        float y_origin = this.Height / 2f;
        if (this.Image != null)
        {
            x_origin += this.Image.Width / 2f;
        }
        if (this.Enabled)
        {
            pevent.Graphics.DrawString(this.Text, this.Font, b_w, x_origin, y_origin, string_format); //No anti aliasing
            pevent.Graphics.DrawString(this.Text, this.Font, b_w, x_origin+0.1f, y_origin, string_format); //slight blur
            if (p_timer_ticks > 0)
            {
                // Spread per step is the count squared over 500: 20 gives 0.8 pixels, 10 gives
                // 0.2; offsets -2 to 3 across and -2 to 2 down make 30 faint copies.
                float timer_factor = p_timer_ticks * p_timer_ticks / 500f;
                for (int j = -2; j < 4; j++)
                {
                    for (int k = -2; k < 3; k++)
                    {
                        pevent.Graphics.DrawString(this.Text, this.Font, b_wt,
                            x_origin + j * timer_factor, y_origin + k * timer_factor, string_format);
                    }
                }
            }
            if (this.Image != null)
            {
                // The image gets equal left and top margins of half the height difference: height
                // 40 and image 24 place it at (8,8).
                pevent.Graphics.DrawImageUnscaled(this.Image, this.Height/2-this.Image.Height/2, this.Height/2-this.Image.Height/2);
            }
        }
        else
        {
            // Disabled buttons show only half-transparent text, with no image or glow.
            pevent.Graphics.DrawString(this.Text, this.Font, b_wt2, x_origin, y_origin, string_format);
        }
        pevent.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
        // The ellipse spans y -20 to 10, so only the top 10 pixels are lightened; across, it runs
        // from -1.5 widths to 40 past the right edge.
        pevent.Graphics.FillEllipse(b_wtg, -this.Width * 1.5f, -20f, this.Width * 2.5f + 40f, 30f);

        p_border_pen.Dispose();
        string_format.Dispose();
    }

    protected override void Dispose(bool disposing)
    {
        // The glow timer would otherwise keep ticking, and keep the button, after its form is
        // closed.
        if (disposing)
        {
            p_timer.Dispose();
            background_image.Dispose();
        }
        base.Dispose(disposing);
    }
    protected override void OnMouseEnter(EventArgs e)
    {
        // Entering again mid-fade restarts the glow at full spread.
        p_timer_ticks = 20;
        base.OnMouseEnter(e);
    }
}
