// Stand-in for the registry keys every Windows has and Mono's registry emulation lacks, run before the
// program starts: it creates only the missing ones, HKLM\...\Explorer\Shell Folders with "Common Programs"
// (the Start-menu folder of .lnk shortcuts the program lists), HKCU\...\Policies\Explorer and \System and
// HKCU\Software\Policies\Microsoft\Internet Explorer\Control Panel. Existing keys and values stay as they
// are; only a folder named on the command line replaces "Common Programs". Each key or value it writes is
// reported as "registry: ..." on standard error.
using System;
using System.IO;
using Microsoft.Win32;

class RegistryStandIn
{
	static void Main(string[] args)
	{
		RegistryKey shellFolders = Open(Registry.LocalMachine, @"Software\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders");
		if (args.Length > 0 || shellFolders.GetValue("Common Programs") == null)
		{
			// Without a named folder an empty Start menu is made; its path must not contain "Torlevel",
			// which the program's Start-menu scan skips.
			string programs = Path.GetFullPath(args.Length > 0 ? args[0] :
				Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Start Menu/Programs"));
			Directory.CreateDirectory(programs);
			shellFolders.SetValue("Common Programs", programs);
			Console.Error.WriteLine("registry: HKLM Common Programs=" + programs);
		}
		shellFolders.Close();
		Open(Registry.CurrentUser, @"Software\Microsoft\Windows\CurrentVersion\Policies\Explorer").Close();
		Open(Registry.CurrentUser, @"Software\Microsoft\Windows\CurrentVersion\Policies\System").Close();
		Open(Registry.CurrentUser, @"Software\Policies\Microsoft\Internet Explorer\Control Panel").Close();
	}

	static RegistryKey Open(RegistryKey root, string name)
	{
		RegistryKey key = root.OpenSubKey(name, true);
		if (key == null)
		{
			key = root.CreateSubKey(name);
			Console.Error.WriteLine("registry: created " + key.Name);
		}
		return key;
	}
}
