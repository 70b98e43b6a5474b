namespace Torlevel.Gozcu
{
	using System;
	using System.Collections;
	using System.Diagnostics;
	using System.IO;
	using System.Threading;

	/// <summary>
	/// Watches the machine's processes and raises Started once for each process that starts
	/// after this object was created. The process list is read every second, since process
	/// start events are not available everywhere.
	/// </summary>
	public class ProcessInfo
	{
		public delegate void StartedEventHandler(object sender, StartedEventArgs e);

		private const int POLLINTERVAL = 1000;
		private readonly object pollLock = new object();
		private Hashtable knownProcesses = new Hashtable();
		private StartedEventHandler started;
		private Timer timer;

		public ProcessInfo(string processName)
		{
			knownProcesses = ReadProcesses();
		}

		/// <summary>
		/// Watching begins with the first subscriber, so an instance only used for KillProcess
		/// reads the process list once.
		/// </summary>
		public event StartedEventHandler Started
		{
			add
			{
				lock (pollLock)
				{
					started += value;
					if (timer == null)
					{
						timer = new Timer(new TimerCallback(Poll), null, POLLINTERVAL, POLLINTERVAL);
					}
				}
			}
			remove
			{
				lock (pollLock)
				{
					started -= value;
				}
			}
		}

		/// <summary>
		/// Maps each running process id to its start time and file name; a known id with another
		/// start time is a new process that reused the id.
		/// </summary>
		private static Hashtable ReadProcesses()
		{
			Hashtable processes = new Hashtable();
			foreach (Process p in Process.GetProcesses())
			{
				try
				{
					processes[p.Id + "/" + p.StartTime.Ticks] = p;
				}
				catch
				{
					// The process ended while it was read.
				}
			}
			return processes;
		}

		private void Poll(object state)
		{
			if (!Monitor.TryEnter(pollLock))
			{
				return;
			}
			try
			{
				Hashtable running = ReadProcesses();
				foreach (DictionaryEntry entry in running)
				{
					try
					{
						if (!knownProcesses.ContainsKey(entry.Key) && started != null)
						{
							started(this, new StartedEventArgs(GetProcessFileName((Process)entry.Value)));
						}
					}
					catch
					{
						// The process ended while it was read; a failing handler must not end the watch.
					}
				}
				knownProcesses = running;
			}
			finally
			{
				Monitor.Exit(pollLock);
			}
		}

		/// <summary>
		/// The program file's name, with its extension where the system gives the file one.
		/// </summary>
		private static string GetProcessFileName(Process p)
		{
			string name = p.ProcessName;
			try
			{
				string extension = Path.GetExtension(p.MainModule.FileName);
				if (extension.Length > 0 && !name.EndsWith(extension, StringComparison.OrdinalIgnoreCase))
				{
					name += extension;
				}
			}
			catch
			{
			}
			return name;
		}

		/// <summary>
		/// Ends every process of the given name, which may carry its extension ("notepad.exe") or
		/// not ("iexplore").
		/// </summary>
		public void KillProcess(string processName)
		{
			string name = processName;
			if (Path.GetExtension(name).Length > 0)
			{
				name = Path.GetFileNameWithoutExtension(name);
			}
			foreach (Process p in Process.GetProcessesByName(name))
			{
				try
				{
					p.Kill();
				}
				catch
				{
				}
			}
		}
	}
}
