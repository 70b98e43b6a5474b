/*
 * Event data carrying the name of a process that was seen starting.
 */
using System;

namespace Torlevel.Gozcu
{
	#region StartedEventArgs
	
	public class StartedEventArgs : EventArgs
	{
		private string _processName = string.Empty;
		public string ProcessName 
		{ 
			get 
			{
				return _processName;
			}
			set
			{
				_processName = value;
			}
		}

		public StartedEventArgs(string processName)
		{ 
			ProcessName = processName; 
		}
	}

	#endregion
}
