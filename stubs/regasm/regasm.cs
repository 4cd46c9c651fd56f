// Stand-in for regasm, which can't be had here: registers the public classes of an assembly that
// carry a Guid attribute under HKEY_CLASSES_ROOT\CLSID and calls their [ComRegisterFunction]
// methods; with /u it calls their [ComUnregisterFunction] methods and deletes those keys.
// Usage: mono regasm.exe <assembly> [/u]
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace RegAsm
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			if(args.Length < 1 || args.Length > 2 || (args.Length == 2 && args[1].ToLower() != "/u"))
			{
				Console.Error.WriteLine("usage: regasm <assembly> [/u]");
				return 2;
			}
			bool unregister = args.Length == 2;
			try
			{
				foreach(Type t in Assembly.LoadFrom(args[0]).GetExportedTypes())
				{
					if(!t.IsClass || !t.IsDefined(typeof(GuidAttribute), false))
						continue;
					string key = "CLSID\\" + t.GUID.ToString("B");
					if(unregister)
					{
						Call(t, typeof(ComUnregisterFunctionAttribute));
						Registry.ClassesRoot.DeleteSubKeyTree(key, false);
						Console.WriteLine("Unregistered " + t.FullName + " from HKEY_CLASSES_ROOT\\" + key);
					}
					else
					{
						using(RegistryKey k = Registry.ClassesRoot.CreateSubKey(key))
							k.SetValue("", t.FullName);
						Call(t, typeof(ComRegisterFunctionAttribute));
						Console.WriteLine("Registered " + t.FullName + " as HKEY_CLASSES_ROOT\\" + key);
					}
				}
			}
			catch(Exception e)
			{
				Console.Error.WriteLine("regasm: " + (e.InnerException ?? e).Message);
				return 1;
			}
			return 0;
		}

		// Calls the type's static methods, private ones too, that carry the attribute
		private static void Call(Type t, Type attribute)
		{
			foreach(MethodInfo m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
				if(m.IsDefined(attribute, false))
					m.Invoke(null, new object[] { t });
		}
	}
}
