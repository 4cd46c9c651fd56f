/*
 * COM-visible gadget control built on Pager. The host passes a display site to SetSite: a non-null
 * site builds the pager at the site's window size, and a null site shows every tracked window
 * again. GetInfo reports size limits, OnCommand opens the about dialog, and each resize reruns the
 * pager layout. The static register and unregister functions run during COM registration. They
 * write the CLSID keys and enroll the control with the desktop registrar, and any exception is
 * shown in a message box.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.Windows.Forms;

using GoogleDesktopDisplayLib;
using GoogleDesktopAPILib;

namespace Workspaces
{
	// plugin object entry point
	[Guid("BB842F8D-A4CD-474D-A438-1615CC667FBB")]
	public class ThePlugin : Pager, IGoogleDesktopDisplayPlugin, IGoogleDesktopDisplayPluginHandler, IObjectWithSite
	{
		/// <summary>
		/// Braced text form of the Guid attribute above; the registrar calls take the id as this
		/// string, so the two must match.
		/// </summary>
		private static string controlGuid = "{BB842F8D-A4CD-474D-A438-1615CC667FBB}";
		private static string pluginName = "Workspaces";
		private static string pluginDesc = "This Google Gadget implements 4 virtual "
			+ "desktops to allow additional space for your windows.";

		/// <summary>
		/// Null until SetSite receives a site; StartShowingContent reads the window size from it.
		/// </summary>
		public IGoogleDesktopDisplaySite displaySite;

		public ThePlugin()
		{
		}

		private void StartShowingContent()
		{
			// Construct interface of the object
            this.BuildIt(displaySite.window_width, displaySite.window_height);
		}

		/// <summary>
		/// beforeFormClose shows every window in every workspace, so no window stays hidden once
		/// the site is gone.
		/// </summary>
		private void StopShowingContent()
		{
			// Show every window again
			beforeFormClose();
		}

		// Called when the gadget is resized
		protected override void OnSizeChanged(EventArgs e) 
		{
			// The base handler raises SizeChanged; Width and Height already hold the new size.
			base.OnSizeChanged(e); // Handle internally first

			// Update the graphic layout according to the new size
            this.UpdateLayout(this.Width, this.Height);
        }

		[ComRegisterFunction]
		static private void RegisterFunction(Type t)
		{
			// Any failure below is caught and reported in a message box, so the exception does not
			// leave this method.
			try
			{
				// t.GUID comes from the Guid attribute; format "B" gives the braced form used as
				// the CLSID subkey name.
				string regPath = "CLSID\\" + t.GUID.ToString("B");
				using( RegistryKey k = Registry.ClassesRoot.OpenSubKey(regPath, true) ) 
				{
					// An empty Control subkey marks the class as an ActiveX control for COM
					// containers.
					k.CreateSubKey("Control").Close();
					using( RegistryKey subkey = k.CreateSubKey("MiscStatus") ) 
					{
						subkey.SetValue("", "131457");
					}
					k.SetValue("", pluginName);
					using( RegistryKey subkey = k.CreateSubKey("Description") ) 
					{
						subkey.SetValue("", pluginDesc);
					}
				}

				// Registrar steps run in order: start with the property list, register as a
				// display plugin, then finish.
				GoogleDesktopRegistrarClass registrar = new GoogleDesktopRegistrarClass();
				
				// Alternating property names and values; the icon value is left empty.
				object [] values = new object[]{
					"Title", 
					pluginName, 
					"Description",
					pluginDesc,
					"Icon",
					""
				};
				registrar.StartComponentRegistration(controlGuid, values);
				
				IGoogleDesktopRegisterDisplayPlugin regDisplayPlugin = 
					(IGoogleDesktopRegisterDisplayPlugin) 
					registrar.GetRegistrationInterface(
					"GoogleDesktop.DisplayPluginRegistration");
				regDisplayPlugin.RegisterPlugin(controlGuid, false);

				registrar.FinishComponentRegistration();
			}
			catch(Exception ex)
			{
				// Joins message, stack trace, help link and source, one per line.
				string msg = "Exception thrown during registration.\n";
				msg = msg + "Message: ";
				msg = msg + ex.Message + "\n";
				msg = msg + "StackTrace: ";
				msg = msg + ex.StackTrace + "\n";
				msg = msg + "HelpLink: ";
				msg = msg + ex.HelpLink + "\n";
				msg = msg + "Source: ";
				msg = msg + ex.Source + "\n";

				MessageBox.Show(msg);
			}

		}

		[ComUnregisterFunction]
		static private void UnregisterFunction(Type t)
		{
			try
			{
				GoogleDesktopRegistrarClass registrar = new GoogleDesktopRegistrarClass();
				registrar.UnregisterComponent(controlGuid);
			}
			catch(Exception ex)
			{
				MessageBox.Show("Exception thrown during registration. Description=" 
					+ ex.Message);
			}
		}

		/* IGoogleDesktopDisplayPlugin interface */

		public void OnCommand(GoogleDesktopDisplayPluginCommand command)
		{
			// Only the About command is handled and others are ignored; the dialog is modal and is
			// disposed once it closes.
			if(command == GoogleDesktopDisplayPluginCommand.kAboutCommandID)
			{
				using(AboutDlg ad = new AboutDlg())
				{
					ad.ShowDialog();
				}
			}
		}

		public void OnDisplayStateChange(GoogleDesktopDisplayTileDisplayState displayState)
		{
		}

		/// <summary>
		/// Reports no minimum, a 400 by 400 maximum, and the pager's initial 191 by 151 as both
		/// ideal and host size; the mask sets only the ideal-size flag.
		/// </summary>
		public void GetInfo(ref GoogleDesktopDisplayTileInfo tile_info)
		{
			tagPOINT min_size = new tagPOINT();
			min_size.x = 0;
			min_size.y = 0;

			tagPOINT max_size = new tagPOINT();
			max_size.x = 400;
			max_size.y = 400;

			tagPOINT ideal_size = new tagPOINT();
			ideal_size.x = initControlWidth;
			ideal_size.y = initControlHeight;

			tile_info.max_size = max_size;
			tile_info.min_size = min_size;
			tile_info.ideal_size = ideal_size;
			tile_info.mask = GoogleDesktopDisplayInfoMasks.
				kIdealSizeMask;
			tile_info.host_window_size = ideal_size;
		}

        /* IObjectWithSite interface */

        public void SetSite(Object site)
        {
            // A null site casts to null and leads to StopShowingContent.
            displaySite = (IGoogleDesktopDisplaySite)site;

            if (displaySite != null)
                StartShowingContent();
            else
                StopShowingContent();
		}

        public void GetSite(ref Guid riid, out Object site)
        {
            // Returns the stored site whatever riid asks for.
            site = displaySite;
        }

	}
}
