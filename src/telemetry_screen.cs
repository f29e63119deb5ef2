using System;
using System.Drawing;

namespace autopilot_control_panel {
	public class telemetry_screen {
		Rectangle r;
		Graphics g;
		Bitmap b;
		
		public telemetry_screen() {
			b = new Bitmap( 1000, 1000, System.Drawing.Imaging.PixelFormat.Format32bppArgb );
		}

		public void Assign( Graphics ig, Rectangle ir, int imx, int imy ) {
			r = ir;
			r.X = ir.X+imx;
			r.Y = ir.Y+imy;
			// Margins come off both sides, so a 200-wide panel with imx 10 gives width 180,
			// starting at X+10.
			r.Width = ir.Width - imx*2;
			r.Height = ir.Height - imy*2;
			g = ig;
		}

		public void draw() {
			for( int i=0; i<Math.Min(r.Width, b.Width); i++ ) {
				for( int j=0; j<Math.Min(r.Height, b.Height); j++ ) {
					// Pixels are filled only up to the bitmap's 1000x1000 size.
					b.SetPixel( i, j, Color.FromArgb( 255, Convert.ToInt32(i%256), Convert.ToInt32(j%256), 255 ) );
				}
			}
			// The scale left by the previous call is taken off first, so it does not compound.
			g.ResetTransform();
			g.DrawImage( b, r.X, r.Y );
			// Scaling affects only later drawing on g.
			g.ScaleTransform( 1.5f, 1.5f, System.Drawing.Drawing2D.MatrixOrder.Append);
		}

	}
}
