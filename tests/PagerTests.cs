/*
 * Tests that drive the gadget the way a sidebar host would. Each test opens real forms, hands the
 * plugin a fixed-size site through SetSite, and then checks the tiles it builds for those windows.
 * Private members of Pager and WindowRep are reached by reflection, so the window refresh and the
 * mouse handlers run on demand and in step with the test. Open records every form so that Dispose
 * can release the site first, then close the forms, then the plugin. Tiles are found by their
 * tooltip, which the tests expect to equal the window's title.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using GoogleDesktopDisplayLib;
using Xunit;

namespace Workspaces.Tests
{
	/// <summary>
	/// Reports a fixed 191 by 151 tile, which GetInfoAsksForTheGadgetsSize expects back as the
	/// ideal size.
	/// </summary>
	public class Site : IGoogleDesktopDisplaySite
	{
		public int window_width { get { return 191; } }
		public int window_height { get { return 151; } }
	}

	// The gadget driven as its host drives it, over the test's own windows
	public class PagerTests : IDisposable
	{
		ThePlugin plugin = new ThePlugin();
		Site site = new Site();
		List<Form> forms = new List<Form>();

		/// <summary>
		/// Each form is placed 150 pixels right of the one before it, so the third form opened sits
		/// at x=600. With show false, reading Handle creates the window without showing it, so it
		/// exists but stays invisible. DoEvents lets pending window messages run before the plugin
		/// looks at the windows.
		/// </summary>
		Form Open(string title, bool controlBox = true, bool show = true, Form owner = null)
		{
			Form f = new Form { Text = title, ControlBox = controlBox, Owner = owner,
				StartPosition = FormStartPosition.Manual, Location = new Point(300 + 150 * forms.Count, 300) };
			forms.Add(f);
			if(show) f.Show();
			else f.Handle.ToString();
			Application.DoEvents();
			return f;
		}

		// Opens a window a title and hosts the gadget
		void Start(params string[] titles)
		{
			foreach(string t in titles) Open(t);
			plugin.SetSite(site);
		}

		/// <summary>
		/// Runs the private PutWindows handler with a null sender, as if its event had fired, so
		/// new and closed windows are picked up at once.
		/// </summary>
		void Update()
		{
			typeof(Pager).GetMethod("PutWindows", BindingFlags.NonPublic | BindingFlags.Instance)
				.Invoke(plugin, new object[] { null, EventArgs.Empty });
		}

		/// <summary>
		/// Returns null when no tile in the square has that title, and SingleOrDefault throws if
		/// two tiles do.
		/// </summary>
		WindowRep Tile(int square, string title)
		{
			ToolTip tip = (ToolTip)typeof(Pager).GetField("tip", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(plugin);
			return plugin.wnds[square].Cast<WindowRep>().SingleOrDefault(t => tip.GetToolTip(t) == title);
		}

		static bool Shown(WindowRep tile)
		{
			return Win32.IsWindowVisible(new IntPtr(tile.hWnd));
		}

		/// <summary>
		/// Calls the protected OnMouseDown, OnMouseMove or OnMouseUp directly, with coordinates
		/// relative to the tile.
		/// </summary>
		static void Mouse(WindowRep tile, string what, int x, int y)
		{
			typeof(WindowRep).GetMethod("OnMouse" + what, BindingFlags.NonPublic | BindingFlags.Instance)
				.Invoke(tile, new object[] { new MouseEventArgs(MouseButtons.Left, 1, x, y, 0) });
		}

		// Drags the tile by its corner onto the square in one move, as the mouse does
		void Drop(WindowRep tile, int square)
		{
			Mouse(tile, "Down", 1, 1);
			// Moves the cursor to 5 pixels inside the square's corner, in tile coordinates: for a
			// square at (100,10) and a tile at (20,12), the move is to (85,3).
			Mouse(tile, "Move", plugin.ws[square].Left + 5 - tile.Left, plugin.ws[square].Top + 5 - tile.Top);
			Mouse(tile, "Up", 1, 1);
		}

		/// <summary>
		/// COM methods use stdcall, with the interface pointer first, which matches GetSite's slot.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		delegate int GetSiteCall(IntPtr self, ref Guid riid, out IntPtr site);

		// The host asks for its site back as COM does, through IObjectWithSite's table of methods
		object NativeGetSite()
		{
			// In IObjectWithSite's method table, IUnknown's three methods come first and SetSite
			// comes next, so GetSite sits at index 4.
			IntPtr itf = Marshal.GetComInterfaceForObject(plugin, typeof(IObjectWithSite));
			GetSiteCall call = (GetSiteCall)Marshal.GetDelegateForFunctionPointer(
				Marshal.ReadIntPtr(Marshal.ReadIntPtr(itf), 4 * IntPtr.Size), typeof(GetSiteCall));
			Guid unknown = typeof(IUnknown).GUID;
			IntPtr result;
			// A return of 0 is S_OK.
			Assert.Equal(0, call(itf, ref unknown, out result));
			return Marshal.GetObjectForIUnknown(result);
		}

		public void Dispose()
		{
			plugin.SetSite(null);
			foreach(Form f in forms) f.Dispose();
			plugin.Dispose();
		}

		[Fact]
		public void GetInfoAsksForTheGadgetsSize()
		{
			GoogleDesktopDisplayTileInfo info = new GoogleDesktopDisplayTileInfo();
			plugin.GetInfo(ref info);
			// The ideal size echoes the site, with a zero minimum and a maximum of 400 by 400.
			Assert.Equal(new[] { 191, 151, 0, 0, 400, 400 }, new[] { info.ideal_size.x, info.ideal_size.y,
				info.min_size.x, info.min_size.y, info.max_size.x, info.max_size.y });
			Assert.Equal(GoogleDesktopDisplayInfoMasks.kIdealSizeMask, info.mask);
		}

		[Fact]
		public void AboutShowsTheDialogModallyAndOkClosesIt()
		{
			AboutDlg dlg = null;
			bool modal = false;
			string text = null;
			// OnCommand does not return until the dialog closes, so the timer's tick runs inside
			// the modal loop, finds the dialog and clicks OK.
			Timer timer = new Timer { Interval = 100 };
			timer.Tick += delegate
			{
				dlg = Application.OpenForms.OfType<AboutDlg>().FirstOrDefault();
				if(dlg == null) return;
				timer.Stop();
				modal = dlg.Modal;
				text = dlg.Controls["desc_lbl"].Text;
				((Button)dlg.Controls["ok_btn"]).PerformClick();
			};
			timer.Start();
			plugin.OnCommand(GoogleDesktopDisplayPluginCommand.kAboutCommandID);
			timer.Dispose();

			Assert.NotNull(dlg);
			Assert.True(modal);
			Assert.StartsWith("This Google Gadget implements 4 virtual desktops", text);
			Assert.Equal(DialogResult.OK, dlg.DialogResult);
			Assert.False(dlg.Visible);
		}

		[Fact]
		public void OpenWindowsGetATileEachInTheFirstSquare()
		{
			Form a = Open("Pager A");
			// Windows with no control box, hidden windows and owned windows are expected to get no
			// tile.
			Open("No menu", controlBox: false);
			Open("Hidden", show: false);
			Open("Owned", owner: a);
			Start("Pager B");

			foreach(string title in new[] { "Pager A", "Pager B" })
			{
				WindowRep tile = Tile(0, title);
				Assert.NotNull(tile);
				Assert.True(plugin.ws[0].GetRect().Contains(tile.Location));
				// Above the squares, which would cover it
				Assert.True(plugin.Controls.GetChildIndex(tile) < plugin.Controls.GetChildIndex(plugin.ws[0]));
			}
			foreach(string title in new[] { "No menu", "Hidden", "Owned" })
				Assert.Null(Tile(0, title));

			// A closed window's tile goes, a new window gets one
			a.Close();
			Open("Pager C");
			Update();
			Assert.Null(Tile(0, "Pager A"));
			Assert.NotNull(Tile(0, "Pager C"));
		}

		[Fact]
		public void ASquareShowsItsWindowsAndHidesTheOthers()
		{
			Start("Pager A", "Pager B");
			WindowRep a = Tile(0, "Pager A"), b = Tile(0, "Pager B");

			// Squares are counted from 0, but the label counts them from 1.
			plugin.WS_Click(plugin.ws[1], EventArgs.Empty);
			Assert.False(Shown(a) || Shown(b));
			Assert.Equal("Workspace 2", plugin.Controls["lab"].Text);

			plugin.WS_Click(plugin.ws[0], EventArgs.Empty);
			Assert.True(Shown(a) && Shown(b));
			Assert.Equal("Workspace 1", plugin.Controls["lab"].Text);
		}

		[Fact]
		public void ATileDroppedOnASquareMovesItsWindowThere()
		{
			Start("Pager A", "Pager B");
			WindowRep a = Tile(0, "Pager A"), b = Tile(0, "Pager B");

			Drop(a, 2);
			Assert.Same(a, Tile(2, "Pager A"));
			Assert.Null(Tile(0, "Pager A"));
			Assert.False(Shown(a));

			// Dropped on its own square, a tile stays, and its window is shown and focused
			Win32.ShowWindow(new IntPtr(b.hWnd), Win32.SW_HIDE);
			Drop(b, 0);
			Assert.Same(b, Tile(0, "Pager B"));
			Assert.True(Shown(b));
			// The window whose tile was dropped must have become the foreground window.
			Assert.Equal(b.hWnd, Win32.GetForegroundWindow().ToInt32());
		}

		[Fact]
		public void ANarrowGadgetLaysTheSquaresOutTwoByTwo()
		{
			Start("Pager A");
			WindowRep a = Tile(0, "Pager A");
			Drop(a, 3);
			// The tile's offset within square 3 is noted before the resize, so the check below can
			// show the tile moved with its square.
			Point offset = new Point(a.Left - plugin.ws[3].Left, a.Top - plugin.ws[3].Top);

			plugin.Size = new Size(150, 200);
			Workspace[] ws = plugin.ws;
			// The layout expected is a 2 by 2 grid, with the second row 33 pixels below the first
			// and the second column 43 pixels to the right.
			Assert.Equal(new[] { ws[0].Top, ws[0].Left, ws[0].Top + 33, ws[0].Left + 43 },
				new[] { ws[1].Top, ws[2].Left, ws[2].Top, ws[3].Left });
			Assert.Equal(ws[2].Top, ws[3].Top);
			Assert.Equal(offset, new Point(a.Left - ws[3].Left, a.Top - ws[3].Top));
		}

		[Fact]
		public void ReleasingTheGadgetShowsEveryWindow()
		{
			Start("Pager A", "Pager B");
			WindowRep a = Tile(0, "Pager A"), b = Tile(0, "Pager B");
			Drop(a, 2);
			plugin.WS_Click(plugin.ws[1], EventArgs.Empty);
			Assert.False(Shown(a) || Shown(b));
			// GetSite, reached through COM, must hand back the very site object that was set.
			Assert.Same(site, NativeGetSite());

			plugin.SetSite(null);
			Assert.True(Shown(a) && Shown(b));
		}
	}
}
