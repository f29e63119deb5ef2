/*
 * Holds one sampled series whose x values are the sample indexes, and draws a chosen fraction of
 * it into a rectangle, either as a polyline or as eight colored bands for the bits of a flag byte.
 * Calls must follow an order: SetData (with SetType after it, because SetData resets the type),
 * SetDisplayRect and SetTimeLineSpan, then FindMinmaxX, FindMinmaxY and ProjectDataToScreen, and
 * only then the Display methods. FindMinmaxX fixes the visible index range that the next two steps
 * read. ProjectDataToScreen fills the tick steps, scale factors and thinned screen points that
 * DisplayFrame and DisplayGraph draw.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace autopilot_control_panel
{
	public class log_dataset
	{
		/// <summary>
		/// After SetData, raw_data_x[i] == i, so the x axis counts samples.
		/// </summary>
		public float[] raw_data_x = new float[1];
		public float[] raw_data_y = new float[1];
		/// <summary>
		/// Distance from the first x to the last, which is length − 1; for example, 101 samples
		/// give 100.
		/// </summary>
		private float raw_data_timespan;
		
		private float[] screen_data_x = new float[1];
		private float[] screen_data_y = new float[1];
		
		private float[] screen_data_raw_y = new float[1];
		
		/// <summary>
		/// Screen-space points after projection and thinning; DisplayGraph draws these and
		/// GetNumPoints counts them.
		/// </summary>
		private float[] screen_data_simplified_x = new float[1];
		private float[] screen_data_simplified_y = new float[1];
		
		public log_dataset_type raw_data_type = log_dataset_type.y_dataset;
		
		/// <summary>
		/// The visible window, as fractions from 0 to 1 of raw_data_timespan.
		/// </summary>
		public float timeline_left = 0.0f;
		public float timeline_right = 1.0f;
		
		private Rectangle DisplayRect;
		
		private minmax_struct_float global_minmax_y;
		/// <summary>
		/// Replaces minmax_y when use_fixed_minmax is set, in both ProjectDataToScreen and
		/// DisplayFrame.
		/// </summary>
		private minmax_struct_float fixed_minmax_y;
		public minmax_struct_float minmax_y;
		private minmax_struct_float minmax_x;
		
		/// <summary>
		/// Inclusive index range of the visible samples, set by FindMinmaxX and read by FindMinmaxY
		/// and ProjectDataToScreen.
		/// </summary>
		private minmax_struct_int minmax_x_indexes;
		
		
		/// <summary>
		/// Pixel margins between DisplayRect and the plot area; the left one leaves room for the 58
		/// px wide y labels.
		/// </summary>
		float y_margin_top = 10.0f;
		float y_margin_bottom = 30.0f;
		public float x_margin_left = 60.0f;
		public float x_margin_right = 10.0f;
		
		/// <summary>
		/// Pixels per data unit on each axis. ProjectDataToScreen sets them and DisplayFrame reuses
		/// them, so grid lines line up with the data.
		/// </summary>
		private float x_scale_factor;
		private float y_scale_factor;
		
		public bool HighQuality = false;
		
		private bool use_fixed_minmax = false;
		
		private string y_scale_steps_string = "F3";
		private string x_scale_steps_string = "F3";
		
		public float y_scale_step = scale_steps[0];
		public float y_scale_start= scale_steps[0];
		
		public float x_scale_step = scale_steps[0];
		public float x_scale_start= scale_steps[0];
		
		public string Name;
		public string LocalizedName;
		public string LocalizedUnits;
		
		private static Font  scalefont     = new System.Drawing.Font(FontFamily.GenericSansSerif, 8, System.Drawing.FontStyle.Regular);
		private static Font  scalefont_bold= new System.Drawing.Font(FontFamily.GenericSansSerif, 8, System.Drawing.FontStyle.Bold);
		private static Font  bitfieldfont  = new System.Drawing.Font(FontFamily.GenericSansSerif, 8, System.Drawing.FontStyle.Regular);
		
	
		/// <summary>
		/// One color and one label per flag bit, indexed by bit number 0–7.
		/// </summary>
		private static Color[]  bitfield_colors = {Color.Red, Color.Green, Color.Blue, Color.DarkViolet, Color.DimGray, Color.DarkOrange, Color.Teal, Color.Black};
		private static string[] bitfield_strings = {"нет RC связи", "стабилизация", "автовозврат", "форсир. газ", "авар. посадка", "нет данных GPS", "круиз-контроль", "полет по точкам"};

		
		/// <summary>
		/// Tick steps in a 1-2-5 sequence. The searches in ProjectDataToScreen walk upward through
		/// this array and stop at the last entry, so 5000 is the largest step.
		/// </summary>
		private static float[] scale_steps = {0.00005f, 0.0001f, 0.0002f, 0.0005f,
			                                  0.001f, 0.002f, 0.005f, 0.01f,
			                                  0.02f, 0.05f, 0.1f, 0.2f,
			                                  0.5f, 1.0f, 2.0f, 5.0f,
			                                  10.0f, 20.0f, 50.0f, 100.0f,
			                                  200.0f, 500.0f, 1000.0f, 2000.0f, 5000.0f};
		/// <summary>
		/// Number format for the step at the same index of scale_steps, so finer steps show more
		/// decimals.
		/// </summary>
		private static string[] scale_steps_strings = {"F4", "F4", "F4", "F4",
														"F3", "F3", "F3", "F2",
														"F2", "F2", "F1", "F1",
														"F1", "F0", "F0", "F0",
														"F0", "F0", "F0", "F0",
														"F0", "F0", "F0", "F0", "F0"};
		
		
		
		/// <summary>
		/// Replaces the samples with the first length values of data_y and sets each x to its
		/// index. A length below 1 leaves everything unchanged.
		/// </summary>
		public void SetData(float[] data_y, int length)
		{
			if (length < 1)
				return;
				
			if (data_y != null)
			{
				Array.Resize(ref raw_data_x, length);
				int i;
				for (i=0; i<length; i++)
				{
					raw_data_x[i] = i;
				}
				
				Array.Resize(ref raw_data_y, length);
				Array.Copy(data_y, raw_data_y, length);
				// Extremes over the whole series, seeded with the first value so that any sign
				// works.
				this.global_minmax_y.fmin = data_y[0];
				this.global_minmax_y.fmax = data_y[0];
				
				for (i=0; i<length; i++)
				{
					if (data_y[i] < global_minmax_y.fmin)
						global_minmax_y.fmin = data_y[i];
					if (data_y[i] > global_minmax_y.fmax)
						global_minmax_y.fmax = data_y[i];
				}
			}

			raw_data_timespan = raw_data_x[length - 1] - raw_data_x[0];
			// Resets the type, so a bitfield series must call SetType after SetData.
			raw_data_type = log_dataset_type.y_dataset;
		}
		
		public void SetType(log_dataset_type data_type)
		{
			this.raw_data_type = data_type;
		}
		
		public void SetDisplayRect(Rectangle rect)
		{
			DisplayRect = rect;
		}

		/// <summary>
		/// Right is raised to left before clamping to 0..1. For example, (0.7, 0.3) gives 0.7..0.7,
		/// and (0.2, 1.5) gives 0.2..1.0.
		/// </summary>
		public void SetTimeLineSpan(float le, float re)
		{
			timeline_left = le;
			timeline_right = re;
			
			if (timeline_right < timeline_left)
				timeline_right = timeline_left;
			
			if (timeline_left < 0)
				timeline_left = 0;
			if (timeline_left > 1.0f)
				timeline_left = 1.0f;
			if (timeline_right > 1.0f)
				timeline_right = 1.0f;
		}
		
		public void SetFixedMinMax(float min, float max)
		{
			fixed_minmax_y.fmin = min;
			fixed_minmax_y.fmax = max;
		}

		public void UseFixedMinMax(bool ufmm)
		{
			use_fixed_minmax = ufmm;
		}
		

		/// <summary>
		/// Turns the fractional window into x values, then walks forward to their indexes. Because
		/// x equals the index, a timespan of 100 with window 0.25..0.5 gives min_x 25, max_x 50,
		/// imin 25 and imax 50.
		/// </summary>
		public void FindMinmaxX()
		{
			float min_x = (float)raw_data_timespan * timeline_left;
			float max_x = (float)raw_data_timespan * timeline_right;

			minmax_x.fmin = min_x;
			minmax_x.fmax = max_x;
			
			minmax_x_indexes.imin = 0;
			float temp = 0.0f;
			while (temp < min_x && temp < raw_data_x.Length)
			{
				minmax_x_indexes.imin++;
				temp = raw_data_x[minmax_x_indexes.imin];
			}

			minmax_x_indexes.imax = minmax_x_indexes.imin;
			while (temp < max_x && temp < raw_data_x.Length)
			{
				minmax_x_indexes.imax++;
				temp = raw_data_x[minmax_x_indexes.imax];
			}
		}

		/// <summary>
		/// Takes min and max over the inclusive visible range, then pads them, first by 0.05 on
		/// each side and then by 5% of the new span. For example, 10..20 becomes 9.95..20.05 (span
		/// 10.1) and then about 9.445..20.555. Bitfields ignore the data and get −0.055..0.055.
		/// </summary>
		public void FindMinmaxY()
		{
			minmax_y.fmin = raw_data_y[minmax_x_indexes.imin];
			minmax_y.fmax = raw_data_y[minmax_x_indexes.imin];

			for (int i=minmax_x_indexes.imin; i<=minmax_x_indexes.imax; i++)
			{
				if (raw_data_y[i] < minmax_y.fmin)
					minmax_y.fmin = raw_data_y[i];
				if (raw_data_y[i] > minmax_y.fmax)
					minmax_y.fmax = raw_data_y[i];
			}
			
			if (raw_data_type == log_dataset_type.bitfield_dataset)
			{
				minmax_y.fmin = 0.0f;
				minmax_y.fmax = 0.0f;
			}
			
			// The fixed 0.05 keeps the span non-zero when all values are equal, so the y scale
			// factor stays finite.
			minmax_y.fmax += 0.05f;
			minmax_y.fmin -= 0.05f;
			
			float delta = minmax_y.fmax - minmax_y.fmin;
			minmax_y.fmin -= delta * 0.05f;
			minmax_y.fmax += delta * 0.05f;
		}

		/// <summary>
		/// Needs at least two samples and the index range from FindMinmaxX. It copies the visible
		/// slice, chooses tick steps, maps the points to pixels and thins them in two passes.
		/// </summary>
		public void ProjectDataToScreen()
		{
			if (raw_data_y == null)
				return;
			if (raw_data_y.Length < 2)
				return;
				
			int i;
			minmax_struct_float mmf;
			
			if (use_fixed_minmax == false)
			{
				mmf.fmin = minmax_y.fmin;
				mmf.fmax = minmax_y.fmax;
			}
			else
			{	
				mmf.fmin = fixed_minmax_y.fmin;
				mmf.fmax = fixed_minmax_y.fmax;
			}

			// The visible slice holds imax − imin + 1 samples, with both ends included.
			Array.Resize(ref screen_data_x, minmax_x_indexes.imax - minmax_x_indexes.imin + 1);
			Array.Resize(ref screen_data_y, minmax_x_indexes.imax - minmax_x_indexes.imin + 1);
			
			Array.Copy(raw_data_x, minmax_x_indexes.imin, screen_data_x, 0, minmax_x_indexes.imax - minmax_x_indexes.imin + 1);
			Array.Copy(raw_data_y, minmax_x_indexes.imin, screen_data_y, 0, minmax_x_indexes.imax - minmax_x_indexes.imin + 1);
			
			// Starting at index 13 (step 1.0) keeps x ticks on whole samples. The loop stops at
			// the first step whose spacing, step·width/range, reaches 40 px; a plot width of 800
			// and a range of 100 need step ≥ 5, so 5 is chosen. A width below 50 is treated as 50.
			i = 13;
			float ix = minmax_x.fmax - minmax_x.fmin;
			while (( scale_steps[i] * Math.Max(50, DisplayRect.Width  - x_margin_left - x_margin_right)/ 40.0f) < Math.Max(ix, 1.0f))
			{
				i++;
				if (i == scale_steps.Length - 1)
					break;
			}
				
			x_scale_step = scale_steps[i];
			// Rounds the window start to the nearest multiple of the step: fmin 27 with step 5
			// gives floor(5.9)·5 = 25, and fmin 28 gives floor(6.1)·5 = 30. DisplayFrame skips any
			// tick that falls outside the plot.
			x_scale_start = (float)(x_scale_step * Math.Floor((minmax_x.fmin + (x_scale_step * 0.5f)) / x_scale_step));
			x_scale_steps_string = scale_steps_strings[i];
				
			// The +1 and the small epsilon keep the divisor positive when the window or the series
			// has zero width.
			x_scale_factor = (float)((DisplayRect.Width  - x_margin_left - x_margin_right) / ((timeline_right - timeline_left + 0.00001f) * raw_data_timespan + 1.0f));
			y_scale_factor = (float)((DisplayRect.Height - y_margin_top - y_margin_bottom) / (mmf.fmax - mmf.fmin + 0.0001f));
				
			// The floor keeps the factor positive when the plot height left after the margins is
			// zero or negative.
			if (y_scale_factor < 0.0001f)
				y_scale_factor = 0.0001f;

			// Y ticks start from the smallest step and need 30 px spacing. For example, 260 px of
			// plot height and a range of 10.1 need step ≥ 10.1·30/260 ≈ 1.17, so 2 is chosen.
			i = 0;
			ix = mmf.fmax - mmf.fmin;
			while ((scale_steps[i] * Math.Max(50, DisplayRect.Height - y_margin_top - y_margin_bottom)/ 30.0f) < ix)
			{
				i++;
				if (i == scale_steps.Length - 1)
					break;
			}
				
			y_scale_step  = scale_steps[i];
			y_scale_start = (float)(y_scale_step * Math.Floor((mmf.fmin + (y_scale_step * 0.5f)) / y_scale_step));
			y_scale_steps_string = scale_steps_strings[i];
			
			Array.Resize(ref screen_data_simplified_x, screen_data_x.Length);
			Array.Resize(ref screen_data_simplified_y, screen_data_x.Length);
			
			Array.Copy(screen_data_x, screen_data_simplified_x, screen_data_x.Length);
			Array.Copy(screen_data_y, screen_data_simplified_y, screen_data_x.Length);
			
			// projecting temporary points onto screen
			for (i=0; i<screen_data_x.Length; i++)
			{
				// x is shifted so the window start lands on x_margin_left. y is flipped so larger
				// values appear higher, with mmf.fmax at y_margin_top. Bitfield y values stay as
				// raw flag bytes so DisplayGraph can decode them.
				screen_data_simplified_x[i] -= timeline_left * raw_data_timespan;
				screen_data_simplified_x[i] *= x_scale_factor;
				screen_data_simplified_x[i] += x_margin_left;
				
				if (raw_data_type != log_dataset_type.bitfield_dataset)
				{
					screen_data_simplified_y[i] = mmf.fmax - screen_data_simplified_y[i];
					screen_data_simplified_y[i] *= y_scale_factor;
					screen_data_simplified_y[i] += y_margin_top;
				}
			}
			
			// First pass, for line data only: a point is kept when it moves more than 2 px
			// vertically, or more than 2 px to the right of the last kept point. It compacts in
			// place, since the write index never passes the read index.
			int simplified_i  = 0;
			float last_x = 0.0f;
			float last_y = 0.0f;
			
			if (raw_data_type != log_dataset_type.bitfield_dataset)
			{
				for (i=0; i<screen_data_simplified_x.Length; i++)
				{
					float x = screen_data_simplified_x[i];
					float y = screen_data_simplified_y[i];
					if ((Math.Abs(last_y - y) > 2.0f) ||
					    ((last_x - x) < -2.0f))
					{
						last_x = x;
						last_y = y;
						
						screen_data_simplified_x[simplified_i] = x;
						screen_data_simplified_y[simplified_i] = y;
						simplified_i++;
					}
				}
				Array.Resize(ref screen_data_simplified_x, simplified_i);
				Array.Resize(ref screen_data_simplified_y, simplified_i);
			}
			
			simplified_i = 0;
			
			// Second pass: a point is kept when the slope to its successor differs from the last
			// kept slope by more than 0.1, when it lies over 25 px past the last kept x, when it
			// is the first point, or when it is near the end. Straight runs collapse, but long
			// flat stretches still get points.
			float last_d = 1.0f;
			last_x = 0.0f;
			for (i=0; i<screen_data_simplified_x.Length - 1; i++)
			{
				
				float d = (screen_data_simplified_y[i+1] - screen_data_simplified_y[i]) / (screen_data_simplified_x[i+1] - screen_data_simplified_x[i]);
				
				float x = screen_data_simplified_x[i];
				if (Math.Abs(d - last_d) > 0.1f || x - last_x > 25 || i == 0 || i >= screen_data_simplified_x.Length - 3)
				{
					screen_data_simplified_x[simplified_i] = screen_data_simplified_x[i];
					screen_data_simplified_y[simplified_i] = screen_data_simplified_y[i];
					
					last_d = d;
					last_x = x;
					simplified_i++;
				}
			}
			
			// The last visible point is appended after the kept ones, so the result has
			// simplified_i + 1 entries.
			if (screen_data_simplified_x.Length > 0)
			{
				screen_data_simplified_x[simplified_i] = screen_data_simplified_x[screen_data_simplified_x.Length - 1];
				screen_data_simplified_y[simplified_i] = screen_data_simplified_y[screen_data_simplified_x.Length - 1];
			}
			
			simplified_i++;
			Array.Resize(ref screen_data_simplified_x, simplified_i);
			Array.Resize(ref screen_data_simplified_y, simplified_i);
		}
		
		public void ClearGraphics(ref BufferedGraphics rg, Color c)
		{
			rg.Graphics.Clear(c);
		}
		
		/// <summary>
		/// Draws the points from ProjectDataToScreen; with fewer than two points it draws nothing.
		/// </summary>
		public void DisplayGraph(ref BufferedGraphics rg, Color c)
		{
			System.Drawing.PointF[] pp = new System.Drawing.PointF[screen_data_simplified_x.Length];
			Pen xp;
			int i;
			
			if (screen_data_simplified_x.Length < 2)
				return;
			
			if (HighQuality == true)
				rg.Graphics.SmoothingMode = SmoothingMode.HighQuality;
			else
				rg.Graphics.SmoothingMode = SmoothingMode.HighSpeed;
			
			if (raw_data_type == log_dataset_type.y_dataset)
			{
				xp = new Pen(c, -1);
				for (i=0; i<screen_data_simplified_x.Length; i++)
				{
					pp[i].X = screen_data_simplified_x[i];
					pp[i].Y = screen_data_simplified_y[i];
				}
				rg.Graphics.DrawLines(xp, pp);
				xp.Dispose();
			}
			
			// Each segment i→i+1 reads the flag byte of point i and draws a 4 px band for every
			// set bit j, placed j·4 px above the bottom margin. For example, value 5 sets bits 0
			// and 2, giving bands at 0 and 8 px. The +1 on the end x closes gaps between adjacent
			// segments.
			if (raw_data_type == log_dataset_type.bitfield_dataset)
			{
				Pen[] channel_pens = new Pen[8];
				
				for (i=0; i<8; i++)
					channel_pens[i] = new Pen(bitfield_colors[i], 4);
				
				int value;
				
				rg.Graphics.SmoothingMode = SmoothingMode.HighSpeed;
				
				for (i=0; i<screen_data_simplified_x.Length - 1; i++)
				{
					value = (int)screen_data_simplified_y[i];
					
					for (int j=0; j<8; j++)
					{
						if ((value & (1 << j)) > 0)
						{
							rg.Graphics.DrawLine(channel_pens[j], screen_data_simplified_x[i], (float)DisplayRect.Height - y_margin_bottom - j * 4.0f, screen_data_simplified_x[i + 1] + 1.0f, (float)DisplayRect.Height - y_margin_bottom - j * 4.0f);
						}
					}
				}
				
				// Legend below the bands: the plot width is split into eight equal cells, one per
				// bit, and a label that does not fit is trimmed with an ellipsis.
				for (i=0; i<8; i++)
				{
					Brush tb = new SolidBrush(bitfield_colors[i]);
					
					pp[0].X = x_margin_left + i * (DisplayRect.Width - (int)x_margin_left - (int)x_margin_right) / 8;
					pp[0].Y = (float)(DisplayRect.Height - 14);
					
					Rectangle rt = new Rectangle((int)pp[0].X, (int)pp[0].Y, ((int)DisplayRect.Width - (int)x_margin_left - (int)x_margin_right) / 8, 20);
					
					StringFormat sf = new StringFormat();
					sf.Alignment = StringAlignment.Near;
					sf.FormatFlags =StringFormatFlags.FitBlackBox | StringFormatFlags.LineLimit;
					sf.Trimming = StringTrimming.EllipsisCharacter;
					
					rg.Graphics.DrawString(bitfield_strings[i], bitfieldfont, tb, rt, sf);
					tb.Dispose();
					sf.Dispose();
				}
				
				for (i=0; i<8; i++)
					channel_pens[i].Dispose();
				
				// Restores the mode chosen by HighQuality, because the bands forced HighSpeed.
				if (HighQuality == true)
					rg.Graphics.SmoothingMode = SmoothingMode.HighQuality;
				else
					rg.Graphics.SmoothingMode = SmoothingMode.HighSpeed;
			}
			
		}
		
		/// <summary>
		/// Draws the grid, tick labels and border from the steps and factors set by
		/// ProjectDataToScreen, and picks the y range the same way it does so that grid and data
		/// agree.
		/// </summary>
		public void DisplayFrame(ref BufferedGraphics rg)
		{
			Pen pen_scale = new Pen(Color.FromArgb(128,128,128));
			Pen pen_frame = new Pen(Color.FromArgb(128,128,128));
			Brush scale_brush = new SolidBrush(Color.FromArgb(128,128,128));
			Brush scale_brush_bold = new SolidBrush(Color.FromArgb(0,0,0));
			
			pen_scale.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
			
			rg.Graphics.SmoothingMode = SmoothingMode.None;
			
			float x;
			float y;
			
			RectangleF rt = new RectangleF(0, 0, 58, 10);
			
			StringFormat sf = new StringFormat();
			sf.Alignment = StringAlignment.Far;
			sf.FormatFlags = StringFormatFlags.NoClip;

			minmax_struct_float mmf;
				
			if (use_fixed_minmax == false)
			{	
				mmf.fmin = minmax_y.fmin;
				mmf.fmax = minmax_y.fmax;
			}
			else
			{
				mmf.fmin = fixed_minmax_y.fmin;
				mmf.fmax = fixed_minmax_y.fmax;
			}
			
			// Y ticks run from y_scale_start until one step past the top of the range. Positions
			// are measured upward from the bottom margin, and ticks outside the plot are skipped.
			for (int i=0; y_scale_start + y_scale_step * i < mmf.fmax + y_scale_step; i++)
			{
				y = (float)DisplayRect.Height - y_margin_bottom - (y_scale_start + y_scale_step * i - mmf.fmin) * y_scale_factor;
				
				if (y >= y_margin_top && y <= (float)DisplayRect.Height - y_margin_bottom)
				{
					rt.X = -1;
					rt.Y = y - 5;
				
					if (y_scale_start + y_scale_step * i == 0)
						rg.Graphics.DrawString((y_scale_start + y_scale_step * i).ToString(y_scale_steps_string), scalefont_bold, scale_brush_bold, rt, sf);
					else
						rg.Graphics.DrawString((y_scale_start + y_scale_step * i).ToString(y_scale_steps_string), scalefont, scale_brush, rt, sf);

					rg.Graphics.DrawLine(pen_scale, x_margin_left, y, (float)DisplayRect.Width - x_margin_right, y);
					
					rg.Graphics.DrawLine(pen_frame, x_margin_left - 2, y, x_margin_left + 2, y);
				}
			}
			for (int i=0; x_scale_start + x_scale_step * i < minmax_x.fmax + x_scale_step; i++)
			{
				// minmax_x.fmin equals timeline_left·raw_data_timespan, the same offset used when
				// projecting the points.
				x = x_margin_left + ((float)x_scale_start + x_scale_step * i - minmax_x.fmin) * x_scale_factor;

				if (x >= x_margin_left && x <= (float)DisplayRect.Width - x_margin_right)
				{
					// The right-aligned 58 px box starts 36 px left of the tick, so the label ends
					// 22 px to the right of it.
					rt.X = x - 36;
					rt.Y = (float)DisplayRect.Height - y_margin_bottom + 5;
				
					rg.Graphics.DrawString((x_scale_start + x_scale_step * i).ToString(x_scale_steps_string), scalefont, scale_brush, rt, sf);

					rg.Graphics.DrawLine(pen_scale, x, y_margin_top, x, (float)DisplayRect.Height - y_margin_bottom);
					
					rg.Graphics.DrawLine(pen_frame, x, (float)DisplayRect.Height - y_margin_bottom - 2, x, (float)DisplayRect.Height - y_margin_bottom + 2);
				}
				
			}
			
			rg.Graphics.DrawLine(pen_frame, x_margin_left, y_margin_top,                  x_margin_left,                         (float)DisplayRect.Height - y_margin_bottom);
			rg.Graphics.DrawLine(pen_frame, (float)DisplayRect.Width - x_margin_right, y_margin_top, (float)DisplayRect.Width - x_margin_right, (float)DisplayRect.Height - y_margin_bottom);
			rg.Graphics.DrawLine(pen_frame, x_margin_left,                          y_margin_top, (float)DisplayRect.Width - x_margin_right, y_margin_top);
			rg.Graphics.DrawLine(pen_frame, x_margin_left, (float)DisplayRect.Height - y_margin_bottom, (float)DisplayRect.Width - x_margin_right, (float)DisplayRect.Height- y_margin_bottom);
			
			pen_scale.Dispose();
			pen_frame.Dispose();
			scale_brush.Dispose();
			scale_brush_bold.Dispose();
			sf.Dispose();
		}
		
		/// <summary>
		/// Draws legend row number index, 15 px per row below the top margin: a color square and
		/// the name, padded with spaces to clear the square. Bitfields instead show eight 1.25 px
		/// stripes in the bit colors, with black text.
		/// </summary>
		public void DisplayName(ref BufferedGraphics rg, Color c, int index)
		{
			Brush name_brush = new SolidBrush(c);
			
			RectangleF name_rt = new RectangleF(x_margin_left + 3, y_margin_top + (index * 15) + 1, 300, 15f);
			RectangleF name_rt2 = new RectangleF(x_margin_left + 7, y_margin_top + (index * 15) + 3, 10, 10f);
			
			StringFormat name_sf = new StringFormat();
			name_sf.Alignment = StringAlignment.Near;
			name_sf.LineAlignment = StringAlignment.Center;
			name_sf.FormatFlags = StringFormatFlags.NoClip;

			if (raw_data_type != log_dataset_type.bitfield_dataset)
			{	
				rg.Graphics.FillRectangle(name_brush, name_rt2);
				rg.Graphics.DrawString("      " + Name, scalefont, name_brush, name_rt, name_sf);
			}
			else
			{
				for (int i=0; i<8; i++)
				{
					name_rt2.X = x_margin_left + 7 + (i * 1.25f);
					name_rt2.Y = y_margin_top + (index * 15) + 3;
					name_rt2.Width = 1.25f;
					name_rt2.Height = 10;
				
					Brush bt = new SolidBrush(bitfield_colors[i]);
					rg.Graphics.FillRectangle(bt, name_rt2);
					bt.Dispose();
				}
				
				Brush bt2 = new SolidBrush(Color.Black); 
				rg.Graphics.DrawString("      " + Name, scalefont, bt2, name_rt, name_sf);
				bt2.Dispose();
			}
			name_brush.Dispose();
			name_sf.Dispose();
		}

		/// <summary>
		/// Counts the thinned points, so the value reflects the last ProjectDataToScreen call.
		/// </summary>
		public int GetNumPoints()
		{
			return screen_data_simplified_x.Length;
		}
	}
}
