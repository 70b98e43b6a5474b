namespace Torlevel.Gozcu
{
	using System.Windows.Forms;
    using Torlevel.Gozcu.Common;
    using DotNetSkin.SkinControls;

	/// <summary>
	/// If you want all text button, panels, labels etc. , 
	/// then you must name this control.
	/// </summary>
	///
    public class Localization
	{
		public Localization() {}

		/// <summary>
		/// Initiates all text object due to resource text file.
		/// object should be named like resource text file.
		/// </summary>
		/// <param name="f">Control which will be localized</param>
		public static void Localize(System.Windows.Forms.Control f)
		{
            // Forms look up the key "<Name>FormTitle".
            if (f is System.Windows.Forms.Form)
            {
                try
                {
                    f.Text = Resource.Get(string.Format("{0}FormTitle", f.Name));
                }
                catch { }
            }
            foreach (Control c in f.Controls)
			{
                // Only these types are localized and walked into. Children of other containers are
                // never reached.
                if (c is System.Windows.Forms.UserControl ||
                    c is System.Windows.Forms.Panel ||
                    c is System.Windows.Forms.Label ||
                    c is System.Windows.Forms.GroupBox ||
                    c is SkinButton ||
                    c is SkinCheckBox ||
                    c is SkinRadioButton)
                {
                    try
                    {
                        try
                        {
                            // Drops a three-character prefix, so "lblTitle" looks up "Title".
                            // Shorter names or missing keys leave the text unchanged.
                            c.Text = Resource.Get(c.Name.Substring(3));
                        }
                        catch { }
                    }
                    finally
                    {
                        // Runs in finally so child controls are localized even when the parent's
                        // lookup fails.
                        if (c.Controls.Count > 0)
                            Localization.Localize(c);

                    }
			    }
			}

		}
	}
}
