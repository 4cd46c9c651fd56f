using System;
using System.Drawing;
using System.Windows.Forms;

namespace Workspaces
{
	/// <summary>
	/// The tile for one top-level window. It raises StartDrag, Drag and StopDrag for the Pager.
	/// </summary>
	public class WindowRep : System.Windows.Forms.UserControl
	{
		public event EventHandler StartDrag;
		public event EventHandler StopDrag;
		public event EventHandler Drag;

		private int drag_offsetX;
		private int drag_offsetY;
		private int drag_oldX;
		private int drag_oldY;

		private const int move_timerIntervalMs = 10;
		private const int move_totalTimeMs = 1000;
		private bool isMoving;
		private System.Windows.Forms.Timer move_Timer; // For animations
		private System.Drawing.Point move_Start;
		private System.Drawing.Point move_Dest;
		private int move_curTime;

		/// <summary>
		/// Given in parent coordinates. The right and bottom clamps run after the left and top
		/// ones, so they win when the tile is larger than the rectangle.
		/// </summary>
		public System.Drawing.Rectangle ConstraintRect; // To avoid the window to get out of the workspace rect.
		
		public int hWnd;
		public bool isDragging = false;
		public int workspaceId;
		public System.Drawing.Bitmap wndIcon;

		public WindowRep(int x, int y, int wid, int ht, int wsId)
		{
			this.Left = x;
			this.Top = y;
			this.Width = wid;
			this.Height = ht;
			this.workspaceId = wsId;
			isMoving = false;

			// ResizeRedraw repaints the whole tile on resize, so the border is redrawn along every
			// edge.
			this.SetStyle( ControlStyles.ResizeRedraw, true );
		}

		protected virtual void OnStartDrag(EventArgs e)
		{
			if(StartDrag != null) StartDrag(this, e);
		}

		protected virtual void OnStopDrag(EventArgs e)
		{
			if(StopDrag != null) StopDrag(this, e);
		}

		protected virtual void OnDrag(EventArgs e)
		{
			if(Drag != null) Drag(this, e);
		}

		
		private void DrawIt(Graphics g)
		{
			// Draw a nice representation
			Rectangle r = new Rectangle(0, 0, this.Width, this.Height);

			if(isDragging) 
			{
				g.FillRectangle(Brushes.DarkBlue, r);
				using(Pen p = new Pen(Brushes.Black, 2)) g.DrawRectangle(p, r);
			}
			else 
			{
				g.FillRectangle(Brushes.LightGray, r);
				using(Pen p = new Pen(Brushes.SlateGray, 2)) g.DrawRectangle(p, r);
			}

			// Draw the icon, if available
			if(wndIcon != null && this.Width >= wndIcon.Width && this.Height >= wndIcon.Height)
				g.DrawImage(wndIcon, new Point((this.Width - wndIcon.Width) / 2, 
					(this.Height - wndIcon.Height) / 2));

		}

		protected override void OnPaint(System.Windows.Forms.PaintEventArgs e) 
		{
			base.OnPaint(e);
			DrawIt(e.Graphics);
		}

		// EVENTS

		protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs e) 
		{
			base.OnMouseDown(e);

			// A press is ignored while a drag or animation is already running.
			if(!isDragging && !isMoving)
			{
				isDragging = true;

				// Save the old coordinates
				this.drag_oldX = this.Left;
				this.drag_oldY = this.Top;

				// The grip point inside the tile, kept so the tile follows the pointer without
				// jumping.
				this.drag_offsetX = e.X;
				this.drag_offsetY = e.Y;
				OnStartDrag(EventArgs.Empty);

				// When you drag a window you take it to the top
				this.BringToFront();	
				
				// Enough waiting. Let's draw
				this.Invalidate();
			}
		}
		protected override void OnMouseUp(System.Windows.Forms.MouseEventArgs e) 
		{
			base.OnMouseUp(e);
			if(isDragging)
			{
				isDragging = false;
				// The tile returns to its start before StopDrag fires, because the Pager shifts it
				// between squares from that position.
				this.Left = drag_oldX;
				this.Top = drag_oldY;
				OnStopDrag(EventArgs.Empty);

				this.Invalidate();
			}
		}

		protected override void OnMouseMove(System.Windows.Forms.MouseEventArgs e) 
		{
			base.OnMouseMove(e);
			if(isDragging)
			{
				// The MouseEventArgs is passed on unchanged; Pager.Wnd_Drag casts it back.
				// Raised before the move, while e is still relative to the tile's Left and Top.
				OnDrag(e);

				// Set new coords
				int x = Math.Max(ConstraintRect.Left, e.X + Left - drag_offsetX);
				int y = Math.Max(ConstraintRect.Top, e.Y + Top - drag_offsetY);
				
				if(x + this.Width >= ConstraintRect.Right ) 
				{
					x = ConstraintRect.Right - this.Width;
				}

				if(y + this.Height>= ConstraintRect.Bottom) 
				{
					y = ConstraintRect.Bottom - this.Height;
				}

				this.Left = x;
				this.Top = y;
			}
		}

		// Kinematic evolution ;-)

		private int EaseIn(double t, int start, int distance)
		{
			// For example, t 0.5, start 10 and distance 40 give 10 + 0.25 × 40 = 20.
			return (int)(start + t*t*distance);
		}

		private void MoveIt(Object sender, System.EventArgs e)
		{
			this.Left = EaseIn((double)move_curTime/move_totalTimeMs, move_Start.X, move_Dest.X - move_Start.X);
			this.Top = EaseIn((double)move_curTime/move_totalTimeMs, move_Start.Y, move_Dest.Y - move_Start.Y);

			if(move_curTime >= move_totalTimeMs)
			{
				move_Timer.Stop();
				move_Timer.Dispose();
				isMoving = false;
				this.Left = move_Dest.X;
				this.Top = move_Dest.Y;
			}
			move_curTime += move_timerIntervalMs;
		}

		// Allows to show the window on the screen. It has no effect if
		// the window is not in the active workspace.
		public void ShowWin()
		{
			// Calls ShowWindow with SW_SHOW on the tracked handle, whichever workspace is
			// selected; the result is ignored.
			Win32.ShowWindow(new System.IntPtr(hWnd), Win32.SW_SHOW);
		}

		// Hides the window
		public void HideWin()
		{
			// Once hidden, the window fails IsWindowVisible, which is why PutWindows prunes only
			// the selected workspace.
			Win32.ShowWindow(new System.IntPtr(hWnd), Win32.SW_HIDE);
		}
	}
}
