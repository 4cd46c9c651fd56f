using System;
using System.Windows.Forms;

using GoogleDesktopDisplayLib;

namespace Workspaces
{
	// The host's part: a form that stands for the sidebar and hosts the gadget in it
	public class Sidebar : Form, IGoogleDesktopDisplaySite
	{
		private ThePlugin plugin = new ThePlugin();

		public Sidebar()
		{
			GoogleDesktopDisplayTileInfo info = new GoogleDesktopDisplayTileInfo();
			plugin.GetInfo(ref info);
			// The sidebar itself is not a window to list and hide
			ControlBox = false;
			Text = "Sidebar";
			Menu = new MainMenu(new MenuItem[] {
				new MenuItem("About", delegate { plugin.OnCommand(GoogleDesktopDisplayPluginCommand.kAboutCommandID); }),
				new MenuItem("Close", delegate { Close(); }) });
			ClientSize = new System.Drawing.Size(info.ideal_size.x, info.ideal_size.y);

			plugin.SetSite(this);
			plugin.Dock = DockStyle.Fill;
			Controls.Add(plugin);
		}

		public int window_width { get { return ClientSize.Width; } }
		public int window_height { get { return ClientSize.Height; } }

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			plugin.SetSite(null);
			base.OnFormClosed(e);
		}

		[STAThread]
		static void Main()
		{
			Application.Run(new Sidebar());
		}
	}
}
