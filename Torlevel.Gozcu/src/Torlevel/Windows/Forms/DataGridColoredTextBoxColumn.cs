namespace Torlevel.Windows.Forms
{
    using System;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Windows.Forms;
    using System.ComponentModel.Design;

    

	/// <summary>
	/// Text box column that colours schedule cells by their access state.
	/// </summary>
	public class DataGridColoredTextBoxColumn : DataGridTextBoxColumn
	{

		/// <summary>
		/// Row index last selected through Edit; -1 means none, so the first edit has nothing to
		/// unselect.
		/// </summary>
		int SelectedRow = -1;

        protected override void Edit(
        System.Windows.Forms.CurrencyManager source,
        int rowNum,
        System.Drawing.Rectangle bounds,
        bool readOnly,
        string instantText,
        bool cellIsVisible)
        {

            // If a cell is currently selected, deselect it.
            if (SelectedRow > -1 &&
                SelectedRow < source.List.Count + 1)
            {
                this.DataGridTableStyle.DataGrid.UnSelect(SelectedRow);
            }
            // Store the selected row when the cell
            // enters edit mode.
            SelectedRow = rowNum;
            this.DataGridTableStyle.DataGrid.Select(SelectedRow);
        }
        protected override void Paint(
          Graphics g,
          Rectangle bounds,
          CurrencyManager source,
          int rowNum,
          Brush backBrush,
          Brush foreBrush,
          bool alignToRight)
        {
            // The finally block always runs the base paint with whatever brushes were set, so a
            // value that is not a string or is too short still draws with the default colours.
            // The brushes made here are released after that paint.
            Brush ownBackBrush = null, ownForeBrush = null;
            try
            {
                object val = GetColumnValueAtRow(source, rowNum);
                if (val != null)
                {
                    // A comma marks a scheduled cell. Index 0 holds the internet flag and index 2
                    // the computer flag. The table style names the grid ("Internet" or "PC"), so
                    // for "1,0" a cell of the Internet grid paints red and one of the PC grid green.
                    bool isScheduledCell = ((string)val).IndexOf(",") > -1;
                    if (isScheduledCell == true)
                    {
                        bool isInternetGrid =
                          this.DataGridTableStyle.MappingName == "Internet";
                        char accessFlag = isInternetGrid ?
                          ((string)val)[0] : ((string)val)[2];

                        LinearGradientBrush lgBrush = null;
                        if (accessFlag == '1')
                        {
                            lgBrush =
                              new LinearGradientBrush(
                              bounds,
                              Color.FromArgb(255, 0, 0),
                              Color.FromArgb(128, 20, 20),
                              LinearGradientMode.ForwardDiagonal);
                        }
                        else
                        {
                            lgBrush =
                              new LinearGradientBrush(
                              bounds,
                              Color.FromArgb(0, 255, 0),
                              Color.FromArgb(20, 128, 20),
                              LinearGradientMode.ForwardDiagonal);
                        }
                        // The text brush is the same gradient as the background, so a scheduled
                        // cell shows colour only.
                        backBrush = ownBackBrush = lgBrush;
                        foreBrush = lgBrush;

                    }
                    else
                    {
                        // Values without a comma draw as black cells with white text.
                        LinearGradientBrush lgBrush =
                                      new LinearGradientBrush(
                                      bounds,
                                      Color.FromArgb(0, 0, 0),
                                      Color.FromArgb(0, 0, 0),
                                      LinearGradientMode.ForwardDiagonal);
                        backBrush = ownBackBrush = lgBrush;
                        foreBrush = ownForeBrush = new SolidBrush(Color.White);
                    }
                }
            }
            catch
            {
            }
            finally
            {
                base.Paint(g, bounds, source, rowNum, backBrush, foreBrush, alignToRight);
                if (ownBackBrush != null) ownBackBrush.Dispose();
                if (ownForeBrush != null) ownForeBrush.Dispose();
            }
        }

    }
}
