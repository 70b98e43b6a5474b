/*
 * Ends the Windows session through Win32 calls: DoExitWin first enables the shutdown privilege on
 * the current process token, then passes its flags to ExitWindowsEx. The EWX constants can be
 * combined, for example EWX_SHUTDOWN | EWX_FORCE = 5.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Management;


namespace Torlevel.Gozcu
{
/// <summary>
/// Programmatically shuts down the local machine
/// </summary>
    public class PCShutDown
	{
		internal const int  SE_PRIVILEGE_ENABLED = 0x00000002;
		internal const int  TOKEN_QUERY = 0x00000008;
		internal const int  TOKEN_ADJUST_PRIVILEGES = 0x00000020;
		internal const string SE_SHUTDOWN_NAME = "SeShutdownPrivilege";
		internal const int EWX_LOGOFF = 0x00000000;
		internal const int EWX_SHUTDOWN = 0x00000001;
		internal const int EWX_REBOOT = 0x00000002;
		internal const int EWX_FORCE = 0x00000004;
		internal const int EWX_POWEROFF = 0x00000008;
		internal const int EWX_FORCEIFHUNG = 0x00000010;

		/// <summary>
		/// Laid out to match a TOKEN_PRIVILEGES block holding one entry: the count, the 8-byte
		/// LUID, then its attribute flags.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack=1)]
		internal struct TokPriv1Luid
		{
			public int Count;
			public long Luid;
			public int Attr;
		}

		[DllImport("kernel32.dll", ExactSpelling=true)]
		internal static extern IntPtr GetCurrentProcess();

		[DllImport("advapi32.dll", ExactSpelling=true, SetLastError=true)]
		internal static extern bool OpenProcessToken(IntPtr h,int acc, ref IntPtr phtok);

		[DllImport("kernel32.dll", ExactSpelling=true, SetLastError=true)]
		internal static extern bool CloseHandle(IntPtr h);

		[DllImport("advapi32.dll", SetLastError=true)]
		internal static extern bool LookupPrivilegeValue(string host, string name,
			ref long pluid);

		[DllImport("advapi32.dll", ExactSpelling=true, SetLastError=true)]
		internal static extern bool AdjustTokenPrivileges(IntPtr htok, bool disall,
			ref TokPriv1Luid newst, int len, IntPtr prev, IntPtr relen);

		[DllImport("user32.dll", ExactSpelling=true, SetLastError=true)]
		internal static extern bool ExitWindowsEx(int flg, int rea);

		public PCShutDown  ()
		{
		}

		
		/// <summary>
		/// The steps run in order: open the token, look up the privilege LUID, enable it, close the
		/// handle, then exit. Each result goes into ok and the next step runs regardless.
		/// </summary>
		public void DoExitWin(int flg)
		{
			bool ok;
			TokPriv1Luid tp;
			IntPtr hproc = GetCurrentProcess();
			IntPtr htok = IntPtr.Zero;
			ok = OpenProcessToken(hproc, TOKEN_ADJUST_PRIVILEGES|TOKEN_QUERY, ref htok);
			tp.Count = 1;
			tp.Luid = 0;
			tp.Attr = SE_PRIVILEGE_ENABLED;
			ok = LookupPrivilegeValue(null, SE_SHUTDOWN_NAME, ref tp.Luid);
			ok = AdjustTokenPrivileges(htok, false, ref tp, 0, IntPtr.Zero, IntPtr.Zero);
			CloseHandle(htok);
			ok = ExitWindowsEx(flg, 0);
		}
	}
}
