// Stand-in for the Internet Explorer automation type (Interop.SHDocVw), which exists only as a
// Windows COM library: the browser window's address, the one member the program reads.
namespace SHDocVw
{
	public class InternetExplorer
	{
		public string LocationURL { get; set; }
	}
}
