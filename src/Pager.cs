using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Text;

namespace Workspaces
{
	public partial class Pager : System.Windows.Forms.UserControl
	{
		// CONSTANTS
		private const int NumWS = 4;
		private const int WS_Width = 42;
		private const int WS_Height = 32;
		private const int WS_Spacing = 1;
		private const int WS_LeftMargin = 10;
		private const int WS_RightMargin = 10;
		private const int WS_TopMargin = 20;
		private const int WS_Default = 0; // Default Workspace index
		private const int intervalUpdateMs = 500;

		public int initControlWidth;
		public int initControlHeight;

		// Windows contants
		private int ScreenWidth;
		private int ScreenHeight;

		public Workspace[] ws;
		public WndCollection[] wnds;

		System.Windows.Forms.Timer timer;

		/// <summary>
		/// -1 means no workspace is half-highlighted.
		/// </summary>
		private int halfSelectedWS; // This is a workspace over which the
		// window being dragged is located, but it is
		// not the original workspace
		private int selectedWS; // Workspace index
		/// <summary>
		/// draggedWindow is an index into wnds[draggedWindowWS], or -1 when no drag is in progress.
		/// </summary>
		private int draggedWindowWS, draggedWindow;
		
		private int curWS;

		private System.Windows.Forms.Label lab;
		private System.Windows.Forms.ToolTip tip;

		// Required designer variable.
		private System.ComponentModel.Container components = null;

		public Pager()
		{
			InitVariables();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.lab = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// lab
			// 
			this.lab.AutoSize = true;
			this.lab.Font = new System.Drawing.Font("Tahoma", 8.25F, 
				System.Drawing.FontStyle.Bold, 
				System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lab.Location = new System.Drawing.Point(4, 4);
			this.lab.Name = "lab";
			this.lab.Size = new System.Drawing.Size(82, 13);
			this.lab.TabIndex = 0;
			this.lab.Text = "(None)";
			// 
			// Pager
			this.Controls.Add(this.lab);
			this.BackColor = System.Drawing.Color.Empty;
			this.Name = "Pager";
			this.ResumeLayout(false);

		}

		// Start Pager
		public void BuildIt(int w, int h)
		{
				// The squares must exist before BuildWindows and UpdateLayout read ws[i].
				BuildWorkspaces();
				BuildWindows();
				UpdateLayout(w, h);
				// The label is created here rather than in the constructor, so SelectWorkspace,
				// which writes lab.Text, must stay after this call.
				this.InitializeComponent();
				// Highlight the default Workspace
				SelectWorkspace(WS_Default);
		}
		
		private void InitVariables()
		{
			initControlWidth = 191;
			initControlHeight = 151;

			ScreenWidth = Win32.GetSystemMetrics(0); // SM_CXSCREEN = screen width
			ScreenHeight = Win32.GetSystemMetrics(1);

			// Variables
			halfSelectedWS = -1; // No half-selected ws yet
			selectedWS = WS_Default;
			draggedWindow = -1;

            // Every workspace gets its list up front so wnds[i] is never null; ws entries stay
            // null until BuildWorkspaces runs.
            wnds = new WndCollection[NumWS];
			for(int i = 0; i<NumWS; i++)
			{
				wnds[i] = new WndCollection();
			}
			
			ws = new Workspace[NumWS];

			components = new System.ComponentModel.Container();
			tip = new System.Windows.Forms.ToolTip(components);
		}

		// Build the Workspace squares
		private void BuildWorkspaces()
		{
			for(int i = 0; i < NumWS; i++)
			{
				this.AppendWorkspace("Workspace " + (i+1), i);
			}
		}

		public void AppendWorkspace(string name, int where) 
		{
			// where must be 0 to NumWS-1 or the array access throws.
			ws[where] = new Workspace(name); // Create the object representation
					
			ws[where].Width = WS_Width; // Set its size to the predefined value
			ws[where].Height = WS_Height;
					
			// Associate event handlers
			ws[where].Click += new System.EventHandler(WS_Click);

			// Put the Workspace's graphic representation on the control, and send it to
			// the background
			ws[where].SendToBack();
			this.Controls.Add(ws[where]);
		}


		// Build the window representations
		private void BuildWindows()
		{
			// First time puts the windows inside the respecitve containers
			// and draws them
			PutWindows(null, EventArgs.Empty);
			
			// Start the timer
			StartTimer();
		}

		private void StartTimer()
		{
			timer = new System.Windows.Forms.Timer();
			timer.Tick += new System.EventHandler(PutWindows);
			timer.Interval = intervalUpdateMs; // ms between calls to this handler
			timer.Start();
		}

		/// <summary>
		/// Runs on the UI thread through a Forms timer, so it never overlaps the click and drag
		/// handlers. Only the selected workspace is pruned: windows on other workspaces are hidden,
		/// so the visibility check would drop them.
		/// </summary>
		private void PutWindows(object myObject, EventArgs eventArgs)
		{
			// The currently active workspace
			curWS = selectedWS;
			
			// Remove windows that might have closed
			int i;
			for(i = 0; i < wnds[curWS].Count; i++)
				if(!Win32.IsWindow(new System.IntPtr(wnds[curWS][i].hWnd)) ||
                    !Win32.IsWindowVisible(new System.IntPtr(wnds[curWS][i].hWnd)))
				{
					this.Controls.Remove(wnds[curWS][i]);
					wnds[curWS][i].Dispose();
					wnds[curWS].RemoveAt(i);
					// RemoveAt shifts the next tile into slot i, so the same index is checked
					// again.
					i--;
				}

			//////////////////////////// Find all windows
			Win32.EnumWindowsProc ewp = new Win32.EnumWindowsProc(HandleWindow);
			// EnumWindows calls back synchronously, so the local delegate stays alive for the
			// whole enumeration.
			Win32.EnumWindows(ewp, 0);
            int foreWnd = Win32.GetForegroundWindow().ToInt32();
            // Raises the foreground window's tile above overlapping tiles; only the first match is
            // raised.
            for (int j = 0; j < wnds[curWS].Count; j++)
            {
                if (wnds[curWS][j].hWnd == foreWnd)
                {
                    wnds[curWS][j].BringToFront();
                    break;
                }
            }
		}

		/// <summary>
		/// Returns null when no icon is found or the conversion fails; exceptions are swallowed.
		/// </summary>
		public static Bitmap GetWindowSmallIconAsBitmap(int handle)
		{
			try
			{
				IntPtr hWnd = new IntPtr(handle);
            
				// Get the icon for this window            
				int iconHandle; // Get the HANDLE to the icon
				// Tries the small icon from WM_GETICON, then the class small icon, then
				// WM_QUERYDRAGICON. SMTO_ABORTIFHUNG with a 1000 ms timeout limits a hung window
				// to a one-second stall of the UI thread.
				Win32.SendMessageTimeout(hWnd, Win32.WM_GETICON, Win32.ICON_SMALL, 0, 
					Win32.SMTO_ABORTIFHUNG, 1000, out iconHandle);
				IntPtr hIcon = new IntPtr(iconHandle);
            
				// OK Go for the low-level ones if we failed
				if(hIcon == IntPtr.Zero)
				{
					iconHandle = Win32.GetClassLong(hWnd, Win32.GCL_HICONSM);
					hIcon = new IntPtr(iconHandle);
				}
				if(hIcon == IntPtr.Zero)
				{
					Win32.SendMessageTimeout(hWnd, Win32.WM_QUERYDRAGICON, 0, 0, 
						Win32.SMTO_ABORTIFHUNG, 1000, out iconHandle);
					hIcon = new IntPtr(iconHandle);
				}

				if (hIcon == IntPtr.Zero)
					return null;

				try
				{
					return Bitmap.FromHicon(hIcon);
				}
				catch(Exception)
				{
				}
			}
			catch(Exception)
			{
			}
			return null;
		}

		// Puts each ordinary open window on the pager; called by EnumWindows
		private bool HandleWindow(int hWnd, int lParam)
		{
			IntPtr h = new System.IntPtr(hWnd);
			// Skip hidden, minimized and owned windows and those without a system menu
			if(!Win32.IsWindowVisible(h) || Win32.IsIconic(h) || Win32.GetWindow(h, Win32.GW_OWNER) != 0
				|| (Win32.GetWindowLong(h, Win32.GWL_STYLE) & Win32.WS_SYSMENU) == 0)
				return true;

			// Windows of the other workspaces are left where they are
			int i = WindowIsRepresented(curWS, hWnd);
			if(i == -1 && WindowIsRepresented(-1, hWnd) != -1)
				return true;

			// The window's rectangle, scaled from the screen to a square
			Win32.Rect r = new Win32.Rect();
			Win32.GetWindowRect(h, ref r);
			Rectangle b = new Rectangle(ws[curWS].Left + r.left * WS_Width / ScreenWidth,
				ws[curWS].Top + r.top * WS_Height / ScreenHeight,
				r.Width * WS_Width / ScreenWidth, r.Height * WS_Height / ScreenHeight);

			if(i != -1)
			{
				if(!wnds[curWS][i].isDragging)
					wnds[curWS][i].Bounds = b;
				return true;
			}

			WindowRep wnd = new WindowRep(b.X, b.Y, b.Width, b.Height, curWS);
			wnd.hWnd = hWnd;
			wnd.wndIcon = GetWindowSmallIconAsBitmap(hWnd);
			wnd.ConstraintRect = this.ClientRectangle;
			wnd.StartDrag += new System.EventHandler(Wnd_StartDrag);
			wnd.Drag += new System.EventHandler(Wnd_Drag);
			wnd.StopDrag += new System.EventHandler(Wnd_StopDrag);
			tip.SetToolTip(wnd, GetWinTitle(hWnd).ToString());
			wnds[curWS].Add(wnd);
			this.Controls.Add(wnd);
			// Above the squares
			wnd.BringToFront();
			return true;
		}

        /// <summary>
        /// Checks if a window is represented
        /// </summary>
        /// <param name="wspace">The workspace to check. If -1 it is checked in all</param>
        /// <param name="hWnd">Window identifier</param>
        /// <returns>If the window is represented</returns>
        private int WindowIsRepresented(int wspace, int hWnd)
		{
			int i = (wspace == -1 ? 0 : wspace);
			while(i <= (wspace == -1 ? NumWS - 1 : wspace))
			{
				// Check in each workspace
				for(int j = 0; j < wnds[i].Count; j++)
				{
					if(wnds[i][j].hWnd == hWnd)
						return j;
				}
				i++;
			}
			return -1;
		}

		// Moves a window graphically from a workspace to another
		private void MoveWindowToWorkspace(int oldWS, int wndIndex, int newWS) 
		{
			// Cannot move a window within the same workspace
			if(oldWS == newWS) return;

			// Extract the window to move and select the windows in the displayed workspace
			WindowRep move = wnds[oldWS][wndIndex];

			// If it's moved in the curWS then it automatically appears
			// in the representation
			if(this.selectedWS == newWS) move.ShowWin();
			// If it was moved from the curWS then it disappears from there
			if(this.selectedWS == oldWS) move.HideWin();

			// Adjust its position relatively
			move.Left += ws[newWS].Left - ws[oldWS].Left;
			// Together with the Left shift, this keeps the tile's offset inside its square: a tile
			// at Left 15 in a square at 10, moved to a square at 53, ends at 58.
			move.Top += ws[newWS].Top - ws[oldWS].Top;
			move.workspaceId = newWS;

			// .NET Representation
			wnds[oldWS].RemoveAt(wndIndex);
			wnds[newWS].Add(move);
		}

		/// <summary>
		/// Hiding must run before SelectWorkspace, because the loop reads the old selectedWS.
		/// </summary>
		private void ChangeWorkspace(int newWS)
		{
			// Nothing to do if the selected workspace is the same
			// as the current one
			if(newWS == this.selectedWS) return;

			// Hide all the windows of the current workspace
			for(int i = 0; i < wnds[this.selectedWS].Count; i++)
				wnds[this.selectedWS][i].HideWin();
		
			// Show the windows of the new workspace
			this.SelectWorkspace(newWS);
			for(int i = 0; i < wnds[newWS].Count; i++)
				wnds[newWS][i].ShowWin();		
		}


		private StringBuilder GetWinTitle(int hWnd)
		{
			// Read the window title to show in the tooltip
			StringBuilder sb = new StringBuilder(256);
			// 256 includes the terminating null, so titles longer than 255 characters are cut.
			Win32.GetWindowText(new System.IntPtr(hWnd), sb, 256);
			return sb; // Return the window string
		}

		// EVENTS


		// Event fired when the mouse clicks on a Workspace
		public void WS_Click(object sender, System.EventArgs e)
		{
			for(int j = 0; j < NumWS; j++)
			{
				if(sender == ws[j]) 
				{
					ChangeWorkspace(j);
				}
			}
		}

		// Event fired when a window is being dragged by the user
		public void Wnd_Drag(object sender, System.EventArgs e)
		{
			// Moves are ignored unless Wnd_StartDrag recorded a tile. WindowRep passes its
			// MouseEventArgs through, so the cast holds. ev is relative to the tile, so Left + X
			// gives the pointer in Pager coordinates.
			if(draggedWindow != -1)
			{
			
				System.Windows.Forms.MouseEventArgs ev = (MouseEventArgs) e;
				// Check if the new position collides with any workspace
				int i;
				for(i = 0; i < NumWS; i++)
				{
					if(this.ws[i].GetRect().Contains(	wnds[draggedWindowWS][draggedWindow].Left + ev.X,
                        wnds[draggedWindowWS][draggedWindow].Top + ev.Y))
						break;
				}

				// The loop ran to the end without a break.
				if(i == NumWS) // Collides with nothing
				{
					// If was previously half-highlighting something
					// deselect it
					if(halfSelectedWS != -1) 
					{
						ws[halfSelectedWS].HalfDeSelectMe();
						halfSelectedWS = -1;
					}
				}
				else // Collides with (at least) a workspace. Highlight it.
				{
					// Highlights are touched only when the target square changes.
					if(halfSelectedWS != i)
					{
						if(halfSelectedWS != -1) // Was halfselecting something else?
							ws[halfSelectedWS].HalfDeSelectMe();
						halfSelectedWS = i;
						ws[halfSelectedWS].HalfSelectMe();
					}
				}
			}
		}

		// Event fired when a window representation starts being dragged by the user
		public void Wnd_StartDrag(object sender, System.EventArgs e)
		{
			// Search the pressed window to detect which one it is
			for(int i = 0; i < NumWS; i++)
			{
				for(int j = 0; j < wnds[i].Count; j++)
				{
					if(sender == wnds[i][j])
					{
						this.draggedWindowWS = i;
						this.draggedWindow = j;
						// The origin starts half-selected, so releasing over it counts as a drop
						// on the same workspace.
						halfSelectedWS = i; // Currently selecting the origin ws
						ws[i].HalfSelectMe();
						break;
                    }
				}
			}

		}

		// Event fired when a dragging operation of a window ends
		public void Wnd_StopDrag(object sender, System.EventArgs e)
		{
			for(int i = 0; i < NumWS; i++)
			{
				for(int j = 0; j < wnds[i].Count; j++)
				{
					if(sender == wnds[i][j])
					{
						if(halfSelectedWS != -1) // Was selecting something when stopped?
						{
							// Move it to the new workspace
							MoveWindowToWorkspace(i, j, halfSelectedWS);
							
							// If it's moving it inside the current displayed workspace
							// the move can be easily realized
							if(i == halfSelectedWS)
							{
								// When the tile is dropped on its own workspace, the move above
								// returned early, so j still indexes the tile. That workspace is
								// then shown and its window activated.
								ChangeWorkspace(i);
								Win32.SwitchToThisWindow(new System.IntPtr(wnds[i][j].hWnd), 0);
							}
							// Deselect half-selected workspace
							ws[halfSelectedWS].HalfDeSelectMe();
							halfSelectedWS = -1;
						}
						// Cleared so that Wnd_Drag ignores further mouse moves.
						this.draggedWindow = -1;
						this.draggedWindowWS = -1;
						break;
					}
				}
			}
		}

		// Updates the display layout (wid and ht are the size of the whole 
		// control) Even though it does not do much it's like a bubblegum
		// layout algorithm or something. :-)
		public void UpdateLayout(int wid, int ht)
		{
			// For example, wid 191 gives (191 - 20 + 1) / 43 = 4, so all four squares fit in one
			// row.
			int neededWid = wid - WS_LeftMargin - WS_RightMargin + WS_Spacing;
			int maxPerRow = neededWid/(WS_Width + WS_Spacing);
			// Below a width of 62 not even one square fits, and the layout is left as it was.
			if(maxPerRow == 0) return; // Can't handle downsizing to this limit

			// Determine how many rows are needed
			int numRows = (int)Math.Ceiling((double)NumWS / maxPerRow);
			if(numRows == 0) return; // Absurdly downsized

			// Rows are rebalanced. For example, wid 150 allows 3 per row, which needs 2 rows, so 2
			// per row is used: a 2×2 grid instead of 3 + 1.
			maxPerRow = (int)Math.Ceiling((double)NumWS/numRows);

			int curLeft = WS_LeftMargin;
			int curTop = WS_TopMargin;
			
			// Move all the contained controls

			for(int i = 0; i<NumWS; i++)
			{
				for(int j=0; j < wnds[i].Count; j++)
				{
					// Tiles move by their square's displacement, so this must run before ws[i] is
					// repositioned.
					wnds[i][j].Left += curLeft - ws[i].Left;
					wnds[i][j].Top += curTop - ws[i].Top;
					wnds[i][j].ConstraintRect = new Rectangle(0, 0, wid, ht);
				}

				ws[i].Left = curLeft;
				ws[i].Top = curTop;

				curLeft += WS_Width + WS_Spacing;

				if((i+1) % maxPerRow == 0){
					curLeft = WS_LeftMargin;
					curTop += WS_Height + WS_Spacing;
				}

			}
		}

		
		// Selects a workspace
		private void SelectWorkspace(int newWS)
		{
			if(selectedWS >= 0 && selectedWS < NumWS)
				ws[selectedWS].DeSelectMe();
			ws[newWS].SelectMe();
			this.lab.Text = ws[newWS].WSName;
			selectedWS = newWS;
		}

		/// <summary>
		/// Without this, windows on hidden workspaces would stay hidden after the gadget goes away.
		/// </summary>
		public void beforeFormClose() {
			// Show every window again
			for(int i = 0; i < NumWS; i++)
			{
				for(int j = 0; j < wnds[i].Count; j++)
				{
					wnds[i][j].ShowWin();
				}
			}
		}

	}
}
