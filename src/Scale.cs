/*
 * Draws one cockpit-style instrument onto a GDI+ Graphics: vertical bars, ring dials for heading,
 * bearing, roll and pitch, an arc gauge, an animated decorative ring, or a projected 3D
 * orientation figure, chosen by scale_type. A caller sets limits, strings, readings, position and
 * radius through the Set methods, binds a Graphics and a rectangle with one of the Assign methods,
 * then calls Draw, which checks the rectangle and dispatches to one private drawing routine. The
 * routines share the inset rectangle r, the Graphics g, the reading fields, and the pens, brushes
 * and fonts each instance builds once. PaintBackground stands apart and copies a slice of a
 * background image into a Graphics it is given.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;

namespace autopilot_control_panel {
    /// <summary>
    /// Holds the settings and current readings of one instrument. Every drawing routine reads g and
    /// r, so an Assign method must have run before Draw does anything; until then r is empty and
    /// Draw returns without drawing.
    /// </summary>
    public class Scale {
        /// <summary>
        /// Drawing area after Assign's insets; every routine positions its output relative to it,
        /// with y growing downward as in GDI+.
        /// </summary>
        private Rectangle r;
        /// <summary>
        /// Graphics the private routines draw on. Only the Assign methods set it, and this class
        /// never disposes it.
        /// </summary>
        private Graphics g;
        private static Font scale_font = new Font(FontFamily.GenericSansSerif, 8, FontStyle.Regular);
        /// <summary>
        /// Value range for the bars and the gauge. max starts at 1, so max - min is 1 before
        /// SetLimits is called. DrawSimpleScale and DrawGauge divide by max - min with no guard, so
        /// min must differ from max for them.
        /// </summary>
        private float min;
        private float max = 1;
        /// <summary>
        /// Upper band limits used by DrawPPMScale and DrawGauge, set through SetHardMinmax and
        /// SetSoftMinmax; the matching lower limits are declared further down.
        /// </summary>
        private float hard_max = 1;
        private float soft_max = 1;
        /// <summary>
        /// Horizontal centre of the instrument as a fraction of r.Width, so 0.5 puts a bar or dial
        /// in the middle of r.
        /// </summary>
        private float d_position = 0;
        /// <summary>
        /// Dial radius as a fraction of r.Width. The round routines take the smaller of this and
        /// d_position, then cap the result at half of r.Height.
        /// </summary>
        private float d_radius = 1;
        /// <summary>
        /// The readings start at -10000. With ordinary limits this fails the range checks in
        /// DrawPPMScale, so those markers stay undrawn until a value is set. What each reading
        /// means depends on scale_type, as the Set methods below describe.
        /// </summary>
        private float d_value = -10000;
        private float d_value2 = -10000;
        private float d_value3 = -10000;
        private float d_mid = -10000;
        /// <summary>
        /// Label drawn beside the bars, under the gauge reading and beside the orientation figure.
        /// minString and maxString are drawn at the bottom and top ends of a bar.
        /// </summary>
        private string nameString = "Name";
        private string minString = " ";
        private string maxString = " ";

        /// <summary>
        /// Fixed pens shared by the routines; the alpha byte in the four-argument FromArgb calls is
        /// what makes the _t variants translucent.
        /// </summary>
        private Pen redpen = new Pen(Color.Red);
        private Pen whitepen = new Pen(Color.FromArgb(255, 255, 255, 255), 2);
        private Pen whitepen_t = new Pen(Color.FromArgb(160, 255, 255, 255), 2);
        private Pen whitepen_w_t = new Pen(Color.FromArgb(92, 255, 255, 255), 4);
        private Pen bluepen = new Pen(Color.Blue);
        private Pen blackpen = new Pen(Color.Black);
        private Pen darkgraypen = new Pen(Color.FromArgb(128, 128, 128), 3);

        /// <summary>
        /// Solid brushes for bands, markers, faces and text. Names ending in _t and _tt carry lower
        /// alpha; whitebrush_t text, for example, is drawn at 92 of 255.
        /// </summary>
        private SolidBrush amberbrush = new SolidBrush(Color.FromArgb(255, 192, 0));
        private SolidBrush darkamberbrush = new SolidBrush(Color.FromArgb(192, 96, 0));
        private SolidBrush bluebrush = new SolidBrush(Color.FromArgb(0, 128, 255));
        private SolidBrush darkbluebrush = new SolidBrush(Color.FromArgb(0, 96, 192));
        private SolidBrush lightbluebrush = new SolidBrush(Color.FromArgb(255, 0, 255, 255));
        private SolidBrush greenbrush = new SolidBrush(Color.FromArgb(0, 255, 0));
        private SolidBrush darkgreenbrush = new SolidBrush(Color.FromArgb(0, 192, 0));
        private SolidBrush graybrush = new SolidBrush(Color.FromArgb(160, 160, 160));
        private SolidBrush darkgraybrush = new SolidBrush(Color.FromArgb(128, 128, 128));
        private SolidBrush blackbrush = new SolidBrush(Color.FromArgb(0, 0, 0));
        private SolidBrush whitebrush = new SolidBrush(Color.FromArgb(255, 255, 255));
        private SolidBrush whitebrush_t = new SolidBrush(Color.FromArgb(92, 255, 255, 255));
        private SolidBrush whitebrush_tt = new SolidBrush(Color.FromArgb(16, 255, 255, 255));
        private SolidBrush amberbrush_t = new SolidBrush(Color.FromArgb(192, 255, 128, 0));
        private SolidBrush amberbrush_tt = new SolidBrush(Color.FromArgb(128, 255, 128, 0));
        private SolidBrush greenbrush_t = new SolidBrush(Color.FromArgb(128, 0, 255, 0));
        private SolidBrush greenbrush_tt = new SolidBrush(Color.FromArgb(64, 0, 255, 0));

        // colors:
        private static int white_gradient_low = 10;
        /// <summary>
        /// Alpha pairs for the vertical gradients that fill bars, rings and gauge bands.
        /// LinearGradientMode.Vertical puts the first colour at the top of r, so a bar's green
        /// fades from alpha 192 at r's top to 32 at its bottom, whatever the filled length.
        /// </summary>
        private static int white_gradient_high = 48;
        /// <summary>
        /// The ring pair is fainter than the bar pair and is used for the 10 px dial rings.
        /// </summary>
        private static int white_gradient_low_ring = 6;
        private static int white_gradient_high_ring = 24;
        private static int green_gradient_low = 32;
        private static int green_gradient_high = 192;
        private static int amber_gradient_low = 64;
        private static int amber_gradient_high = 128;

        /// <summary>
        /// Public, but only the constructor reads it. Assigning a new family later does not rebuild
        /// lcd_font, lcd_font_big or lcd_font_small.
        /// </summary>
        public FontFamily lcd_font_family;
        private Font lcd_font;
        private Font lcd_font_big;
        private Font lcd_font_small;
        /// <summary>
        /// Static, so every instance writes into the same three points just before each FillPolygon
        /// for an out-of-range arrow. Each use overwrites all three points first.
        /// </summary>
        private static PointF[] arrowpoints = new PointF[3];
        private bool draw_hard_minmax = false;
        private bool draw_soft_minmax = false;
        private float hard_min;
        private float soft_min;
        /// <summary>
        /// Selects the routine Draw calls; it starts as the simple bar.
        /// </summary>
        private scale_type_enum scale_type = scale_type_enum.scale_simple;

        /// <summary>
        /// Builds the three bold fonts once, at 12, 18 and 9 points. lcd_font is used for labels,
        /// lcd_font_big for the gauge reading and lcd_font_small for the gauge numbers.
        /// </summary>
        public Scale() {
            lcd_font_family = FontFamily.GenericSansSerif;
            lcd_font = new Font(lcd_font_family, 12, FontStyle.Bold);
            lcd_font_big = new Font(lcd_font_family, 18, FontStyle.Bold);
            lcd_font_small = new Font(lcd_font_family, 9, FontStyle.Bold);
        }

        // gives an instance of Scale a set of "cockpit like" proportions
        public void Assign(Graphics ig, Rectangle ir, int imx, int imy) {
            // Insets the given rectangle by 15 px on the left, imx on the right and imy at top and
            // bottom. For example, ir = (0, 0, 200, 300) with imx 10 and imy 20 gives r = (15, 20,
            // 175, 260). Insets larger than the rectangle leave a non-positive width or height,
            // and Draw then draws nothing.
            r = ir;
            r.X = ir.X + 15;
            r.Y = ir.Y + imy;
            r.Width = ir.Width - imx - 15;
            r.Height = ir.Height - (imy * 2);
            g = ig;
            // These quality settings are made on the caller's Graphics itself, so they stay in
            // force for anything else later drawn with it.
            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.InterpolationMode = InterpolationMode.HighQualityBilinear;
            g.TextRenderingHint = TextRenderingHint.AntiAlias;
            g.CompositingMode = CompositingMode.SourceOver;
            g.CompositingQuality = CompositingQuality.HighSpeed;
            g.PixelOffsetMode = PixelOffsetMode.Half;
        }

        /// <summary>
        /// Produces the same r and the same Graphics settings as Assign, statement for statement.
        /// </summary>
        public void Assign_without_text(Graphics ig, Rectangle ir, int imx, int imy) {
            r = ir;
            r.X = ir.X + 15;
            r.Y = ir.Y + imy;
            r.Width = ir.Width - imx - 15;
            r.Height = ir.Height - (imy * 2);
            g = ig;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.InterpolationMode = InterpolationMode.HighQualityBilinear;
            g.TextRenderingHint = TextRenderingHint.AntiAlias;
            g.CompositingMode = CompositingMode.SourceOver;
            g.CompositingQuality = CompositingQuality.HighSpeed;
            g.PixelOffsetMode = PixelOffsetMode.Half;
        }

        /// <summary>
        /// Also identical to Assign in both the rectangle it computes and the Graphics settings it
        /// applies.
        /// </summary>
        public void Assign_without_text_and_font(Graphics ig, Rectangle ir, int imx, int imy) {
            r = ir;
            r.X = ir.X + 15;
            r.Y = ir.Y + imy;
            r.Width = ir.Width - imx - 15;
            r.Height = ir.Height - (imy * 2);
            g = ig;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.InterpolationMode = InterpolationMode.HighQualityBilinear;
            g.TextRenderingHint = TextRenderingHint.AntiAlias;
            g.CompositingMode = CompositingMode.SourceOver;
            g.CompositingQuality = CompositingQuality.HighSpeed;
            g.PixelOffsetMode = PixelOffsetMode.Half;
        }

        /// <summary>
        /// Copies the part of im that lies under the control rectangle cr into gr, treating im as
        /// stretched over background_image_rect. It uses neither r nor g, so it works before any
        /// Assign.
        /// </summary>
        public void PaintBackground(Image im, Rectangle cr, Rectangle background_image_rect, Graphics gr) {
            float ratio_x, ratio_y;
            Point cp = cr.Location;
            InterpolationMode imode;
            imode = gr.InterpolationMode;
            // NearestNeighbor applies only to this copy; the caller's interpolation mode is saved
            // above and restored at the end. The CompositingQuality and PixelOffsetMode set here
            // are left in place on gr.
            gr.InterpolationMode = InterpolationMode.NearestNeighbor;
            gr.CompositingQuality = CompositingQuality.HighSpeed;
            gr.PixelOffsetMode = PixelOffsetMode.Half;
            // The destination starts at (0, 0) with cr's size, so the slice lands at gr's origin
            // whatever cr's position is.
            Rectangle dr = new Rectangle(0, 0, cr.Width, cr.Height);
            if (im != null) {
                // The ratios turn screen pixels into image pixels. A 1000 x 500 image stretched
                // over a 500 x 250 background rectangle at (0, 0) gives ratios of 2 and 2. A
                // control at (100, 50) sized 80 x 40 then copies the source block (200, 100, 160,
                // 80).
                ratio_x = (float)im.Width / (float)background_image_rect.Width;
                ratio_y = (float)im.Height / (float)background_image_rect.Height;
                float imx, imy, imheight, imwidth;
                imx = ((float)cp.X - background_image_rect.Left) * ratio_x;
                imy = ((float)cp.Y - background_image_rect.Top) * ratio_y;
                imwidth = ((float)dr.Width) * ratio_x;
                imheight = ((float)dr.Height) * ratio_y;
                // Skips the copy when the source size is not positive or reaches 10000. A
                // zero-width background rectangle makes a ratio infinite, and a zero-size control
                // then gives NaN; either result fails these tests, so nothing is drawn.
                if (imwidth > 0 && imheight > 0 && imwidth < 10000 && imheight < 10000) {
                    gr.DrawImage(im, dr, imx, imy, imwidth, imheight, GraphicsUnit.Pixel);
                }
            }
            gr.InterpolationMode = imode;
        }

        /// <summary>
        /// Nothing checks that imin is below imax. DrawSimpleScale maps imin to the bottom and imax
        /// to the top of the bar, and DrawGauge maps them to the lower-left and right ends of its
        /// arc.
        /// </summary>
        public void SetLimits(float imin, float imax) {
            min = imin;
            max = imax;
        }

        public void SetNameString(string sname) {
            nameString = sname;
        }

        public void SetMinString(string svalue) {
            minString = svalue;
        }

        public void SetMaxString(string svalue) {
            maxString = svalue;
        }

        /// <summary>
        /// Only stores the two flags.
        /// </summary>
        public void SetMinmaxDrawing(bool ihard, bool isoft) {
            draw_hard_minmax = ihard;
            draw_soft_minmax = isoft;
        }

        /// <summary>
        /// hard_min to hard_max is the green band of the PPM bar; on the gauge it bounds the ticks
        /// that are not amber.
        /// </summary>
        public void SetHardMinmax(float imin, float imax) {
            hard_min = imin;
            hard_max = imax;
        }

        /// <summary>
        /// soft_min to soft_max bounds the amber margins outside the hard band. Beyond them the PPM
        /// bar is white, and gauge ticks keep only their faint base colour.
        /// </summary>
        public void SetSoftMinmax(float imin, float imax) {
            soft_min = imin;
            soft_max = imax;
        }

        /// <summary>
        /// Draws a 10 px wide vertical bar centred at x = r.X + r.Width * xposition. The part below
        /// the value is green and the part above is white, with a value tick. The name is drawn on
        /// the left at the bottom, maxString at the top right and minString at the bottom right.
        /// </summary>
        private void DrawSimpleScale(float xposition, float value) {
            float x, y;
            StringFormat sf = new StringFormat();
            sf.Alignment = StringAlignment.Far;
            // Far alignment with a point makes the name end at that x, which is 5 px left of the
            // bar's centre, so the name sits outside the bar on its left.
            g.DrawString(nameString, lcd_font, whitebrush_t, r.Width * xposition + r.X - 5, r.Y + r.Height - lcd_font.GetHeight() + 4, sf);
            // Maps value linearly, with min at r.Bottom and max at r.Y. With r.Y 20, r.Height 260,
            // min 0 and max 100, a value of 25 gives 280 - 25 * 260 / 100 = 215. The clamp keeps
            // out-of-range values at the ends, where the arrows below mark them.
            float curoffset = r.Bottom - (value - min) * r.Height / (max - min);
            if (curoffset < r.Y) {
                curoffset = r.Y;
            }
            if (curoffset > r.Bottom) {
                curoffset = r.Bottom;
            }
            x = r.Width * xposition + r.X;
            // The gradients span all of r, not just the filled part, so a pixel's alpha depends
            // only on its height within r.
            LinearGradientBrush lgb1 = new LinearGradientBrush(r, Color.FromArgb(white_gradient_high, 255, 255, 255), Color.FromArgb(white_gradient_low, 255, 255, 255), LinearGradientMode.Vertical);
            LinearGradientBrush lgb2 = new LinearGradientBrush(r, Color.FromArgb(green_gradient_high, 0, 255, 0), Color.FromArgb(green_gradient_low, 0, 255, 0), LinearGradientMode.Vertical);
            // The white part runs from r.Y down to curoffset and the green part from there to
            // r.Bottom. A value at either limit leaves one of them with zero height.
            g.FillRectangle(lgb1, x - 5, (float)r.Y, 10, curoffset - r.Y);
            g.FillRectangle(lgb2, x - 5, curoffset, 10, r.Bottom - curoffset);
            g.DrawString(maxString, lcd_font, whitebrush, r.Width * xposition + r.X + 6, r.Top - 2);
            g.DrawString(minString, lcd_font, whitebrush_t, r.Width * xposition + r.X + 6, r.Bottom - lcd_font.GetHeight() + 4);
            // Above max, the clamped bar is fully green and a 12 px wide white triangle points up
            // from 2 px above r. Below min, a mirrored triangle points down from 2 px under
            // r.Bottom.
            if (value > max) {
                y = r.Y - 2;
                x = r.Width * xposition + r.X;
                arrowpoints[0].X = x - 6;
                arrowpoints[0].Y = y;
                arrowpoints[1].X = x;
                arrowpoints[1].Y = y - 6;
                arrowpoints[2].X = x + 6;
                arrowpoints[2].Y = y;
                g.FillPolygon(whitebrush, arrowpoints);
            }
            if (value < min) {
                y = r.Bottom + 2;
                x = r.Width * xposition + r.X;
                arrowpoints[0].X = x - 6;
                arrowpoints[0].Y = y;
                arrowpoints[1].X = x;
                arrowpoints[1].Y = y + 6;
                arrowpoints[2].X = x + 6;
                arrowpoints[2].Y = y;
                g.FillPolygon(whitebrush, arrowpoints);
            }
            // The 3 px value tick is centred on curoffset and drawn only in range. A value exactly
            // at min or max therefore gets the tick and no arrow.
            if (value <= max && value >= min) {
                g.FillRectangle(whitebrush, x - 5, curoffset - 1, 10, 3);
            }
            // The gradient brushes and the StringFormat are created on every call and released
            // here.
            lgb1.Dispose();
            lgb2.Dispose();
            sf.Dispose();
        }

        /// <summary>
        /// Draws the same 10 px bar as DrawSimpleScale, coloured by band rather than by value. From
        /// the top, the bands are white above soft_max, amber down to hard_max, green down to
        /// hard_min, amber down to soft_min, and white below. Limit ticks, a green midpoint tick, a
        /// translucent d_value2 tick, the value tick and a small d_value3 square go on top,
        /// followed by the max and min strings.
        /// </summary>
        private void DrawPPMScale(float xposition, float value) {
            float x, y;
            StringFormat sf = new StringFormat();
            sf.Alignment = StringAlignment.Far;
            g.DrawString(nameString, lcd_font, whitebrush_t, r.Width * xposition + r.X - 5, r.Y + r.Height - lcd_font.GetHeight() + 4, sf);
            // The 0.001 added to max - min keeps every offset finite when the limits are equal.
            // With min 0, max 100 and a 260 px bar, it moves max only about 0.003 px below r.Y.
            float curoffset = r.Bottom - (value - min) * r.Height / (max - min + 0.001f);
            float curoffset2 = r.Bottom - (d_value2 - min) * r.Height / (max - min + 0.001f);
            float curoffset3 = r.Bottom - (d_value3 - min) * r.Height / (max - min + 0.001f);
            float mid_offset = r.Bottom - (d_mid - min) * r.Height / (max - min + 0.001f);
            // Unlike curoffset in DrawSimpleScale, none of these offsets is clamped, so band edges
            // outside min..max fall beyond r's top or bottom.
            float hard_max_offset = r.Bottom - (hard_max - min) * r.Height / (max - min + 0.001f);
            float hard_min_offset = r.Bottom - (hard_min - min) * r.Height / (max - min + 0.001f);
            float soft_max_offset = r.Bottom - (soft_max - min) * r.Height / (max - min + 0.001f);
            float soft_min_offset = r.Bottom - (soft_min - min) * r.Height / (max - min + 0.001f);
            x = r.Width * xposition + r.X;
            LinearGradientBrush whitebrush_gradient = new LinearGradientBrush(r, Color.FromArgb(white_gradient_high, 255, 255, 255), Color.FromArgb(white_gradient_low, 255, 255, 255), LinearGradientMode.Vertical);
            LinearGradientBrush greenbrush_gradient = new LinearGradientBrush(r, Color.FromArgb(green_gradient_high, 0, 255, 0), Color.FromArgb(green_gradient_low, 0, 255, 0), LinearGradientMode.Vertical);
            // The amber gradient reuses the green alpha pair, so it fades from 192 to 32 just as
            // the green band does.
            LinearGradientBrush amberbrush_gradient = new LinearGradientBrush(r, Color.FromArgb(green_gradient_high, 255, 195, 0), Color.FromArgb(green_gradient_low, 255, 192, 0), LinearGradientMode.Vertical);
            // The bands stack top to bottom at soft_max, hard_max, hard_min and soft_min, so they
            // join without gaps only when min <= soft_min <= hard_min <= hard_max <= soft_max <=
            // max. Math.Min caps the top white band at r.Height when soft_max lies below min.
            g.FillRectangle(whitebrush_gradient, x - 5, (float)r.Y, 10, (float)Math.Min(soft_max_offset - r.Y, r.Height));
            g.FillRectangle(amberbrush_gradient, x - 5, soft_max_offset, 10, hard_max_offset - soft_max_offset);
            g.FillRectangle(greenbrush_gradient, x - 5, hard_max_offset, 10, hard_min_offset - hard_max_offset);
            g.FillRectangle(amberbrush_gradient, x - 5, hard_min_offset, 10, soft_min_offset - hard_min_offset);
            g.FillRectangle(whitebrush_gradient, x - 5, soft_min_offset, 10, r.Bottom - soft_min_offset);
            // Limit ticks are drawn only strictly between min and max, each 3 px tall in its
            // band's colour; hard_min uses the darker green and soft_min the darker amber.
            if (hard_min < max && hard_min > min) {
                g.FillRectangle(darkgreenbrush, x - 5, hard_min_offset - 1, 10, 3);
            }
            if (hard_max < max && hard_max > min) {
                g.FillRectangle(greenbrush, x - 5, hard_max_offset - 1, 10, 3);
            }
            if (soft_min < max && soft_min > min) {
                g.FillRectangle(darkamberbrush, x - 5, soft_min_offset - 1, 10, 3);
            }
            if (soft_max < max && soft_max > min) {
                g.FillRectangle(amberbrush, x - 5, soft_max_offset - 1, 10, 3);
            }
            // Out-of-range values get the same arrows as in DrawSimpleScale. The value tick here
            // is not clamped, so it is skipped rather than pinned to an end.
            if (value > max) {
                y = r.Y - 2;
                x = r.Width * xposition + r.X;
                arrowpoints[0].X = x - 6;
                arrowpoints[0].Y = y;
                arrowpoints[1].X = x;
                arrowpoints[1].Y = y - 6;
                arrowpoints[2].X = x + 6;
                arrowpoints[2].Y = y;
                g.FillPolygon(whitebrush, arrowpoints);
            }
            if (value < min) {
                y = r.Bottom + 2;
                x = r.Width * xposition + r.X;
                arrowpoints[0].X = x - 6;
                arrowpoints[0].Y = y;
                arrowpoints[1].X = x;
                arrowpoints[1].Y = y + 6;
                arrowpoints[2].X = x + 6;
                arrowpoints[2].Y = y;
                g.FillPolygon(whitebrush, arrowpoints);
            }
            // These range checks are what hide d_mid, d_value2 and d_value3 while they still hold
            // -10000.
            if (d_mid <= max && d_mid >= min) {
                g.FillRectangle(greenbrush, x - 5, mid_offset - 1, 10, 3);
            }
            // The d_value2 tick starts at its offset instead of one pixel above it, so for equal
            // values it sits 1 px lower than the value tick.
            if (d_value2 <= max && d_value2 >= min) {
                g.FillRectangle(whitebrush_t, x - 5, curoffset2, 10, 3);
            }
            // The value tick is drawn after the midpoint and d_value2 ticks, so it covers them
            // where they coincide.
            if (value <= max && value >= min) {
                g.FillRectangle(whitebrush, x - 5, curoffset - 1, 10, 3);
            }
            // d_value3 is a 3 x 3 square from x + 10 to x + 13, beside the bar, which spans x - 5
            // to x + 5.
            if (d_value3 <= max && d_value3 >= min) {
                g.FillRectangle(whitebrush, x + 10, curoffset3 - 1, 3, 3);
            }
            g.DrawString(maxString, lcd_font, whitebrush, r.Width * xposition + r.X + 6, r.Top - 2);
            g.DrawString(minString, lcd_font, whitebrush_t, r.Width * xposition + r.X + 6, r.Bottom - lcd_font.GetHeight() + 4);
        }

        /// <summary>
        /// Draws a heading dial in several layers: a faint 10 px ring, then a green arc running
        /// clockwise from the top to the heading, then 24 ticks and a needle across the ring.
        /// Inside the ring come a bitmap turned to the heading, the heading in whole degrees and
        /// the N, E, S and W labels. angle is in radians, measured clockwise from up.
        /// </summary>
        private void DrawCompass(float xposition, float rd, float angle) {
            int i;
            float x, y, xfrom, xto, yfrom, yto;
            // Taking the smaller of xposition and rd keeps the circle to the right of r.X, because
            // the centre lies r.Width * xposition in from it; the cap at half of r.Height keeps it
            // inside vertically. With r.Width 200, xposition 0.5 and rd 0.4, im is 80; if r.Height
            // is 120 it drops to 60.
            float im = r.Width * Math.Min(xposition, rd);
            if (im * 2 > r.Height) {
                im = r.Height * 0.5f;
            }
            // A negative heading is wrapped once into 0..2π, so -π/2 is shown as 270 and its arc
            // sweeps three quarters of the ring. A value below -2π is still negative after the one
            // addition.
            if (angle < 0) {
                angle += (float)(Math.PI * 2f);
            }
            x = r.Width * xposition + r.X;
            y = r.Height * 0.5f + r.Y;

            // The ring is the outer disc minus a disc inset 10 px on each side; the same inner
            // path also trims the green arc into a band.
            GraphicsPath gp_in = new GraphicsPath();
            GraphicsPath gp_out = new GraphicsPath();
            gp_in.AddPie(x - im + 10, y - im + 10, im * 2 - 20, im * 2 - 20, 0, 360);
            gp_out.AddPie(x - im, y - im, im * 2, im * 2, 0, 360);
            Region reg = new Region(gp_out);
            reg.Exclude(gp_in);
            LinearGradientBrush whitebrush_gradient_ring = new LinearGradientBrush(r, Color.FromArgb(white_gradient_high_ring, 255, 255, 255), Color.FromArgb(white_gradient_low_ring, 255, 255, 255), LinearGradientMode.Vertical);
            LinearGradientBrush greenbrush_gradient = new LinearGradientBrush(r, Color.FromArgb(green_gradient_high, 0, 255, 0), Color.FromArgb(green_gradient_low, 0, 255, 0), LinearGradientMode.Vertical);
            LinearGradientBrush amberbrush_gradient = new LinearGradientBrush(r, Color.FromArgb(amber_gradient_high, 255, 128, 0), Color.FromArgb(amber_gradient_low, 255, 128, 0), LinearGradientMode.Vertical);
            g.FillRegion(whitebrush_gradient_ring, reg);
            gp_out.Reset();
            // GDI+ pie angles are in degrees, clockwise from the positive x axis. A start of -90
            // is therefore the top, and a heading of π/2 sweeps 90 degrees to the right.
            gp_out.AddPie(x - im, y - im, im * 2, im * 2, -90, (float)angle * 180 / (float)Math.PI);
            Region reg2 = new Region(gp_out);
            reg2.Exclude(gp_in);
            g.FillRegion(greenbrush_gradient, reg2);

            int iangles = 24;
            // Rounds down to a multiple of 8, so the 24 ticks stay 15 degrees apart. i * 8 % 24 is
            // 0 for every third tick, which gives 8 long ticks at 45 degree steps reaching 10 px
            // outside the ring.
            iangles = iangles - iangles % 8;
            float ang_step = (float)(Math.PI * 2f) / iangles;
            float julpik, julpik2;
            for (i = 0; i < iangles; i++) {
                julpik = -10;
                julpik2 = 0;
                if (((i * 8) % iangles) == 0) {
                    julpik2 = 10;
                }
                x = r.Width * xposition + r.X;
                y = r.Height * 0.5f + r.Y;
                // Tick angles follow the heading's convention: x grows with the sine and y shrinks
                // with the cosine, so i = 0 points straight up and the angles run clockwise.
                xfrom = x + (im + julpik) * (float)Math.Sin(i * ang_step);
                xto = x + (im + julpik2) * (float)Math.Sin(i * ang_step);
                yfrom = y - (im + julpik) * (float)Math.Cos(i * ang_step);
                yto = y - (im + julpik2) * (float)Math.Cos(i * ang_step);
                g.DrawLine(whitepen_t, xfrom, yfrom, xto, yto);
            }
            x = r.Width * xposition + r.X;
            y = r.Height * 0.5f + r.Y;
            // The needle spans the ring's width, from im - 10 to im, along the heading.
            xfrom = x + (im + -10) * (float)Math.Sin(angle);
            xto = x + (im + 0) * (float)Math.Sin(angle);
            yfrom = y - (im + -10) * (float)Math.Cos(angle);
            yto = y - (im + 0) * (float)Math.Cos(angle);
            g.DrawLine(whitepen, xfrom, yfrom, xto, yto);

            // Each read of the resource makes a new bitmap, so it is read once and released after
            // drawing.
            Bitmap plane = Properties.Resources.pakfa_top_big_transparent;
            int imsrc_w = plane.Width;
            int imsrc_h = plane.Height;
            // DrawImage with three points maps the bitmap's upper-left, upper-right and lower-left
            // corners. Placing them on a circle at imangle = atan(height / width) either side of
            // the line across the heading keeps the bitmap's proportions; at heading 0 it is drawn
            // upright, and it turns clockwise with the heading.
            float imratio = (float)imsrc_h / (float)imsrc_w;
            float imangle = (float)Math.Atan(imratio);
            PointF[] pt = new PointF[3];
            // The bitmap and the labels use 85 % of the ring radius, and the corners sit 12 px
            // further in; for im 60 that puts them 51 - 12 = 39 px from the centre.
            im *= 0.85f;
            pt[1].X = x - (im - 12) * (float)Math.Sin(angle - imangle - (Math.PI * 0.5f));
            pt[1].Y = y + (im - 12) * (float)Math.Cos(angle - imangle - (Math.PI * 0.5f));
            pt[0].X = x + (im - 12) * (float)Math.Sin(angle + imangle - (Math.PI * 0.5f));
            pt[0].Y = y - (im - 12) * (float)Math.Cos(angle + imangle - (Math.PI * 0.5f));
            pt[2].X = x + (im - 12) * (float)Math.Sin(angle - imangle - (Math.PI * 0.5f));
            pt[2].Y = y - (im - 12) * (float)Math.Cos(angle - imangle - (Math.PI * 0.5f));
            g.DrawImage(plane, pt);
            plane.Dispose();

            // pt[1] is reused as the text anchor once DrawImage has consumed the corners. It lies
            // on the heading line, 39 px out in the example.
            pt[1].X = x + (im - 12) * (float)Math.Sin(angle);
            pt[1].Y = y - (im - 12) * (float)Math.Cos(angle);
            StringFormat sf = new StringFormat();
            sf.Alignment = StringAlignment.Center;
            sf.LineAlignment = StringAlignment.Center;
            g.DrawString((angle * 180 / (float)Math.PI).ToString("F0"), lcd_font, whitebrush, pt[1], sf);
            // The letters sit 4 px inside the reduced radius, at the quarter points of the
            // clockwise-from-up convention.
            g.DrawString("N", lcd_font, whitebrush_t, x, y - im + 4, sf);
            g.DrawString("E", lcd_font, whitebrush_t, x + im - 4, y, sf);
            g.DrawString("S", lcd_font, whitebrush_t, x, y + im - 4, sf);
            g.DrawString("W", lcd_font, whitebrush_t, x - im + 4, y, sf);
            // Paths, regions and gradient brushes are created on every call and released here.
            gp_in.Dispose();
            gp_out.Dispose();
            reg.Dispose();
            reg2.Dispose();
            whitebrush_gradient_ring.Dispose();
            greenbrush_gradient.Dispose();
            amberbrush_gradient.Dispose();
        }

        /// <summary>
        /// Draws an animated ring of ticks whose pattern turns with time; Draw passes d_value2 as
        /// time, so changing it between repaints moves the pattern. The centre is set to (0.85 *
        /// r.Width, r.Height + 155), replacing the x and y arguments and without adding r.X or r.Y.
        /// It therefore lies below r, and only the ring's upper part can reach into r.
        /// </summary>
        private void DrawDecorativeScale(float x, float y, float radius, float angle, float time) {
            int i;
            float xfrom, xto, yfrom, yto;
            // The radius is 90 % of radius * r.Width, capped at 90 % of r.Height + 155. With
            // r.Width 300, r.Height 100 and radius 1, that is min(270, 229.5) = 229.5.
            float im = radius * r.Width * 0.9f;
            x = 0.85f * r.Width;
            y = r.Height + 155;
            if (im > ((r.Height + 210 - 55) * 0.9f)) {
                im = (r.Height + 210 - 55) * 0.9f;
            }
            // Allows about one tick per 13 px of circumference, rounded down to a multiple of 8.
            // For a radius of 229.5, 229.5 * 2π / 13 is 110.9, so 110 becomes 104 ticks. i * 8 %
            // 104 is 0 at every 13th tick, which gives 8 long ticks.
            int iangles = (int)(im * Math.PI * 2 / 13);
            iangles = iangles - iangles % 8;
            float ang_step = (float)(Math.PI * 2f) / iangles;
            for (i = 0; i < iangles; i++) {
                float julpik = -15;
                float julpik2 = 15;
                if (((i * 8) % iangles) == 0) {
                    julpik2 = 45;
                }
                // Intensity is -120 + 198 * cos of the tick's turned angle. It is positive only
                // where the cosine exceeds 120 / 198, within about 53 degrees either side of the
                // peak, and it peaks at alpha 78. Ticks outside that window are not drawn at all.
                int color_intensity = (int)(-120f + 198f * Math.Cos(i * ang_step + time + (float)Math.PI * 0.05f));
                if (color_intensity > 0) {
                    // Pens are created for each lit tick, because their alpha varies, and disposed
                    // at the end of the iteration.
                    Pen whiteweakpen = new Pen(Color.FromArgb(color_intensity / 4, 255, 255, 255), 6.2f);
                    Pen greenpen = new Pen(Color.FromArgb(color_intensity, 0, 255, 0), 6.2f);
                    xfrom = x + (im + julpik) * (float)Math.Sin(i * ang_step + time);
                    xto = x + (im + julpik2) * (float)Math.Sin(i * ang_step + time);
                    yfrom = y - (im + julpik) * (float)Math.Cos(i * ang_step + time);
                    yto = y - (im + julpik2) * (float)Math.Cos(i * ang_step + time);
                    // The sign of sin(angle + π/4) splits the lit window: ticks on one side are
                    // drawn green at full intensity, those on the other side white at a quarter of
                    // it.
                    if (Math.Sin((double)i * ang_step + time + 0.25 * Math.PI) < 0) {
                        g.DrawLine(greenpen, xfrom, yfrom, xto, yto);
                    } else {
                        g.DrawLine(whiteweakpen, xfrom, yfrom, xto, yto);
                    }
                    int c;
                    // c is below 200 only where |sin(angle + π/4)| is under 0.02, that is within
                    // about 1.15 degrees of the colour split. The tick there gets an extra white
                    // overlay whose alpha rises to 200 at the exact crossing.
                    c = (int)(10000f * Math.Abs(Math.Sin((double)i * ang_step + time + 0.25 * Math.PI)));
                    if (c < 200) {
                        Pen pen_fade = new Pen(Color.FromArgb((200 - c) / 1, 255, 255, 255), 6.2f);
                        g.DrawLine(pen_fade, xfrom, yfrom, xto, yto);
                        pen_fade.Dispose();
                    }
                    // A second overlay depends on time * 10 and one third of the tick angle, so it
                    // moves faster than the ring. When c is under 20 it adds white with alpha of
                    // up to 66, reached at c = 0.
                    c = (int)(200f * Math.Abs(Math.Sin(i * ang_step / 3f + time * 10f)));
                    if (c < 20) {
                        Pen pen_fade = new Pen(Color.FromArgb((200 - c * 10) / 3, 255, 255, 255), 6.2f);
                        g.DrawLine(pen_fade, xfrom, yfrom, xto, yto);
                        pen_fade.Dispose();
                    }
                    whiteweakpen.Dispose();
                    greenpen.Dispose();
                }
            }
        }

        /// <summary>
        /// Uses DrawCompass's ring, ticks and needle layout, but turns the other way. The green arc
        /// sweeps counterclockwise from the top and the needle points at -angle, so a positive
        /// angle shows on the left, beside the 90 label. Negative angles are not wrapped. The
        /// reading is printed in degrees with one decimal, and HOME is written on the needle line
        /// nearer the centre.
        /// </summary>
        private void DrawBearing(float xposition, float rd, float angle) {
            int i;
            float x, y, xfrom, xto, yfrom, yto;
            float im = r.Width * Math.Min(xposition, rd);
            if (im * 2 > r.Height) {
                im = r.Height * 0.5f;
            }
            x = r.Width * xposition + r.X;
            y = r.Height * 0.5f + r.Y;

            GraphicsPath gp_in = new GraphicsPath();
            GraphicsPath gp_out = new GraphicsPath();
            gp_in.AddPie(x - im + 10, y - im + 10, im * 2 - 20, im * 2 - 20, 0, 360);
            gp_out.AddPie(x - im, y - im, im * 2, im * 2, 0, 360);
            Region reg = new Region(gp_out);
            reg.Exclude(gp_in);
            LinearGradientBrush whitebrush_gradient_ring = new LinearGradientBrush(r, Color.FromArgb(white_gradient_high_ring, 255, 255, 255), Color.FromArgb(white_gradient_low_ring, 255, 255, 255), LinearGradientMode.Vertical);
            LinearGradientBrush greenbrush_gradient = new LinearGradientBrush(r, Color.FromArgb(green_gradient_high, 0, 255, 0), Color.FromArgb(green_gradient_low, 0, 255, 0), LinearGradientMode.Vertical);
            LinearGradientBrush amberbrush_gradient = new LinearGradientBrush(r, Color.FromArgb(amber_gradient_high, 255, 128, 0), Color.FromArgb(amber_gradient_low, 255, 128, 0), LinearGradientMode.Vertical);
            g.FillRegion(whitebrush_gradient_ring, reg);
            gp_out.Reset();
            // The sweep is -angle in degrees, so π/2 gives -90 degrees, running from the top to
            // the left-hand 90 label.
            gp_out.AddPie(x - im, y - im, im * 2, im * 2, -90, (float)-angle * 180 / (float)Math.PI);
            Region reg2 = new Region(gp_out);
            reg2.Exclude(gp_in);
            g.FillRegion(greenbrush_gradient, reg2);

            int iangles = 24;
            iangles = iangles - iangles % 8;
            float ang_step = (float)(Math.PI * 2f) / iangles;
            float julpik, julpik2;
            for (i = 0; i < iangles; i++) {
                julpik = -10;
                julpik2 = 0;
                if (((i * 8) % iangles) == 0) {
                    julpik2 = 10;
                }
                x = r.Width * xposition + r.X;
                y = r.Height * 0.5f + r.Y;
                xfrom = x + (im + julpik) * (float)Math.Sin(i * ang_step);
                xto = x + (im + julpik2) * (float)Math.Sin(i * ang_step);
                yfrom = y - (im + julpik) * (float)Math.Cos(i * ang_step);
                yto = y - (im + julpik2) * (float)Math.Cos(i * ang_step);
                g.DrawLine(whitepen_t, xfrom, yfrom, xto, yto);
            }
            x = r.Width * xposition + r.X;
            y = r.Height * 0.5f + r.Y;
            xfrom = x + (im + -10) * (float)Math.Sin(-angle);
            xto = x + (im + 0) * (float)Math.Sin(-angle);
            yfrom = y - (im + -10) * (float)Math.Cos(-angle);
            yto = y - (im + 0) * (float)Math.Cos(-angle);
            g.DrawLine(whitepen, xfrom, yfrom, xto, yto);

            PointF[] pt = new PointF[3];
            // At 85 % of the radius, the reading sits at im / 1.3 and HOME at im / 3.3 along the
            // needle; for im 60 that is about 39 px and 15 px from the centre.
            im *= 0.85f;
            pt[1].X = x + im / 1.3f * (float)Math.Sin(-angle);
            pt[1].Y = y - im / 1.3f * (float)Math.Cos(-angle);
            StringFormat sf = new StringFormat();
            sf.Alignment = StringAlignment.Center;
            sf.LineAlignment = StringAlignment.Center;
            g.DrawString((angle * 180 / (float)Math.PI).ToString("F1"), lcd_font, whitebrush, pt[1], sf);
            pt[1].X = x + im / 3.3f * (float)Math.Sin(-angle);
            pt[1].Y = y - im / 3.3f * (float)Math.Cos(-angle);
            g.DrawString("HOME", lcd_font, whitebrush_t, pt[1], sf);
            // The fixed labels use the reduced radius minus 10 px. The 0 label is moved a further
            // 5 px up and the 180 label a further 9 px down.
            im -= 10;
            g.DrawString("0", lcd_font, whitebrush_t, x, y - im - 5, sf);
            g.DrawString("-90", lcd_font, whitebrush_t, x + im, y, sf);
            g.DrawString("180", lcd_font, whitebrush_t, x, y + im + 9, sf);
            g.DrawString("90", lcd_font, whitebrush_t, x - im, y, sf);
        }

        /// <summary>
        /// Draws a roll dial: a faint ring, two arcs starting at the 3 and 9 o'clock points, 24
        /// ticks, and a level line whose two ends cross the ring at angle. A reading in degrees and
        /// a bitmap tilted with the line are drawn inside. angle is in radians and turns
        /// counterclockwise on screen when positive.
        /// </summary>
        private void DrawRoll(float xposition, float rd, float angle) {
            int i;
            float x, y, xfrom, xto, yfrom, yto;
            float im = r.Width * Math.Min(xposition, rd);
            if (im * 2 > r.Height) {
                im = r.Height * 0.5f;
            }
            x = r.Width * xposition + r.X;
            y = r.Height * 0.5f + r.Y;

            GraphicsPath gp_in = new GraphicsPath();
            GraphicsPath gp_out = new GraphicsPath();
            gp_in.AddPie(x - im + 10, y - im + 10, im * 2 - 20, im * 2 - 20, 0, 360);
            gp_out.AddPie(x - im, y - im, im * 2, im * 2, 0, 360);
            Region reg = new Region(gp_out);
            reg.Exclude(gp_in);
            LinearGradientBrush whitebrush_gradient_ring = new LinearGradientBrush(r, Color.FromArgb(white_gradient_high_ring, 255, 255, 255), Color.FromArgb(white_gradient_low_ring, 255, 255, 255), LinearGradientMode.Vertical);
            LinearGradientBrush greenbrush_gradient = new LinearGradientBrush(r, Color.FromArgb(green_gradient_high, 0, 255, 0), Color.FromArgb(green_gradient_low, 0, 255, 0), LinearGradientMode.Vertical);
            LinearGradientBrush amberbrush_gradient = new LinearGradientBrush(r, Color.FromArgb(amber_gradient_high, 255, 128, 0), Color.FromArgb(amber_gradient_low, 255, 128, 0), LinearGradientMode.Vertical);
            g.FillRegion(whitebrush_gradient_ring, reg);
            // Both branches draw the same two pies, starting at 0 and 180 degrees with a sweep of
            // -angle degrees; only the brushes swap. As a result, the end of the line that rises
            // always gets the green arc and the end that falls gets the amber one. With angle 0.5
            // rad the sweep is about -28.6 degrees: green runs above the right end, amber below
            // the left.
            if (angle < 0) {
                gp_out.Reset();
                gp_out.AddPie(x - im, y - im, im * 2, im * 2, 0, (float)-angle * 180 / (float)Math.PI);
                Region reg3 = new Region(gp_out);
                reg3.Exclude(gp_in);
                g.FillRegion(amberbrush_gradient, reg3);
                gp_out.Reset();
                gp_out.AddPie(x - im, y - im, im * 2, im * 2, 180, (float)-angle * 180 / (float)Math.PI);
                Region reg4 = new Region(gp_out);
                reg4.Exclude(gp_in);
                g.FillRegion(greenbrush_gradient, reg4);
            } else {
                gp_out.Reset();
                gp_out.AddPie(x - im, y - im, im * 2, im * 2, 180, (float)-angle * 180 / (float)Math.PI);
                Region reg3 = new Region(gp_out);
                reg3.Exclude(gp_in);
                g.FillRegion(amberbrush_gradient, reg3);
                gp_out.Reset();
                gp_out.AddPie(x - im, y - im, im * 2, im * 2, 0, (float)-angle * 180 / (float)Math.PI);
                Region reg4 = new Region(gp_out);
                reg4.Exclude(gp_in);
                g.FillRegion(greenbrush_gradient, reg4);
            }

            int iangles = 24;
            iangles = iangles - iangles % 8;
            float ang_step = (float)(Math.PI * 2f) / iangles;
            float julpik, julpik2;
            for (i = 0; i < iangles; i++) {
                julpik = -10;
                julpik2 = 0;
                if (((i * 8) % iangles) == 0) {
                    julpik2 = 10;
                }
                x = r.Width * xposition + r.X;
                y = r.Height * 0.5f + r.Y;
                xfrom = x + (im + julpik) * (float)Math.Sin(i * ang_step);
                xto = x + (im + julpik2) * (float)Math.Sin(i * ang_step);
                yfrom = y - (im + julpik) * (float)Math.Cos(i * ang_step);
                yto = y - (im + julpik2) * (float)Math.Cos(i * ang_step);
                g.DrawLine(whitepen_t, xfrom, yfrom, xto, yto);
            }
            x = r.Width * xposition + r.X;
            y = r.Height * 0.5f + r.Y;
            // The two segments sit at opposite sides of the ring, one along (cos, -sin) and the
            // other along its negation, so angle 0 is level and a positive angle raises the right
            // end.
            xfrom = x + (im + -10) * (float)Math.Cos(angle);
            xto = x + (im + 0) * (float)Math.Cos(angle);
            yfrom = y - (im + -10) * (float)Math.Sin(angle);
            yto = y - (im + 0) * (float)Math.Sin(angle);
            g.DrawLine(whitepen, xfrom, yfrom, xto, yto);
            x = r.Width * xposition + r.X;
            y = r.Height * 0.5f + r.Y;
            xfrom = x - (im + -10) * (float)Math.Cos(angle);
            xto = x - (im + 0) * (float)Math.Cos(angle);
            yfrom = y + (im + -10) * (float)Math.Sin(angle);
            yto = y + (im + 0) * (float)Math.Sin(angle);
            g.DrawLine(whitepen, xfrom, yfrom, xto, yto);

            Bitmap plane = Properties.Resources.pakfa_back_big_transparent;
            int imsrc_w = plane.Width;
            int imsrc_h = plane.Height;
            float imratio = (float)imsrc_h / (float)imsrc_w;
            float imangle = (float)Math.Atan(imratio);
            PointF[] pt = new PointF[3];
            // Text and bitmap use 95 % of the ring radius. The reading sits im / 2 from the
            // centre, perpendicular to the line on its upper side, straight up at angle 0.
            im *= 0.95f;
            pt[1].X = x - im / 2 * (float)Math.Sin(angle);
            pt[1].Y = y - im / 2 * (float)Math.Cos(angle);
            StringFormat sf = new StringFormat();
            sf.Alignment = StringAlignment.Center;
            sf.LineAlignment = StringAlignment.Center;
            g.DrawString((angle * 180 / (float)Math.PI).ToString("F1"), lcd_font, whitebrush, pt[1], sf);
            // A zero angle is replaced by 0.001 rad only for the bitmap corners; the reading above
            // has already been drawn from the original value.
            if (angle == 0) {
                angle = 0.001f;
            }
            // With these corners, the bitmap's upper-left maps to the right of the line and its
            // upper-right to the left. The bitmap is therefore drawn mirrored left to right,
            // tilted by angle, with the proportions set by imangle.
            pt[1].X = x - (im - 12) * (float)Math.Cos(angle - imangle);
            pt[1].Y = y + (im - 12) * (float)Math.Sin(angle - imangle);
            pt[0].X = x + (im - 12) * (float)Math.Cos(angle + imangle);
            pt[0].Y = y - (im - 12) * (float)Math.Sin(angle + imangle);
            pt[2].X = x + (im - 12) * (float)Math.Cos(angle - imangle);
            pt[2].Y = y - (im - 12) * (float)Math.Sin(angle - imangle);
            g.DrawImage(plane, pt);
            plane.Dispose();
        }

        /// <summary>
        /// Follows DrawRoll step for step: same ring, arcs, line, reading, zero nudge and corner
        /// placement. Only the bitmap resource differs.
        /// </summary>
        private void DrawPitch(float xposition, float rd, float angle) {
            int i;
            float x, y, xfrom, xto, yfrom, yto;
            float im = r.Width * Math.Min(xposition, rd);
            if (im * 2 > r.Height) {
                im = r.Height * 0.5f;
            }
            x = r.Width * xposition + r.X;
            y = r.Height * 0.5f + r.Y;

            GraphicsPath gp_in = new GraphicsPath();
            GraphicsPath gp_out = new GraphicsPath();
            gp_in.AddPie(x - im + 10, y - im + 10, im * 2 - 20, im * 2 - 20, 0, 360);
            gp_out.AddPie(x - im, y - im, im * 2, im * 2, 0, 360);
            Region reg = new Region(gp_out);
            reg.Exclude(gp_in);
            LinearGradientBrush whitebrush_gradient_ring = new LinearGradientBrush(r, Color.FromArgb(white_gradient_high_ring, 255, 255, 255), Color.FromArgb(white_gradient_low_ring, 255, 255, 255), LinearGradientMode.Vertical);
            LinearGradientBrush greenbrush_gradient = new LinearGradientBrush(r, Color.FromArgb(green_gradient_high, 0, 255, 0), Color.FromArgb(green_gradient_low, 0, 255, 0), LinearGradientMode.Vertical);
            LinearGradientBrush amberbrush_gradient = new LinearGradientBrush(r, Color.FromArgb(amber_gradient_high, 255, 128, 0), Color.FromArgb(amber_gradient_low, 255, 128, 0), LinearGradientMode.Vertical);
            g.FillRegion(whitebrush_gradient_ring, reg);
            if (angle < 0) {
                gp_out.Reset();
                gp_out.AddPie(x - im, y - im, im * 2, im * 2, 0, (float)-angle * 180 / (float)Math.PI);
                Region reg3 = new Region(gp_out);
                reg3.Exclude(gp_in);
                g.FillRegion(amberbrush_gradient, reg3);
                gp_out.Reset();
                gp_out.AddPie(x - im, y - im, im * 2, im * 2, 180, (float)-angle * 180 / (float)Math.PI);
                Region reg4 = new Region(gp_out);
                reg4.Exclude(gp_in);
                g.FillRegion(greenbrush_gradient, reg4);
            } else {
                gp_out.Reset();
                gp_out.AddPie(x - im, y - im, im * 2, im * 2, 180, (float)-angle * 180 / (float)Math.PI);
                Region reg3 = new Region(gp_out);
                reg3.Exclude(gp_in);
                g.FillRegion(amberbrush_gradient, reg3);
                gp_out.Reset();
                gp_out.AddPie(x - im, y - im, im * 2, im * 2, 0, (float)-angle * 180 / (float)Math.PI);
                Region reg4 = new Region(gp_out);
                reg4.Exclude(gp_in);
                g.FillRegion(greenbrush_gradient, reg4);
            }

            int iangles = 24;
            iangles = iangles - iangles % 8;
            float ang_step = (float)(Math.PI * 2f) / iangles;
            float julpik, julpik2;
            for (i = 0; i < iangles; i++) {
                julpik = -10;
                julpik2 = 0;
                if (((i * 8) % iangles) == 0) {
                    julpik2 = 10;
                }
                x = r.Width * xposition + r.X;
                y = r.Height * 0.5f + r.Y;
                xfrom = x + (im + julpik) * (float)Math.Sin(i * ang_step);
                xto = x + (im + julpik2) * (float)Math.Sin(i * ang_step);
                yfrom = y - (im + julpik) * (float)Math.Cos(i * ang_step);
                yto = y - (im + julpik2) * (float)Math.Cos(i * ang_step);
                g.DrawLine(whitepen_t, xfrom, yfrom, xto, yto);
            }
            x = r.Width * xposition + r.X;
            y = r.Height * 0.5f + r.Y;
            // As in DrawRoll, a positive angle raises the right end of the line, and the arc on
            // the rising side is the green one.
            xfrom = x + (im + -10) * (float)Math.Cos(angle);
            xto = x + (im + 0) * (float)Math.Cos(angle);
            yfrom = y - (im + -10) * (float)Math.Sin(angle);
            yto = y - (im + 0) * (float)Math.Sin(angle);
            g.DrawLine(whitepen, xfrom, yfrom, xto, yto);
            x = r.Width * xposition + r.X;
            y = r.Height * 0.5f + r.Y;
            xfrom = x - (im + -10) * (float)Math.Cos(angle);
            xto = x - (im + 0) * (float)Math.Cos(angle);
            yfrom = y + (im + -10) * (float)Math.Sin(angle);
            yto = y + (im + 0) * (float)Math.Sin(angle);
            g.DrawLine(whitepen, xfrom, yfrom, xto, yto);

            Bitmap plane = Properties.Resources.pakfa_side_big_transparent;
            int imsrc_w = plane.Width;
            int imsrc_h = plane.Height;
            float imratio = (float)imsrc_h / (float)imsrc_w;
            float imangle = (float)Math.Atan(imratio);
            PointF[] pt = new PointF[3];
            im *= 0.95f;
            pt[1].X = x - im / 2 * (float)Math.Sin(angle);
            pt[1].Y = y - im / 2 * (float)Math.Cos(angle);
            StringFormat sf = new StringFormat();
            sf.Alignment = StringAlignment.Center;
            sf.LineAlignment = StringAlignment.Center;
            g.DrawString((angle * 180 / (float)Math.PI).ToString("F1"), lcd_font, whitebrush, pt[1], sf);
            if (angle == 0) {
                angle = 0.001f;
            }
            pt[1].X = x - (im - 12) * (float)Math.Cos(angle - imangle);
            pt[1].Y = y + (im - 12) * (float)Math.Sin(angle - imangle);
            pt[0].X = x + (im - 12) * (float)Math.Cos(angle + imangle);
            pt[0].Y = y - (im - 12) * (float)Math.Sin(angle + imangle);
            pt[2].X = x + (im - 12) * (float)Math.Cos(angle - imangle);
            pt[2].Y = y - (im - 12) * (float)Math.Sin(angle - imangle);
            g.DrawImage(plane, pt);
            plane.Dispose();
        }

        /// <summary>
        /// Draws a fine tick ring with level white marks at the 3 and 9 o'clock points. Inside it a
        /// bitmap is laid level, placed by the same corner arithmetic as DrawRoll at angle 0.
        /// </summary>
        private void DrawAHI(float xposition, float rd, float pitch, float roll) {
            float angle = 0;
            int i;
            float x, y, xfrom, xto, yfrom, yto;
            float im = r.Width * Math.Min(xposition, rd);
            if (im * 2 > r.Height) {
                im = r.Height * 0.5f;
            }

            // Allows about one tick per 4.5 px of circumference, rounded down to a multiple of 8.
            // For im 60, 60 * 6.28 / 4.5 is 83.7, giving 80 ticks; every tenth of them (i * 8 % 80
            // == 0) reaches 15 px out instead of 5.
            int iangles = (int)(im * 3.14f * 2f / 4.5f);
            iangles = iangles - iangles % 8;
            float ang_step = (float)(Math.PI * 2f) / iangles;
            float julpik, julpik2;
            for (i = 0; i < iangles; i++) {
                julpik = -5;
                julpik2 = 5;
                if (((i * 8) % iangles) == 0) {
                    julpik2 = 15;
                }
                // colorh runs from 127 to 255 and is brightest at the top of the ring, because sin
                // is largest there and y is computed as y - sin.
                int colorh = (int)(191f + 64f * Math.Sin(i * ang_step));
                Pen weak_whitepen = new Pen(Color.FromArgb(64, colorh, colorh, colorh), 2.2f);
                Pen bluepen = new Pen(Color.FromArgb(255, 0, colorh, 0), 2.2f);
                Pen amberpen = new Pen(Color.FromArgb(255, colorh, colorh * 2 / 3, 0), 2.2f);

                x = r.Width * xposition + r.X;
                y = r.Height * 0.5f + r.Y;
                xfrom = x + (im + julpik) * (float)Math.Cos(i * ang_step);
                xto = x + (im + julpik2) * (float)Math.Cos(i * ang_step);
                yfrom = y - (im + julpik) * (float)Math.Sin(i * ang_step);
                yto = y - (im + julpik2) * (float)Math.Sin(i * ang_step);

                // === roll ===
                if (angle >= 0) {
                    if (i * ang_step < angle) {
                        g.DrawLine(bluepen, xfrom, yfrom, xto, yto);
                    } else if (i * ang_step - Math.PI < angle && i * ang_step > Math.PI) {
                        g.DrawLine(amberpen, xfrom, yfrom, xto, yto);
                    } else {
                        g.DrawLine(weak_whitepen, xfrom, yfrom, xto, yto);
                    }
                }
                if (angle < 0) {
                    if ((i * ang_step) > angle + Math.PI && (i * ang_step) < ((float)Math.PI + 0.001f)) {
                        g.DrawLine(bluepen, xfrom, yfrom, xto, yto);
                    } else if (-(i * ang_step) + (Math.PI + Math.PI) < -(angle) || i == 0) {
                        g.DrawLine(amberpen, xfrom, yfrom, xto, yto);
                    } else {
                        g.DrawLine(weak_whitepen, xfrom, yfrom, xto, yto);
                    }
                }
            }
            x = r.Width * xposition + r.X;
            y = r.Height * 0.5f + r.Y;
            xfrom = x + (im + -5) * (float)Math.Cos(0);
            xto = x + (im + 5) * (float)Math.Cos(0);
            yfrom = y - (im + -5) * (float)Math.Sin(0);
            yto = y - (im + 5) * (float)Math.Sin(0);
            g.DrawLine(whitepen, xfrom, yfrom, xto, yto);
            x = r.Width * xposition + r.X;
            y = r.Height * 0.5f + r.Y;
            xfrom = x - (im + -5) * (float)Math.Cos(0);
            xto = x - (im + 5) * (float)Math.Cos(0);
            yfrom = y + (im + -5) * (float)Math.Sin(0);
            yto = y + (im + 5) * (float)Math.Sin(0);
            g.DrawLine(whitepen, xfrom, yfrom, xto, yto);

            Bitmap plane = Properties.Resources.pakfa_back_big_transparent;
            int imsrc_w = plane.Width;
            int imsrc_h = plane.Height;
            float imratio = (float)imsrc_h / (float)imsrc_w;
            float imangle = (float)Math.Atan(imratio);
            PointF[] pt = new PointF[3];
            im *= 0.95f;
            pt[1].X = x - (im - 12) * (float)Math.Cos(0 - imangle);
            pt[1].Y = y + (im - 12) * (float)Math.Sin(0 - imangle);
            pt[0].X = x + (im - 12) * (float)Math.Cos(0 + imangle);
            pt[0].Y = y - (im - 12) * (float)Math.Sin(0 + imangle);
            pt[2].X = x + (im - 12) * (float)Math.Cos(0 - imangle);
            pt[2].Y = y - (im - 12) * (float)Math.Sin(0 - imangle);
            g.DrawImage(plane, pt);
            plane.Dispose();

            pt[1].X = x - im / 2 * (float)Math.Sin(0);
            pt[1].Y = y - im / 2 * (float)Math.Cos(0);
            StringFormat sf = new StringFormat();
            sf.Alignment = StringAlignment.Center;
            sf.LineAlignment = StringAlignment.Center;
            g.TextRenderingHint = TextRenderingHint.AntiAlias;
            g.DrawString((0 * 180 / (float)Math.PI).ToString("F1"), lcd_font, whitebrush, pt[1], sf);
        }

        /// <summary>
        /// Draws a 225 degree arc gauge. Ticks run counterclockwise from the right end over the top
        /// to the lower left, coloured by band, with numbers at the major ticks. It adds a needle
        /// for v, a hub arc, v with one decimal below the centre and the name string. min sits at
        /// the lower-left end and max at the right end.
        /// </summary>
        private void DrawGauge(float xposition, float rd, float v) {
            int i;
            float x, y, xfrom, xto, yfrom, yto;
            // roffset turns v into the needle angle, counterclockwise from the right: min gives
            // 1.25π (lower left) and max gives 0. With min 0, max 100 and v 40 it is 1.25π * 0.6 =
            // 0.75π, up and to the left. The clamp below pins out-of-range values to the ends, and
            // 3.925 is a shade under 1.25π.
            float roffset = (float)Math.PI * 1.25f * (1 - (v - min) / (max - min));
            // The band edges use the fraction itself, without 1 -, because they are compared with
            // curangle, which is mirrored the same way. Both measure a tick by how far its value
            // lies above min.
            float hard_max_offset = (float)Math.PI * 1.25f * ((hard_max - min) / (max - min));
            float hard_min_offset = (float)Math.PI * 1.25f * ((hard_min - min) / (max - min));
            float soft_max_offset = (float)Math.PI * 1.25f * ((soft_max - min) / (max - min));
            float soft_min_offset = (float)Math.PI * 1.25f * ((soft_min - min) / (max - min));
            float curoffset2 = (float)Math.PI * 1.25f * ((d_value2 - min) / (max - min));
            float curoffset3 = (float)Math.PI * 1.25f * ((d_value3 - min) / (max - min));
            PointF[] pt = new PointF[3];
            StringFormat sf = new StringFormat();
            float im = r.Width * Math.Min(xposition, rd);
            if (im * 2 > r.Height) {
                im = r.Height * 0.5f;
            }
            // Allows about one tick per 6 px of arc, rounded down to a multiple of 10 so that
            // every iangles / 10 ticks is a major one. For im 60, 60 * 3.925 / 6 is 39.25, so 39
            // becomes 30 ticks 7.5 degrees apart, with a major every third. im must be about 15.3
            // px or more; below that iangles is 0 and the integer modulo in the loop throws.
            int iangles = (int)(im * 3.14f * 1.25f / 6);
            iangles = iangles - iangles % 10;
            float ang_step = (float)(Math.PI * 1.25f) / iangles;

            if (roffset > 3.925f) {
                roffset = 3.925f;
            }
            if (roffset < 0) {
                roffset = 0;
            }

            // The loop is inclusive, so 30 steps give 31 ticks covering both ends. Each tick first
            // gets a faint base line, then the band colours whose half-open ranges of curangle
            // contain it, so a tick exactly on a limit takes the lower band's colour.
            for (i = 0; i <= iangles; i++) {
                float julpik = -5;
                float julpik2 = 5;
                if (((i * 10) % iangles) == 0 && i != 0 && i != iangles) {
                    julpik2 = 15;
                }
                // Ticks are drawn at i * ang_step from the right end, but curangle = 1.25π - i *
                // ang_step is the mirrored angle, equal to the value's fraction of the range times
                // 1.25π. Because the tick positions are symmetric, labels drawn at curangle still
                // land on ticks, with min at the lower left.
                float curangle = (float)Math.PI * 1.25f - i * ang_step;
                int colorh = (int)(191f + 64f * Math.Sin(i * ang_step));

                Pen weak_whitepen = new Pen(Color.FromArgb(64, colorh, colorh, colorh), 2.2f);
                Pen greenpen = new Pen(Color.FromArgb(255, 0, colorh, 0), 2.2f);
                Pen whiteweakpen = new Pen(Color.FromArgb(192, colorh, colorh, 0), 2.2f);
                Pen amberpen = new Pen(Color.FromArgb(192, colorh, colorh / 2, 0), 2.2f);

                x = r.Width * xposition + r.X;
                y = r.Height * 0.5f + r.Y;
                xfrom = x + (im + julpik) * (float)Math.Cos(i * ang_step);
                xto = x + (im + julpik2) * (float)Math.Cos(i * ang_step);
                yfrom = y - (im + julpik) * (float)Math.Sin(i * ang_step);
                yto = y - (im + julpik2) * (float)Math.Sin(i * ang_step);
                g.DrawLine(weak_whitepen, xfrom, yfrom, xto, yto);
                // The hard band is split by d_value2 and d_value3: yellow from hard_min to
                // d_value2, green from d_value2 to d_value3, and yellow again up to hard_max. With
                // both readings at -10000 the green part is empty, and the last yellow test takes
                // in every tick up to hard_max.
                if (curangle > soft_min_offset && curangle <= hard_min_offset) {
                    g.DrawLine(amberpen, xfrom, yfrom, xto, yto);
                }
                if (curangle > hard_min_offset && curangle <= curoffset2) {
                    g.DrawLine(whiteweakpen, xfrom, yfrom, xto, yto);
                }
                if (curangle > curoffset2 && curangle <= curoffset3) {
                    g.DrawLine(greenpen, xfrom, yfrom, xto, yto);
                }
                if (curangle > curoffset3 && curangle <= hard_max_offset) {
                    g.DrawLine(whiteweakpen, xfrom, yfrom, xto, yto);
                }
                if (curangle > hard_max_offset && curangle <= soft_max_offset) {
                    g.DrawLine(amberpen, xfrom, yfrom, xto, yto);
                }
                weak_whitepen.Dispose();
                greenpen.Dispose();
                whiteweakpen.Dispose();
                amberpen.Dispose();
                // Numbers go on the major ticks and both ends, inside the ring at 0.9 * im - 11.
                // Each shows min plus its share of max - min, with no decimals; 30 ticks give 11
                // labels at tenths of the range.
                if (julpik2 == 15 || i == 0 || i == iangles) {
                    x = r.Width * xposition + r.X;
                    y = r.Height * 0.5f + r.Y;
                    xfrom = x + (im * 0.9f - 11) * (float)Math.Cos(curangle);
                    yfrom = y - (im * 0.9f - 11) * (float)Math.Sin(curangle);
                    pt[1].X = xfrom;
                    pt[1].Y = yfrom;
                    sf.Alignment = StringAlignment.Center;
                    sf.LineAlignment = StringAlignment.Center;
                    g.DrawString((min + ((float)i / (float)iangles) * (max - min)).ToString("F0"), lcd_font_small, whitebrush_t, pt[1], sf);
                }
            }
            x = r.Width * xposition + r.X;
            y = r.Height * 0.5f + r.Y;
            // The needle runs from 7 px inside the ring to a quarter of the radius, leaving the
            // hub open. The hub arc starts at -225 degrees, the lower-left end, and sweeps 225
            // degrees clockwise to the right end, matching the scale's span.
            xfrom = x + (im - 7) * (float)Math.Cos(roffset);
            xto = x + im * 0.25f * (float)Math.Cos(roffset);
            yfrom = y - (im - 7) * (float)Math.Sin(roffset);
            yto = y - im * 0.25f * (float)Math.Sin(roffset);
            g.DrawLine(whitepen, xfrom, yfrom, xto, yto);
            g.DrawArc(whitepen_t, x - im * 0.25f, y - im * 0.25f, (float)im * 0.5f, (float)im * 0.5f, -225, 225);

            // v is written with one decimal in the big font, left-aligned 5 px left of the centre
            // and half the reduced radius below it. The name starts at the centre, 5 px down.
            im *= 0.95f;
            pt[1].X = x - 5;
            pt[1].Y = y + im / 2 + 5;
            sf.Alignment = StringAlignment.Near;
            sf.LineAlignment = StringAlignment.Center;
            g.DrawString(v.ToString("F1"), lcd_font_big, whitebrush, pt[1], sf);
            pt[1].X = x;
            pt[1].Y = y + 5;
            sf.Alignment = StringAlignment.Near;
            sf.LineAlignment = StringAlignment.Near;
            g.DrawString(nameString, lcd_font, whitebrush_t, pt[1], sf);
        }

        /// <summary>
        /// Draws a cube of side 2 with three labelled axis stubs, turned by the four readings
        /// d_value, d_value2, d_value3 and d_mid passed to mat4_rotation_from_quaternion, projected
        /// and centred like the dials. Opposite faces share a colour: green for y = ±1, amber for x
        /// = ±1 and blue for z = ±1.
        /// </summary>
        private void DrawOrientation(float xposition, float rd) {
            float x, y, im;

            _3D m = new _3D();
            float[][] m1 = m.mat4_create();
            float[][] m2 = m.mat4_create();
            float[][] m3 = m.mat4_create();
            float[][] m4 = m.mat4_create();
            float[][] m5 = m.mat4_create();
            im = r.Width * Math.Min(xposition, rd);
            if (im * 2 > r.Height) {
                im = r.Height * 0.5f;
            }
            Pen whitepen = new Pen(Color.FromArgb(255, 255, 255, 255), 2);
            float[][] az;
            float[][] axi, ay;
            az = new float[14][];
            ay = new float[14][];
            axi = new float[14][];
            int i;
            for (i = 0; i < 14; i++) {
                az[i] = new float[4];
                ay[i] = new float[4];
                axi[i] = new float[4];
            }
            // Points 0 to 7 are the cube's corners at ±1. Points 8 to 13 are the X, Y and Z axis
            // stubs, each a segment from 1 to 2 along its axis. The fourth component 1 makes them
            // points for the 4 x 4 matrices.
            az[0][0] = 1.0f; az[0][1] = -1.0f; az[0][2] = -1.0f; az[0][3] = 1.0f;
            az[1][0] = 1.0f; az[1][1] = -1.0f; az[1][2] = 1.0f; az[1][3] = 1.0f;
            az[2][0] = -1.0f; az[2][1] = -1.0f; az[2][2] = 1.0f; az[2][3] = 1.0f;
            az[3][0] = -1.0f; az[3][1] = -1.0f; az[3][2] = -1.0f; az[3][3] = 1.0f;

            az[4][0] = 1.0f; az[4][1] = 1.0f; az[4][2] = -1.0f; az[4][3] = 1.0f;
            az[5][0] = 1.0f; az[5][1] = 1.0f; az[5][2] = 1.0f; az[5][3] = 1.0f;
            az[6][0] = -1.0f; az[6][1] = 1.0f; az[6][2] = 1.0f; az[6][3] = 1.0f;
            az[7][0] = -1.0f; az[7][1] = 1.0f; az[7][2] = -1.0f; az[7][3] = 1.0f;

            az[8][0] = 1.0f; az[8][1] = 0; az[8][2] = 0; az[8][3] = 1.0f;
            az[9][0] = 2.0f; az[9][1] = 0; az[9][2] = 0; az[9][3] = 1.0f;
            az[10][0] = 0; az[10][1] = 1.0f; az[10][2] = 0; az[10][3] = 1.0f;
            az[11][0] = 0; az[11][1] = 2.0f; az[11][2] = 0; az[11][3] = 1.0f;
            az[12][0] = 0; az[12][1] = 0; az[12][2] = 1.0f; az[12][3] = 1.0f;
            az[13][0] = 0; az[13][1] = 0; az[13][2] = 2.0f; az[13][3] = 1.0f;

            // m2 comes from mat4_create_projection with im * 3 twice, 1 and 20. m1 comes from
            // mat4_create_rotation with -π/2 and 'x', and m3 from the four readings. mat4_mat4_mul
            // folds m3 and m1 into m4, which every point passes through.
            m.mat4_create_projection(ref m2, im * 3, im * 3, 1.0f, 20.0f);
            m.mat4_create_rotation(ref m1, (float)Math.PI * -0.5f, 'x');
            m.mat4_rotation_from_quaternion(ref m3, d_value, d_value2, d_value3, d_mid);
            m.mat4_mat4_mul(ref m4, m3, m1);
            for (i = 0; i < 14; i++) {
                m.mat4_vec4_mul(ref ay[i], m4, az[i]);
                // Adding 10 to z moves the turned points away from z 0 before m2 is applied; the
                // face test below compares against 9.9, just under this offset.
                ay[i][2] += 10;
            }
            for (i = 0; i < 14; i++) {
                m.mat4_vec4_mul(ref axi[i], m2, ay[i]);
            }
            x = r.Width * xposition + r.X;
            y = r.Height * 0.5f + r.Y;
            for (i = 0; i < 14; i++) {
                // Dividing x and y by the fourth component completes the projection, and adding
                // the dial centre moves the origin to x, y.
                axi[i][0] /= axi[i][3];
                axi[i][1] /= axi[i][3];
                axi[i][0] += x;
                axi[i][1] += y;
            }

            // === cube faces, drawn when facing the viewer ===
            int[][] faces = new int[6][];
            faces[0] = new int[] { 0, 1, 2, 3 };
            faces[1] = new int[] { 4, 5, 6, 7 };
            faces[2] = new int[] { 0, 1, 5, 4 };
            faces[3] = new int[] { 2, 3, 7, 6 };
            faces[4] = new int[] { 0, 3, 7, 4 };
            faces[5] = new int[] { 1, 2, 6, 5 };
            Brush[] ab = new Brush[6];
            ab[0] = greenbrush;
            ab[1] = greenbrush;
            ab[2] = amberbrush;
            ab[3] = amberbrush;
            ab[4] = bluebrush;
            ab[5] = bluebrush;
            int j;
            PointF[] q0 = new PointF[4];
            for (i = 0; i < 6; i++) {
                // A face is filled and outlined when the mean z of its four corners, taken after
                // the +10 push and before m2, is below 9.9. Faces are drawn in index order without
                // sorting.
                float depth = 0;
                for (j = 0; j < 4; j++) {
                    q0[j].X = axi[faces[i][j]][0];
                    q0[j].Y = axi[faces[i][j]][1];
                    depth += ay[faces[i][j]][2];
                }
                if (depth / 4 < 9.9f) {
                    g.FillPolygon(ab[i], q0);
                    for (j = 0; j < 4; j++) {
                        g.DrawLine(whitepen, q0[j], q0[(j + 1) % 4]);
                    }
                }
            }
            // The axis stubs are drawn after the faces so they stay on top, each labelled at its
            // outer end. They use the field pen this.whitepen, while the local whitepen of the
            // same width outlines the faces.
            q0[0].X = axi[8][0];
            q0[0].Y = axi[8][1];
            q0[1].X = axi[9][0];
            q0[1].Y = axi[9][1];
            g.DrawLine(this.whitepen, q0[0], q0[1]);
            g.DrawString("X", lcd_font, whitebrush_t, q0[1]);
            q0[0].X = axi[10][0];
            q0[0].Y = axi[10][1];
            q0[1].X = axi[11][0];
            q0[1].Y = axi[11][1];
            g.DrawLine(this.whitepen, q0[0], q0[1]);
            g.DrawString("Y", lcd_font, whitebrush_t, q0[1]);
            q0[0].X = axi[12][0];
            q0[0].Y = axi[12][1];
            q0[1].X = axi[13][0];
            q0[1].Y = axi[13][1];
            g.DrawLine(this.whitepen, q0[0], q0[1]);
            g.DrawString("Z", lcd_font, whitebrush_t, q0[1]);

            StringFormat sf = new StringFormat();
            sf.Alignment = StringAlignment.Far;
            g.DrawString(nameString, lcd_font, whitebrush_t, r.Width * xposition + r.X - 5, r.Y + r.Height - lcd_font.GetHeight() + 4, sf);
        }

        /// <summary>
        /// Produces the same turned, projected view as DrawOrientation, but of a pointed solid. Its
        /// five vertices, with vertex 0 as the tip on +x, form the six triangles listed in azb, and
        /// points 5 to 10 are the axis stubs. The push along z is 8 instead of 10.
        /// </summary>
        private void DrawOrientation2(float xposition, float rd) {
            float x, y, im;
            _3D m = new _3D();
            float[][] m1 = m.mat4_create();
            float[][] m2 = m.mat4_create();
            float[][] m3 = m.mat4_create();
            float[][] m4 = m.mat4_create();
            float[][] m5 = m.mat4_create();
            im = r.Width * Math.Min(xposition, rd);
            if (im * 2 > r.Height) {
                im = r.Height * 0.5f;
            }
            Pen whitepen = new Pen(Color.FromArgb(255, 255, 255, 255), 2);
            Pen wsr = new Pen(Color.FromArgb(255, 255, 255, 255), -1);
            float[][] az;
            float[][] axi, ay;
            az = new float[14][];
            ay = new float[14][];
            axi = new float[14][];
            int i;
            for (i = 0; i < 14; i++) {
                az[i] = new float[4];
                ay[i] = new float[4];
                axi[i] = new float[4];
            }
            int[] azb;
            azb = new int[18];
            float[] avd = new float[6];
            int[] ava;
            ava = new int[6];
            for (i = 0; i < 6; i++) {
                ava[i] = i;
            }
            // azb holds the six triangles as vertex triples: (0, 1, 3), (0, 3, 2), (0, 4, 1), (0,
            // 2, 4), (3, 1, 4) and (4, 2, 3). Triangle t uses entries 3t to 3t + 2.
            azb[0] = 0;
            azb[1] = 1;
            azb[2] = 3;
            azb[3] = 0;
            azb[4] = 3;
            azb[5] = 2;
            azb[6] = 0;
            azb[7] = 4;
            azb[8] = 1;
            azb[9] = 0;
            azb[10] = 2;
            azb[11] = 4;
            azb[12] = 3;
            azb[13] = 1;
            azb[14] = 4;
            azb[15] = 4;
            azb[16] = 2;
            azb[17] = 3;
            float[] a1 = { 0, 0, 0, 1 }, a4 = { 0, 0, 0, 1 }, l0 = { 0, 0, 0, 1 };
            // Each triangle's starting brush: blue shades for 0 and 1, green for 2 and 3, gray for
            // 4 and 5.
            Brush[] ab = new Brush[6];
            ab[2] = greenbrush;
            ab[3] = darkgreenbrush;
            ab[0] = bluebrush;
            ab[1] = darkbluebrush;
            ab[4] = graybrush;
            ab[5] = darkgraybrush;

            az[0][0] = 1.0f; az[0][1] = 0; az[0][2] = 0; az[0][3] = 1.0f;
            az[1][0] = -1.0f; az[1][1] = 1.0f; az[1][2] = 0; az[1][3] = 1.0f;
            az[2][0] = -1.0f; az[2][1] = -1.0f; az[2][2] = 0; az[2][3] = 1.0f;
            az[3][0] = -0.5f; az[3][1] = 0; az[3][2] = 0.5f; az[3][3] = 1.0f;
            az[4][0] = -0.5f; az[4][1] = 0; az[4][2] = -0.5f; az[4][3] = 1.0f;
            az[5][0] = 1.6f; az[5][1] = 0; az[5][2] = 0; az[5][3] = 1.0f;
            az[6][0] = 1.9f; az[6][1] = 0; az[6][2] = 0; az[6][3] = 1.0f;
            az[7][0] = 0; az[7][1] = 1.3f; az[7][2] = 0; az[7][3] = 1.0f;
            az[8][0] = 0; az[8][1] = 1.6f; az[8][2] = 0; az[8][3] = 1.0f;
            az[9][0] = 0; az[9][1] = 0; az[9][2] = 1.3f; az[9][3] = 1.0f;
            az[10][0] = 0; az[10][1] = 0; az[10][2] = 1.6f; az[10][3] = 1.0f;

            float l1, xidi, xif;
            m.mat4_create_projection(ref m2, im * 3, im * 3, 1.0f, 20.0f);
            m.mat4_create_rotation(ref m1, (float)Math.PI * -0.5f, 'x');
            m.mat4_rotation_from_quaternion(ref m3, d_value, d_value2, d_value3, d_mid);
            m.mat4_mat4_mul(ref m4, m3, m1);
            for (i = 0; i < 11; i++) {
                m.mat4_vec4_mul(ref ay[i], m4, az[i]);
                ay[i][2] += 8;
            }
            for (i = 0; i < 11; i++) {
                m.mat4_vec4_mul(ref axi[i], m2, ay[i]);
            }
            x = r.Width * xposition + r.X;
            y = r.Height * 0.5f + r.Y;
            for (i = 0; i < 11; i++) {
                axi[i][0] /= axi[i][3];
                axi[i][1] /= axi[i][3];
                axi[i][0] += x;
                axi[i][1] += y;
            }
            // avd is each triangle's mean projected z, the third component after m2, which is not
            // divided by the fourth.
            avd[0] = (axi[azb[0]][2] + axi[azb[1]][2] + axi[azb[2]][2]) / 3;
            avd[1] = (axi[azb[3]][2] + axi[azb[4]][2] + axi[azb[5]][2]) / 3;
            avd[2] = (axi[azb[6]][2] + axi[azb[7]][2] + axi[azb[8]][2]) / 3;
            avd[3] = (axi[azb[9]][2] + axi[azb[10]][2] + axi[azb[11]][2]) / 3;
            avd[4] = (axi[azb[12]][2] + axi[azb[13]][2] + axi[azb[14]][2]) / 3;
            avd[5] = (axi[azb[15]][2] + axi[azb[16]][2] + axi[azb[17]][2]) / 3;
            int j;
            // Six passes of a bubble sort put the triangles in ascending avd order. ava and ab are
            // swapped at the same positions, so ava[i] still names the triangle that ab[i]
            // colours. The triangles are then drawn in that order, later ones over earlier ones.
            for (j = 0; j < 6; j++)
                for (i = 0; i < 5; i++) {
                    if (avd[i] > avd[i + 1]) {
                        var k0 = ava[i];
                        ava[i] = ava[i + 1];
                        ava[i + 1] = k0;
                        var l2 = avd[i];
                        avd[i] = avd[i + 1];
                        avd[i + 1] = l2;
                        var p4 = ab[i];
                        ab[i] = ab[i + 1];
                        ab[i + 1] = p4;
                    }
                }
            PointF[] q0 = new PointF[3];
            for (i = 0; i < 6; i++) {
                // Edges from the first vertex to the second and to the third are built from
                // projected coordinates and passed through vec4_normalize. The third component of
                // their result from vec4_crossproduct gives the triangle's winding on screen, and
                // only triangles where it is negative are drawn.
                l1 = axi[azb[ava[i] * 3 + 1]][0] - axi[azb[ava[i] * 3]][0];
                xidi = axi[azb[ava[i] * 3 + 1]][1] - axi[azb[ava[i] * 3]][1];
                xif = axi[azb[ava[i] * 3 + 1]][2] - axi[azb[ava[i] * 3]][2];
                a1[0] = l1;
                a1[1] = xidi;
                a1[2] = xif;
                a1[3] = 1;
                m.vec4_normalize(ref a1);
                l1 = axi[azb[ava[i] * 3 + 2]][0] - axi[azb[ava[i] * 3 + 0]][0];
                xidi = axi[azb[ava[i] * 3 + 2]][1] - axi[azb[ava[i] * 3 + 0]][1];
                xif = axi[azb[ava[i] * 3 + 2]][2] - axi[azb[ava[i] * 3 + 0]][2];
                a4[0] = l1;
                a4[1] = xidi;
                a4[2] = xif;
                a4[3] = 1;
                m.vec4_normalize(ref a4);
                m.vec4_crossproduct(ref l0, a1, a4);
                if (l0[2] < 0) {
                    q0[0].X = axi[azb[ava[i] * 3]][0];
                    q0[0].Y = axi[azb[ava[i] * 3]][1];
                    q0[1].X = axi[azb[ava[i] * 3 + 1]][0];
                    q0[1].Y = axi[azb[ava[i] * 3 + 1]][1];
                    q0[2].X = axi[azb[ava[i] * 3 + 2]][0];
                    q0[2].Y = axi[azb[ava[i] * 3 + 2]][1];
                    g.FillPolygon(ab[i], q0);
                    for (j = 0; j < 3; j++) {
                        g.DrawLine(whitepen, q0[j], q0[(j + 1) % 3]);
                    }
                }
            }
            // Points 5 to 10 are the stubs: X runs from 1.6 to 1.9, Y and Z from 1.3 to 1.6.
            q0[0].X = axi[5][0];
            q0[0].Y = axi[5][1];
            q0[1].X = axi[6][0];
            q0[1].Y = axi[6][1];
            g.DrawLine(this.whitepen, q0[0], q0[1]);
            g.DrawString("X", lcd_font, whitebrush_t, q0[1]);
            q0[0].X = axi[7][0];
            q0[0].Y = axi[7][1];
            q0[1].X = axi[8][0];
            q0[1].Y = axi[8][1];
            g.DrawLine(this.whitepen, q0[0], q0[1]);
            g.DrawString("Y", lcd_font, whitebrush_t, q0[1]);
            q0[0].X = axi[9][0];
            q0[0].Y = axi[9][1];
            q0[1].X = axi[10][0];
            q0[1].Y = axi[10][1];
            g.DrawLine(this.whitepen, q0[0], q0[1]);
            g.DrawString("Z", lcd_font, whitebrush_t, q0[1]);

            StringFormat sf = new StringFormat();
            sf.Alignment = StringAlignment.Far;
            g.DrawString(nameString, lcd_font, whitebrush_t, r.Width * xposition + r.X - 5, r.Y + r.Height - lcd_font.GetHeight() + 4, sf);
        }

        /// <summary>
        /// Draws DrawOrientation2's pointed solid turned by three separate angles: d_value about
        /// 'x', -d_value2 about 'y' and d_value3 about 'z', after a fixed Math.PI * -1 turn about
        /// 'z'. The vertical centre is r.Y + r.Height * d_mid, so d_mid must be a fraction such as
        /// 0.5; at its starting value of -10000 the figure lands far above r.
        /// </summary>
        private void DrawOrientationRPY(float xposition, float rd) {
            float x, y, im;
            _3D m = new _3D();
            float[][] m1 = m.mat4_create();
            float[][] m2 = m.mat4_create();
            float[][] m3 = m.mat4_create();
            float[][] m4 = m.mat4_create();
            float[][] m5 = m.mat4_create();
            float[][] m6 = m.mat4_create();
            float[][] m7 = m.mat4_create();
            float[][] m8 = m.mat4_create();
            im = r.Width * Math.Min(xposition, rd);
            if (im * 2 > r.Height) {
                im = r.Height * 0.5f;
            }
            Pen whitepen = new Pen(Color.FromArgb(255, 255, 255, 255), 2);
            Pen wsr = new Pen(Color.FromArgb(255, 255, 255, 255), -1);
            float[][] az;
            float[][] axi, ay;
            az = new float[14][];
            ay = new float[14][];
            axi = new float[14][];
            int i;
            for (i = 0; i < 14; i++) {
                az[i] = new float[4];
                ay[i] = new float[4];
                axi[i] = new float[4];
            }
            int[] azb;
            azb = new int[18];
            float[] avd = new float[6];
            int[] ava;
            ava = new int[6];
            for (i = 0; i < 6; i++) {
                ava[i] = i;
            }
            azb[0] = 0;
            azb[1] = 1;
            azb[2] = 3;
            azb[3] = 0;
            azb[4] = 3;
            azb[5] = 2;
            azb[6] = 0;
            azb[7] = 4;
            azb[8] = 1;
            azb[9] = 0;
            azb[10] = 2;
            azb[11] = 4;
            azb[12] = 3;
            azb[13] = 1;
            azb[14] = 4;
            azb[15] = 4;
            azb[16] = 2;
            azb[17] = 3;
            float[] a1 = { 0, 0, 0, 1 }, a4 = { 0, 0, 0, 1 }, l0 = { 0, 0, 0, 1 };
            Brush[] ab = new Brush[6];
            ab[2] = greenbrush;
            ab[3] = darkgreenbrush;
            ab[0] = bluebrush;
            ab[1] = darkbluebrush;
            ab[4] = graybrush;
            ab[5] = darkgraybrush;

            az[0][0] = 1.0f; az[0][1] = 0; az[0][2] = 0; az[0][3] = 1.0f;
            az[1][0] = -1.0f; az[1][1] = 1.0f; az[1][2] = 0; az[1][3] = 1.0f;
            az[2][0] = -1.0f; az[2][1] = -1.0f; az[2][2] = 0; az[2][3] = 1.0f;
            az[3][0] = -0.5f; az[3][1] = 0; az[3][2] = 0.5f; az[3][3] = 1.0f;
            az[4][0] = -0.5f; az[4][1] = 0; az[4][2] = -0.5f; az[4][3] = 1.0f;
            az[5][0] = 1.6f; az[5][1] = 0; az[5][2] = 0; az[5][3] = 1.0f;
            az[6][0] = 1.9f; az[6][1] = 0; az[6][2] = 0; az[6][3] = 1.0f;
            az[7][0] = 0; az[7][1] = 1.3f; az[7][2] = 0; az[7][3] = 1.0f;
            az[8][0] = 0; az[8][1] = 1.6f; az[8][2] = 0; az[8][3] = 1.0f;
            az[9][0] = 0; az[9][1] = 0; az[9][2] = 1.3f; az[9][3] = 1.0f;
            az[10][0] = 0; az[10][1] = 0; az[10][2] = 1.6f; az[10][3] = 1.0f;

            float l1, xidi, xif;
            m.mat4_create_projection(ref m3, im * 3, im * 3, 1.0f, 20.0f);
            // m1 holds the fixed turn. mat4_mat4_mul folds m5 with m1 into m7, m4 with m7 into m8,
            // and m2 with m8 into m6, so every vertex passes through the single matrix m6 before
            // being pushed 8 along z and projected by m3.
            m.mat4_create_rotation(ref m1, (float)Math.PI * -1, 'z');
            m.mat4_create_rotation(ref m2, d_value, 'x');
            m.mat4_create_rotation(ref m4, -d_value2, 'y');
            m.mat4_create_rotation(ref m5, d_value3, 'z');
            m.mat4_mat4_mul(ref m7, m5, m1);
            m.mat4_mat4_mul(ref m8, m4, m7);
            m.mat4_mat4_mul(ref m6, m2, m8);
            for (i = 0; i < 11; i++) {
                m.mat4_vec4_mul(ref ay[i], m6, az[i]);
                ay[i][2] += 8;
            }
            for (i = 0; i < 11; i++) {
                m.mat4_vec4_mul(ref axi[i], m3, ay[i]);
            }
            x = r.Width * xposition + r.X;
            // Of the round routines, this is the only one that takes its vertical centre from
            // d_mid; the others use half of r.Height.
            y = r.Height * d_mid + r.Y;
            for (i = 0; i < 11; i++) {
                axi[i][0] /= axi[i][3];
                axi[i][1] /= axi[i][3];
                axi[i][0] += x;
                axi[i][1] += y;
            }
            // The same depth sort and winding test as in DrawOrientation2 follow: mean projected z
            // orders the triangles, and only triangles whose edge cross product has negative z are
            // filled.
            avd[0] = (axi[azb[0]][2] + axi[azb[1]][2] + axi[azb[2]][2]) / 3;
            avd[1] = (axi[azb[3]][2] + axi[azb[4]][2] + axi[azb[5]][2]) / 3;
            avd[2] = (axi[azb[6]][2] + axi[azb[7]][2] + axi[azb[8]][2]) / 3;
            avd[3] = (axi[azb[9]][2] + axi[azb[10]][2] + axi[azb[11]][2]) / 3;
            avd[4] = (axi[azb[12]][2] + axi[azb[13]][2] + axi[azb[14]][2]) / 3;
            avd[5] = (axi[azb[15]][2] + axi[azb[16]][2] + axi[azb[17]][2]) / 3;
            int j;
            for (j = 0; j < 6; j++)
                for (i = 0; i < 5; i++) {
                    if (avd[i] > avd[i + 1]) {
                        var k0 = ava[i];
                        ava[i] = ava[i + 1];
                        ava[i + 1] = k0;
                        var l2 = avd[i];
                        avd[i] = avd[i + 1];
                        avd[i + 1] = l2;
                        var p4 = ab[i];
                        ab[i] = ab[i + 1];
                        ab[i + 1] = p4;
                    }
                }
            PointF[] q0 = new PointF[3];
            for (i = 0; i < 6; i++) {
                l1 = axi[azb[ava[i] * 3 + 1]][0] - axi[azb[ava[i] * 3]][0];
                xidi = axi[azb[ava[i] * 3 + 1]][1] - axi[azb[ava[i] * 3]][1];
                xif = axi[azb[ava[i] * 3 + 1]][2] - axi[azb[ava[i] * 3]][2];
                a1[0] = l1;
                a1[1] = xidi;
                a1[2] = xif;
                a1[3] = 1;
                m.vec4_normalize(ref a1);
                l1 = axi[azb[ava[i] * 3 + 2]][0] - axi[azb[ava[i] * 3 + 0]][0];
                xidi = axi[azb[ava[i] * 3 + 2]][1] - axi[azb[ava[i] * 3 + 0]][1];
                xif = axi[azb[ava[i] * 3 + 2]][2] - axi[azb[ava[i] * 3 + 0]][2];
                a4[0] = l1;
                a4[1] = xidi;
                a4[2] = xif;
                a4[3] = 1;
                m.vec4_normalize(ref a4);
                m.vec4_crossproduct(ref l0, a1, a4);
                if (l0[2] < 0) {
                    q0[0].X = axi[azb[ava[i] * 3]][0];
                    q0[0].Y = axi[azb[ava[i] * 3]][1];
                    q0[1].X = axi[azb[ava[i] * 3 + 1]][0];
                    q0[1].Y = axi[azb[ava[i] * 3 + 1]][1];
                    q0[2].X = axi[azb[ava[i] * 3 + 2]][0];
                    q0[2].Y = axi[azb[ava[i] * 3 + 2]][1];
                    g.FillPolygon(ab[i], q0);
                    for (j = 0; j < 3; j++) {
                        g.DrawLine(whitepen, q0[j], q0[(j + 1) % 3]);
                    }
                }
            }
            q0[0].X = axi[5][0];
            q0[0].Y = axi[5][1];
            q0[1].X = axi[6][0];
            q0[1].Y = axi[6][1];
            g.DrawLine(this.whitepen, q0[0], q0[1]);
            g.DrawString("X", lcd_font, whitebrush_t, q0[1]);
            q0[0].X = axi[7][0];
            q0[0].Y = axi[7][1];
            q0[1].X = axi[8][0];
            q0[1].Y = axi[8][1];
            g.DrawLine(this.whitepen, q0[0], q0[1]);
            g.DrawString("Y", lcd_font, whitebrush_t, q0[1]);
            q0[0].X = axi[9][0];
            q0[0].Y = axi[9][1];
            q0[1].X = axi[10][0];
            q0[1].Y = axi[10][1];
            g.DrawLine(this.whitepen, q0[0], q0[1]);
            g.DrawString("Z", lcd_font, whitebrush_t, q0[1]);

            StringFormat sf = new StringFormat();
            sf.Alignment = StringAlignment.Far;
            g.DrawString(nameString, lcd_font, whitebrush_t, r.Width * xposition + r.X - 5, r.Y + r.Height - lcd_font.GetHeight() + 4, sf);
        }

        /// <summary>
        /// Takes effect on the next Draw; the switch there has no default case, so a type it does
        /// not list draws nothing.
        /// </summary>
        public void SetType(scale_type_enum st) {
            scale_type = st;
        }

        /// <summary>
        /// Sets the main reading. It is the bar value for the simple and PPM scales and the needle
        /// value for the gauge. For the compass, bearing, roll and pitch dials it is an angle in
        /// radians, and for the orientation figure the angle about 'x'.
        /// </summary>
        public void SetValue(float v) {
            d_value = v;
        }

        /// <summary>
        /// Sets the green tick value on the PPM bar, and the vertical centre, as a fraction of
        /// r.Height, for the orientation figure.
        /// </summary>
        public void SetMidpoint(float v) {
            d_mid = v;
        }

        /// <summary>
        /// Sets the translucent tick on the PPM bar, the lower edge of the gauge's green part, the
        /// time for the decorative ring, and the angle about 'y' (negated) for the orientation
        /// figure.
        /// </summary>
        public void SetValue2(float v) {
            d_value2 = v;
        }

        /// <summary>
        /// Sets the small square beside the PPM bar, the upper edge of the gauge's green part, and
        /// the angle about 'z' for the orientation figure.
        /// </summary>
        public void SetValue3(float v) {
            d_value3 = v;
        }

        /// <summary>
        /// Horizontal centre as a fraction of r.Width. For the dials, the gauge and the orientation
        /// figure it also bounds the radius, since im is r.Width times the smaller of this and
        /// d_radius.
        /// </summary>
        public void SetPosition(float v) {
            d_position = v;
        }

        /// <summary>
        /// Dial radius as a fraction of r.Width, used by the dials, the gauge and the orientation
        /// figure; the bars and the decorative ring ignore it.
        /// </summary>
        public void SetRadius(float v) {
            d_radius = v;
        }

        /// <summary>
        /// Draws nothing while r has no positive width and height, which is the case before any
        /// Assign. Readings are read from the fields at this point, so the Set methods may be
        /// called in any order beforehand.
        /// </summary>
        public void Draw() {
            // Any exception from a drawing routine is caught and dropped. Whatever was drawn
            // before it stays on the surface, and Draw returns normally.
            try {
                if (r.Width > 0 && r.Height > 0) {
                    switch (scale_type) {
                        case scale_type_enum.scale_simple:
                            DrawSimpleScale(d_position, d_value);
                            break;
                        case scale_type_enum.scale_ppm:
                            DrawPPMScale(d_position, d_value);
                            break;
                        case scale_type_enum.scale_compass:
                            DrawCompass(d_position, d_radius, d_value);
                            break;
                        case scale_type_enum.scale_bearing:
                            DrawBearing(d_position, d_radius, d_value);
                            break;
                        case scale_type_enum.scale_pitch:
                            DrawPitch(d_position, d_radius, d_value);
                            break;
                        case scale_type_enum.scale_roll:
                            DrawRoll(d_position, d_radius, d_value);
                            break;
                        case scale_type_enum.scale_gauge:
                            DrawGauge(d_position, d_radius, d_value);
                            break;
                        case scale_type_enum.scale_idle_decorative:
                            // The decorative ring gets fixed centre and radius arguments and
                            // d_value2 as its time, rather than d_position or d_radius.
                            DrawDecorativeScale(0.5f, 0.5f, 1f, d_value, d_value2);
                            break;
                        case scale_type_enum.scale_orientation:
                            DrawOrientationRPY(d_position, d_radius);
                            break;
                    }
                }
            } catch (Exception) {
            }
        }
    }
}
