// Stand-in for the sidebar host's interop libraries (GoogleDesktopDisplayLib and
// GoogleDesktopAPILib), which can't be had here: only the members src/ uses. The registrar keeps
// each component's registration in the registry under HKEY_CURRENT_USER\Software\SidebarHost\Components\{id}.
using System;
using System.Collections;
using Microsoft.Win32;

namespace GoogleDesktopDisplayLib
{
	public interface IGoogleDesktopDisplayPlugin
	{
	}

	// What the host calls on a display plug-in
	public interface IGoogleDesktopDisplayPluginHandler
	{
		void OnCommand(GoogleDesktopDisplayPluginCommand command);
		void OnDisplayStateChange(GoogleDesktopDisplayTileDisplayState displayState);
		void GetInfo(ref GoogleDesktopDisplayTileInfo tile_info);
	}

	// The host's side of a plug-in: the size of the tile it gives it
	public interface IGoogleDesktopDisplaySite
	{
		int window_width { get; }
		int window_height { get; }
	}

	public enum GoogleDesktopDisplayPluginCommand
	{
		kAboutCommandID = 1
	}

	public enum GoogleDesktopDisplayTileDisplayState
	{
	}

	public enum GoogleDesktopDisplayInfoMasks
	{
		kIdealSizeMask = 1
	}

	public struct tagPOINT
	{
		public int x;
		public int y;
	}

	public struct GoogleDesktopDisplayTileInfo
	{
		public tagPOINT min_size;
		public tagPOINT max_size;
		public tagPOINT ideal_size;
		public tagPOINT host_window_size;
		public GoogleDesktopDisplayInfoMasks mask;
	}
}

namespace GoogleDesktopAPILib
{
	public interface IGoogleDesktopRegisterDisplayPlugin
	{
		void RegisterPlugin(string clsid, bool flag);
	}

	public class GoogleDesktopRegistrarClass : IGoogleDesktopRegisterDisplayPlugin
	{
		public const string ComponentsKey = "Software\\SidebarHost\\Components";
		public const string DisplayPluginMark = "DisplayPlugin";

		private string clsid;
		private Hashtable values = new Hashtable();

		// values alternate between a name and its value
		public void StartComponentRegistration(string clsid, object[] values)
		{
			this.clsid = clsid;
			this.values.Clear();
			for(int i = 0; i + 1 < values.Length; i += 2)
				this.values[values[i].ToString()] = values[i + 1].ToString();
		}

		public object GetRegistrationInterface(string name)
		{
			if(name != "GoogleDesktop.DisplayPluginRegistration")
				throw new ArgumentException("No registration interface " + name);
			return this;
		}

		// The mark holds the flag the plug-in gave
		public void RegisterPlugin(string clsid, bool flag)
		{
			if(clsid != this.clsid)
				throw new InvalidOperationException("No registration started for " + clsid);
			values[DisplayPluginMark] = flag ? "1" : "0";
		}

		public void FinishComponentRegistration()
		{
			if(clsid == null)
				throw new InvalidOperationException("No registration started");
			using(RegistryKey k = Registry.CurrentUser.CreateSubKey(ComponentsKey + "\\" + clsid))
			{
				foreach(DictionaryEntry e in values)
					k.SetValue((string)e.Key, e.Value);
			}
			clsid = null;
		}

		public void UnregisterComponent(string clsid)
		{
			Registry.CurrentUser.DeleteSubKeyTree(ComponentsKey + "\\" + clsid, false);
		}
	}
}
