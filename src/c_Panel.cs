/*
 * Panel that paints, as its background, the part of an assigned image lying under it once the
 * image is stretched over the top-level window's client area less 24 pixels at top and bottom, so
 * several such controls show one continuous picture. OnPaintBackground rebuilds that area and the
 * control's offset on every paint, and reports any exception in a message box instead of passing
 * it on.
 */
using System;

using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

using System.ComponentModel;

namespace autopilot_control_panel
{
    class c_Panel : Panel
    {
        public Rectangle background_image_rect;
        Image background_image = null;
        /// <summary>
        /// Kept in its own field and never handed to the base Panel; since base background painting
        /// is not called, a null image leaves the background undrawn.
        /// </summary>
        [Browsable(true)]
        public override Image BackgroundImage
        {
            get { return background_image;  }
            set { background_image = value; }
        }

        public c_Panel()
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
            try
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
            
                // Add up the Location of this control and of each ancestor below the top-level
                // one, giving its offset inside the top-level client area.
                aaa = i.Location;
                while (i.Parent.Parent != null)
                {
                    aaa.Offset(i.Parent.Location);

                    i = i.Parent;
                }
            
                pevent.Graphics.InterpolationMode = InterpolationMode.NearestNeighbor;
                if (background_image != null)
                {
                    // With a 256x1024 image over a 1280x800 area the scales are 0.2 and 1.28, so a
                    // 200x50 control at (100,124) samples 40x64 pixels from (20,128).
                    float image_x_scale = ((float)background_image.Width) / background_image_rect.Width;
                    float image_y_scale = ((float)background_image.Height) / background_image_rect.Height;
                    float source_x = (aaa.X - background_image_rect.Left) * image_x_scale;
                    float source_y = (aaa.Y - background_image_rect.Top) * image_y_scale;
                    float width = this.Width * image_x_scale;
                    float height = this.Height * image_y_scale;
                    // A top-level client 48 pixels high or less gives an infinite or negative
                    // vertical scale, which fails here, so nothing is drawn.
                    if (width > 0 && height > 0 && width < 10000 && height < 10000)
                    {
                        pevent.Graphics.DrawImage(background_image, this.ClientRectangle, source_x, source_y,
                            width, height, GraphicsUnit.Pixel);
                    }
                }
            }
            catch (Exception eee)
            {
                MessageBox.Show("exception in c_panel OnPaintBackground\n" + eee.Message.ToString() + eee.Source.ToString() + eee.StackTrace.ToString(), "!");
            }
        }
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
        }
    }
}
