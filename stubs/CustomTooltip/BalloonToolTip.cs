// Stand-in for the CustomTooltip library's balloon tool tip, which no package registry serves:
// a component on the Windows Forms tool tip with the members the forms call, so the balloon
// texts show when the pointer rests on a control.
namespace CustomTooltip
{
	using System.Drawing;
	using System.Windows.Forms;

	public class BalloonToolTip : System.ComponentModel.Component
	{
		private ToolTip toolTip = new ToolTip();

		public BalloonToolTip()
		{
			toolTip.IsBalloon = true;
		}

		public Color BackColor
		{
			get { return toolTip.BackColor; }
			set { toolTip.BackColor = value; }
		}

		public Color ForeColor
		{
			get { return toolTip.ForeColor; }
			set { toolTip.ForeColor = value; }
		}

		public string Title
		{
			get { return toolTip.ToolTipTitle; }
			set { toolTip.ToolTipTitle = value; }
		}

		public void SetBalloonText(Control control, string text)
		{
			toolTip.SetToolTip(control, text);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				toolTip.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
