using System;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.Windows.Forms;

using GoogleDesktopDisplayLib;

namespace Workspaces
{
	// Actual CAUUID structure. See MSDN for what it means. 
	// Only valid for .NET. Necessary to make the interface IPersistPropertyBag to
	// support property pages on the object with an ActiveX client.
	[ComVisible(false)]
	public struct CAUUID
	{
		private UInt32 cElems;
		private IntPtr pElems;

		/// <summary>
		/// Sets the GUIDs into unmanaged memory of our struct.
		/// </summary>
		public void SetPages(Guid[] thePages)
		{
			cElems = (UInt32) thePages.Length;
			// The block holds the GUIDs back to back, 16 bytes each, so three pages take 48 bytes.
			pElems = Marshal.AllocCoTaskMem( (int) cElems * 16 );	// 16 bytes in a 128 bit GUID

			int offset = 0;
			for( UInt32 i = 0; i < cElems; i++)
			{
				// ToByteArray gives the GUID in its in-memory field order, which is the layout
				// unmanaged code reads, so the 16 bytes are copied as they are.
				byte[] guidBytes = thePages[i].ToByteArray();

				for( int j = 0; j < 16; j++)
				{
					Marshal.WriteByte( pElems, offset, guidBytes[j] );
					offset++;
				}
			}
		}
	}

	/// <summary>
	/// Class which executes during regasm. This enables
	/// .NET to relay the register call to the Google Desktop
	/// Gadget class.
	/// </summary>
	[System.ComponentModel.RunInstallerAttribute(true)]
	public class PluginInstaller : System.Configuration.Install.Installer
	{
		// executed during registration
		public PluginInstaller() : base()
		{
		}

		/// <summary>
		/// SetCodeBase records the assembly path so COM can load it from where it lies; a failed
		/// registration throws, which makes the installer roll back.
		/// </summary>
		public override void Install(System.Collections.IDictionary stateSaver)
		{
			base.Install(stateSaver);
			RegistrationServices registration = new RegistrationServices();
			if (!registration.RegisterAssembly(GetType().Assembly, 
				AssemblyRegistrationFlags.SetCodeBase))
				throw new Exception("Failed to register object");
		}

		public override void Uninstall(System.Collections.IDictionary savedState)
		{
			base.Uninstall(savedState);
			RegistrationServices registration = new RegistrationServices();
			// Failure throws here too, so the uninstall is reported as failed.
			if (!registration.UnregisterAssembly(GetType().Assembly))
				throw new Exception("Failed to unregister object");
		}
	}

}
