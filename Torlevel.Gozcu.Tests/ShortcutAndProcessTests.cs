using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using Torlevel.Gozcu;
using Xunit;

namespace Torlevel.Gozcu.Tests
{
	public class ShortcutAndProcessTests
	{
		/// <summary>
		/// Writes a shortcut as Windows does for a local file: a header, then link info holding the
		/// target's base path and an empty suffix.
		/// </summary>
		public static void WriteShortcut(string linkFile, string target)
		{
			byte[] path = Encoding.ASCII.GetBytes(target + "\0\0");
			int volumeIdSize = 0x11, linkInfoHeaderSize = 0x1C;
			MemoryStream stream = new MemoryStream();
			BinaryWriter writer = new BinaryWriter(stream);
			writer.Write(0x4C);
			writer.Write(new Guid("00021401-0000-0000-C000-000000000046").ToByteArray());
			writer.Write(0x02);
			writer.Write(new byte[0x4C - 0x18]);
			writer.Write(linkInfoHeaderSize + volumeIdSize + path.Length);
			writer.Write(linkInfoHeaderSize);
			writer.Write(1);
			writer.Write(linkInfoHeaderSize);
			writer.Write(linkInfoHeaderSize + volumeIdSize);
			writer.Write(0);
			writer.Write(linkInfoHeaderSize + volumeIdSize + path.Length - 1);
			writer.Write(volumeIdSize);
			writer.Write(new byte[volumeIdSize - 4]);
			writer.Write(path);
			writer.Write((short)0);
			File.WriteAllBytes(linkFile, stream.ToArray());
		}

		[Fact]
		public void ShellLinkReadsTheShortcutsTarget()
		{
			string linkFile = Path.Combine(Path.GetTempPath(), "Clock.lnk");
			WriteShortcut(linkFile, "/usr/bin/xclock");
			ShellLink link = new ShellLink();
			link.Open(linkFile, IntPtr.Zero, ShellLink.EShellLinkResolveFlags.SLR_NO_UI);
			Assert.Equal("/usr/bin/xclock", link.Target);
		}

		/// <summary>
		/// A copy of sleep under a name of its own stands for a program the user starts.
		/// </summary>
		public static Process StartProgram(string name)
		{
			string program = Path.Combine(Path.GetTempPath(), name);
			File.Copy("/bin/sleep", program, true);
			return Process.Start(program, "60");
		}

		[Fact]
		public void ProcessInfoReportsAProgramStartedLaterAndEndsIt()
		{
			ProcessInfo watcher = new ProcessInfo("");
			string started = null;
			watcher.Started += delegate(object sender, StartedEventArgs e)
			{
				if (e.ProcessName.StartsWith("gozcuprogram")) started = e.ProcessName;
			};
			Process program = StartProgram("gozcuprogram");
			for (int i = 0; i < 50 && started == null; i++) Thread.Sleep(100);
			Assert.Equal("gozcuprogram", started);

			watcher.KillProcess("gozcuprogram.exe");
			Assert.True(program.WaitForExit(5000));
		}
	}
}
