// Stand-in for the Microsoft.ApplicationBlocks.Updater block, which no package registry serves.
// It keeps only the members the program calls and does the work itself: it reads the update
// manifest list from the address in the config setting "Updater.ManifestUri" (an XML document
// <Manifests><Manifest Version="1.2.0.0"><File>name</File>...</Manifest></Manifests>, the files
// named relative to the list), offers the manifests newer than the calling program, downloads
// their files through WebRequest on a background thread and copies them into the program's
// folder on Activate.
namespace Microsoft.ApplicationBlocks.Updater
{
	using System;
	using System.Collections;
	using System.Configuration;
	using System.IO;
	using System.Net;
	using System.Reflection;
	using System.Runtime.CompilerServices;
	using System.Threading;
	using System.Xml;

	public delegate void DownloadStartedEventHandler(object sender, DownloadStartedEventArgs e);
	public delegate void DownloadProgressEventHandler(object sender, DownloadProgressEventArgs e);
	public delegate void DownloadErrorEventHandler(object sender, ManifestErrorEventArgs e);
	public delegate void DownloadCompletedEventHandler(object sender, ManifestEventArgs e);
	public delegate void ActivationErrorEventHandler(object sender, ManifestErrorEventArgs e);
	public delegate void ActivationInitializationAbortedEventHandler(object sender, ManifestEventArgs e);

	public class Manifest
	{
		public bool Apply;
		public Version Version;
		public Uri[] Files;
		internal string DownloadFolder;
		internal volatile bool Cancelled;
	}

	public class ManifestEventArgs : EventArgs
	{
		public ManifestEventArgs(Manifest manifest) { Manifest = manifest; }
		public Manifest Manifest { get; private set; }
	}

	public class ManifestErrorEventArgs : ManifestEventArgs
	{
		public ManifestErrorEventArgs(Manifest manifest, Exception exception) : base(manifest) { Exception = exception; }
		public Exception Exception { get; private set; }
	}

	public class DownloadStartedEventArgs : ManifestEventArgs
	{
		public DownloadStartedEventArgs(Manifest manifest) : base(manifest) { }
	}

	public class BaseDownloadProgressEventArgs : ManifestEventArgs
	{
		public BaseDownloadProgressEventArgs(Manifest manifest, long bytesTotal, long bytesTransferred, int filesTotal, int filesTransferred) : base(manifest)
		{
			BytesTotal = bytesTotal;
			BytesTransferred = bytesTransferred;
			FilesTotal = filesTotal;
			FilesTransferred = filesTransferred;
		}
		public long BytesTotal { get; private set; }
		public long BytesTransferred { get; private set; }
		public int FilesTotal { get; private set; }
		public int FilesTransferred { get; private set; }
	}

	public class DownloadProgressEventArgs : BaseDownloadProgressEventArgs
	{
		public DownloadProgressEventArgs(Manifest manifest, long bytesTotal, long bytesTransferred, int filesTotal, int filesTransferred)
			: base(manifest, bytesTotal, bytesTransferred, filesTotal, filesTransferred) { }
	}

	public class ApplicationUpdaterManager
	{
		private readonly Assembly application;

		public event DownloadStartedEventHandler DownloadStarted;
		public event DownloadProgressEventHandler DownloadProgress;
		public event DownloadErrorEventHandler DownloadError;
		public event DownloadCompletedEventHandler DownloadCompleted;
		public event ActivationErrorEventHandler ActivationError;
		public event ActivationInitializationAbortedEventHandler ActivationInitializationAborted;

		private ApplicationUpdaterManager(Assembly application)
		{
			this.application = application;
		}

		// Not inlined, so that the calling assembly is the program's and not its caller's.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static ApplicationUpdaterManager GetUpdater()
		{
			return new ApplicationUpdaterManager(Assembly.GetCallingAssembly());
		}

		private static WebResponse Open(Uri address, string method)
		{
			WebRequest request = WebRequest.Create(address);
			request.Method = method;
			request.Proxy = WebRequest.DefaultWebProxy;
			return request.GetResponse();
		}

		public Manifest[] CheckForUpdates()
		{
			Uri listAddress = new Uri(ConfigurationManager.AppSettings["Updater.ManifestUri"]);
			XmlDocument list = new XmlDocument();
			using (WebResponse response = Open(listAddress, "GET"))
			{
				list.Load(response.GetResponseStream());
			}
			Version current = application.GetName().Version;
			ArrayList manifests = new ArrayList();
			foreach (XmlElement element in list.SelectNodes("Manifests/Manifest"))
			{
				Manifest manifest = new Manifest();
				manifest.Version = new Version(element.GetAttribute("Version"));
				if (manifest.Version <= current) continue;
				XmlNodeList files = element.SelectNodes("File");
				manifest.Files = new Uri[files.Count];
				for (int i = 0; i < files.Count; i++)
				{
					manifest.Files[i] = new Uri(listAddress, files[i].InnerText.Trim());
				}
				manifest.Apply = true;
				manifests.Add(manifest);
			}
			return (Manifest[])manifests.ToArray(typeof(Manifest));
		}

		public void BeginDownload(Manifest[] manifests)
		{
			Thread worker = new Thread(delegate()
			{
				foreach (Manifest manifest in manifests)
				{
					if (manifest.Apply) Download(manifest);
				}
			});
			worker.IsBackground = true;
			worker.Start();
		}

		private void Download(Manifest manifest)
		{
			try
			{
				if (DownloadStarted != null) DownloadStarted(this, new DownloadStartedEventArgs(manifest));
				long bytesTotal = 0;
				foreach (Uri file in manifest.Files)
				{
					using (WebResponse response = Open(file, "HEAD"))
					{
						bytesTotal += Math.Max(0, response.ContentLength);
					}
				}
				manifest.DownloadFolder = Path.Combine(Path.GetTempPath(), "Updater", manifest.Version.ToString());
				Directory.CreateDirectory(manifest.DownloadFolder);
				long bytesTransferred = 0;
				byte[] buffer = new byte[8192];
				for (int i = 0; i < manifest.Files.Length; i++)
				{
					string target = Path.Combine(manifest.DownloadFolder, Path.GetFileName(manifest.Files[i].LocalPath));
					using (WebResponse response = Open(manifest.Files[i], "GET"))
					using (Stream source = response.GetResponseStream())
					using (FileStream destination = File.Create(target))
					{
						int read;
						while ((read = source.Read(buffer, 0, buffer.Length)) > 0)
						{
							if (manifest.Cancelled) return;
							destination.Write(buffer, 0, read);
							bytesTransferred += read;
							if (DownloadProgress != null)
								DownloadProgress(this, new DownloadProgressEventArgs(manifest, Math.Max(bytesTotal, bytesTransferred), bytesTransferred, manifest.Files.Length, i));
						}
					}
					if (DownloadProgress != null)
						DownloadProgress(this, new DownloadProgressEventArgs(manifest, Math.Max(bytesTotal, bytesTransferred), bytesTransferred, manifest.Files.Length, i + 1));
				}
				if (!manifest.Cancelled && DownloadCompleted != null) DownloadCompleted(this, new ManifestEventArgs(manifest));
			}
			catch (Exception ex)
			{
				if (!manifest.Cancelled && DownloadError != null) DownloadError(this, new ManifestErrorEventArgs(manifest, ex));
			}
		}

		public void CancelDownload(Manifest manifest)
		{
			manifest.Cancelled = true;
		}

		public void Activate(Manifest[] manifests)
		{
			string applicationFolder = Path.GetDirectoryName(application.Location);
			foreach (Manifest manifest in manifests)
			{
				foreach (Uri file in manifest.Files)
				{
					string name = Path.GetFileName(file.LocalPath);
					string target = Path.Combine(applicationFolder, name);
					if (IsLoadedAssembly(target))
					{
						if (ActivationInitializationAborted != null) ActivationInitializationAborted(this, new ManifestEventArgs(manifest));
						return;
					}
				}
				try
				{
					foreach (Uri file in manifest.Files)
					{
						string name = Path.GetFileName(file.LocalPath);
						File.Copy(Path.Combine(manifest.DownloadFolder, name), Path.Combine(applicationFolder, name), true);
					}
				}
				catch (Exception ex)
				{
					if (ActivationError != null) ActivationError(this, new ManifestErrorEventArgs(manifest, ex));
				}
			}
		}

		private static bool IsLoadedAssembly(string path)
		{
			string fullPath = Path.GetFullPath(path);
			foreach (Assembly loaded in AppDomain.CurrentDomain.GetAssemblies())
			{
				if (!loaded.IsDynamic && loaded.Location.Length > 0 && string.Equals(Path.GetFullPath(loaded.Location), fullPath, StringComparison.OrdinalIgnoreCase))
					return true;
			}
			return false;
		}
	}
}
