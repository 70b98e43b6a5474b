namespace Torlevel.Windows.Forms
{
	using System.Windows.Forms;

	/// <summary>
	/// Data grid whose columns and rows the user cannot resize: a press on a column or row border
	/// is not passed on.
	/// </summary>
	public class FixedWidthDataGrid : DataGrid
	{
		protected override void OnMouseDown(MouseEventArgs e)
		{
			DataGrid.HitTestType type = HitTest(e.X, e.Y).Type;
			if (type == DataGrid.HitTestType.ColumnResize || type == DataGrid.HitTestType.RowResize)
			{
				return;
			}
			base.OnMouseDown(e);
		}
	}
}
