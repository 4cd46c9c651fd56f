/*
 * Runs the regasm entry point on the gadget's own assembly and checks both keys it should produce:
 * the COM class under HKEY_CLASSES_ROOT\CLSID and the sidebar component under HKEY_CURRENT_USER.
 * It then runs the entry point again with /u and checks that both keys are gone. It writes to the
 * registry of the user running it.
 */
using System;
using Microsoft.Win32;
using GoogleDesktopAPILib;
using Xunit;

namespace Workspaces.Tests
{
	public class RegistrationTests
	{
		const string Id = "{BB842F8D-A4CD-474D-A438-1615CC667FBB}";

		[Fact]
		public void RegasmRegistersAndUnregistersTheGadget()
		{
			string dll = typeof(ThePlugin).Assembly.Location;
			Assert.Equal(0, RegAsm.Program.Main(new[] { dll }));
			using(RegistryKey k = Registry.ClassesRoot.OpenSubKey("CLSID\\" + Id))
			{
				Assert.Equal("Workspaces", k.GetValue(""));
				Assert.NotNull(k.OpenSubKey("Control"));
				// The status flags are compared as the string the registry holds.
				Assert.Equal("131457", k.OpenSubKey("MiscStatus").GetValue(""));
				Assert.StartsWith("This Google Gadget", (string)k.OpenSubKey("Description").GetValue(""));
			}
			using(RegistryKey k = Registry.CurrentUser.OpenSubKey(GoogleDesktopRegistrarClass.ComponentsKey + "\\" + Id))
			{
				Assert.Equal("Workspaces", k.GetValue("Title"));
				// Only the mark's presence is checked, not whether it holds 1 or 0.
				Assert.NotNull(k.GetValue(GoogleDesktopRegistrarClass.DisplayPluginMark));
			}

			Assert.Equal(0, RegAsm.Program.Main(new[] { dll, "/u" }));
			Assert.Null(Registry.ClassesRoot.OpenSubKey("CLSID\\" + Id));
			Assert.Null(Registry.CurrentUser.OpenSubKey(GoogleDesktopRegistrarClass.ComponentsKey + "\\" + Id));
		}
	}
}
