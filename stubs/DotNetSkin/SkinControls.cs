// Stand-in for the DotNetSkin.SkinControls library (skinned Windows Forms controls), which no
// package registry serves: the plain Windows Forms button, check box and radio button under the
// names the forms use.
namespace DotNetSkin.SkinControls
{
	public class SkinButton : System.Windows.Forms.Button
	{
	}

	public class SkinCheckBox : System.Windows.Forms.CheckBox
	{
	}

	public class SkinRadioButton : System.Windows.Forms.RadioButton
	{
	}
}
