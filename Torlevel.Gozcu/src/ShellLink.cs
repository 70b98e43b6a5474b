namespace Torlevel.Gozcu
{
	using System;
	using System.Drawing;
	using System.IO;
	using System.Text;

	/// <summary>
	/// A Start-menu entry: the program the shortcut starts and its icon's place in the tree's
	/// image list (-1 for none).
	/// </summary>
	public class ShortcutInfo
	{
		private string targetPath;
		private int imageIndex;

		public ShortcutInfo(string targetPath, int imageIndex)
		{
			this.targetPath = targetPath;
			this.imageIndex = imageIndex;
		}

		public string TargetPath
		{
			get { return targetPath; }
		}

		public int ImageIndex
		{
			get { return imageIndex; }
		}
	}

	/// <summary>
	/// Reads a Windows shortcut (.lnk) file from its bytes: the target is the link info's local
	/// base path and common path suffix, else the relative path from the string data.
	/// </summary>
	public class ShellLink
	{
		[Flags]
		public enum EShellLinkResolveFlags
		{
			SLR_NO_UI = 0x0001,
			SLR_NOUPDATE = 0x0008,
			SLR_NOSEARCH = 0x0010
		}

		private const int HASLINKTARGETIDLIST = 0x01;
		private const int HASLINKINFO = 0x02;
		private const int HASNAME = 0x04;
		private const int HASRELATIVEPATH = 0x08;
		private const int HASWORKINGDIR = 0x10;
		private const int HASARGUMENTS = 0x20;
		private const int HASICONLOCATION = 0x40;
		private const int ISUNICODE = 0x80;

		private string target = string.Empty;
		private string iconLocation = string.Empty;

		public string Target
		{
			get { return target; }
		}

		/// <summary>
		/// The shortcut's icon where it names an icon file, else null.
		/// </summary>
		public Icon LargeIcon
		{
			get
			{
				try
				{
					if (iconLocation.EndsWith(".ico", StringComparison.OrdinalIgnoreCase))
					{
						return new Icon(iconLocation, 32, 32);
					}
				}
				catch
				{
				}
				return null;
			}
		}

		public void Open(string linkFile, IntPtr hWnd, EShellLinkResolveFlags resolveFlags)
		{
			byte[] data = File.ReadAllBytes(linkFile);
			int flags = BitConverter.ToInt32(data, 0x14);
			int position = BitConverter.ToInt32(data, 0);
			if ((flags & HASLINKTARGETIDLIST) != 0)
			{
				position += 2 + BitConverter.ToUInt16(data, position);
			}
			if ((flags & HASLINKINFO) != 0)
			{
				target = ReadLinkInfoPath(data, position);
				position += BitConverter.ToInt32(data, position);
			}
			string relativePath = string.Empty;
			bool unicode = (flags & ISUNICODE) != 0;
			int[] stringFlags = new int[] { HASNAME, HASRELATIVEPATH, HASWORKINGDIR, HASARGUMENTS, HASICONLOCATION };
			foreach (int stringFlag in stringFlags)
			{
				if ((flags & stringFlag) == 0)
				{
					continue;
				}
				int count = BitConverter.ToUInt16(data, position);
				int length = unicode ? count * 2 : count;
				string value = (unicode ? Encoding.Unicode : Encoding.Default).GetString(data, position + 2, length);
				position += 2 + length;
				if (stringFlag == HASRELATIVEPATH)
				{
					relativePath = value;
				}
				else if (stringFlag == HASICONLOCATION)
				{
					iconLocation = value;
				}
			}
			if (target.Length == 0 && relativePath.Length > 0)
			{
				target = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(linkFile), relativePath));
			}
		}

		private static string ReadLinkInfoPath(byte[] data, int start)
		{
			int headerSize = BitConverter.ToInt32(data, start + 4);
			int linkInfoFlags = BitConverter.ToInt32(data, start + 8);
			if ((linkInfoFlags & 1) == 0)
			{
				return string.Empty;
			}
			if (headerSize >= 0x24)
			{
				return ReadString(data, start + BitConverter.ToInt32(data, start + 0x1C), true) +
					ReadString(data, start + BitConverter.ToInt32(data, start + 0x20), true);
			}
			return ReadString(data, start + BitConverter.ToInt32(data, start + 0x10), false) +
				ReadString(data, start + BitConverter.ToInt32(data, start + 0x18), false);
		}

		private static string ReadString(byte[] data, int offset, bool unicode)
		{
			int end = offset;
			int width = unicode ? 2 : 1;
			while (end + width <= data.Length && (data[end] != 0 || (unicode && data[end + 1] != 0)))
			{
				end += width;
			}
			return (unicode ? Encoding.Unicode : Encoding.Default).GetString(data, offset, end - offset);
		}
	}
}
