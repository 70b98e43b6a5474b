/*
 * Shows a week of hourly slots in two grids, one for Internet access and one for computer use, and
 * writes a slot back to the database each time a user clicks a cell. Both grids are filled from
 * the same seven per-day tables. Each hour column holds a value such as "1,0": the first character
 * is the Internet flag and the third is the computer flag. The confirmation logic treats "1" as
 * forbidden. Localize loads the grids, so nothing is shown or clickable before it runs. A click
 * flips one flag in that grid's own table and repaints, then UpdateDatabase merges that flag with
 * the other one read from the database.
 */
namespace Torlevel.Gozcu {
  using System;
  using System.Drawing;
  using System.ComponentModel;
  using System.Data;
  using System.Windows.Forms;
  using System.Globalization;
  using System.Text;
  using Torlevel.Gozcu.Common;
  using Torlevel.Gozcu.DataLayer;

  public class TimeLimits : System.Windows.Forms.UserControl {
    /// <summary>
    /// Grid for the Internet flags. Only the day name and the hour columns are styled, so grid
    /// column n shows data column n + 1.
    /// </summary>
    private Torlevel.Windows.Forms.FixedWidthDataGrid grdInternet;
    /// <summary>
    /// Grid for the computer-use flags, laid out the same way as grdInternet.
    /// </summary>
    private Torlevel.Windows.Forms.FixedWidthDataGrid grdPC;
    private System.Windows.Forms.Label lblInternetAccessTimeLimits;
    private System.Windows.Forms.Label lblForbiddenLegend;
    private System.Windows.Forms.Label lblAllowedLegend;
    private System.Windows.Forms.Label lblComputerAccessTimeLimits;
    private System.Windows.Forms.PictureBox pictureBox1;
    private System.Windows.Forms.PictureBox pictureBox2;
    private System.Windows.Forms.PictureBox pictureBox3;
    private System.Windows.Forms.PictureBox pictureBox4;
    private System.Windows.Forms.PictureBox pictureBox5;
    private PictureBox pictureBox6;

    /// <summary> 
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.Container components = null;

    public TimeLimits() {
      // This call is required by the Windows.Forms Designer.
      InitializeComponent();
    }
    /// <summary>
    /// Localize the user interface
    /// </summary>
    public void Localize() {
      // Both grids are reloaded after localizing because the day names in the first column come
      // from the configured locale, and UpdateDatabase matches rows by those same names.
      Localization.Localize(this);
      LoadInternetSettings();
      LoadPCSettings();
    }
    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing) {
      // Designer components are released only on an explicit Dispose, before the base control
      // releases its child controls.
      if (disposing) {
        if (components != null) {
          components.Dispose();
        }
      }
      base.Dispose(disposing);
    }

    #region Component Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent() {
      System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(TimeLimits));
      this.lblInternetAccessTimeLimits = new System.Windows.Forms.Label();
      this.grdInternet = new Torlevel.Windows.Forms.FixedWidthDataGrid();
      this.grdPC = new Torlevel.Windows.Forms.FixedWidthDataGrid();
      this.lblComputerAccessTimeLimits = new System.Windows.Forms.Label();
      this.lblForbiddenLegend = new System.Windows.Forms.Label();
      this.lblAllowedLegend = new System.Windows.Forms.Label();
      this.pictureBox1 = new System.Windows.Forms.PictureBox();
      this.pictureBox2 = new System.Windows.Forms.PictureBox();
      this.pictureBox3 = new System.Windows.Forms.PictureBox();
      this.pictureBox4 = new System.Windows.Forms.PictureBox();
      this.pictureBox5 = new System.Windows.Forms.PictureBox();
      this.pictureBox6 = new System.Windows.Forms.PictureBox();
      ((System.ComponentModel.ISupportInitialize)(this.grdInternet)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.grdPC)).BeginInit();
      this.SuspendLayout();
      // 
      // lblInternetAccessTimeLimits
      // 
      this.lblInternetAccessTimeLimits.Font = new System.Drawing.Font("Tahoma", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(162)));
      this.lblInternetAccessTimeLimits.ForeColor = System.Drawing.Color.Black;
      this.lblInternetAccessTimeLimits.Location = new System.Drawing.Point(16, 80);
      this.lblInternetAccessTimeLimits.Name = "lblInternetAccessTimeLimits";
      this.lblInternetAccessTimeLimits.Size = new System.Drawing.Size(480, 23);
      this.lblInternetAccessTimeLimits.TabIndex = 107;
      this.lblInternetAccessTimeLimits.Text = "Internet Access Time Limits";
      this.lblInternetAccessTimeLimits.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      // 
      // grdInternet
      // 
      this.grdInternet.AllowNavigation = false;
      this.grdInternet.AllowSorting = false;
      this.grdInternet.BackgroundColor = System.Drawing.Color.LightGray;
      this.grdInternet.BorderStyle = System.Windows.Forms.BorderStyle.None;
      this.grdInternet.CaptionVisible = false;
      this.grdInternet.DataMember = "";
      this.grdInternet.HeaderForeColor = System.Drawing.SystemColors.ControlText;
      this.grdInternet.Location = new System.Drawing.Point(8, 144);
      this.grdInternet.Name = "grdInternet";
      this.grdInternet.ParentRowsBackColor = System.Drawing.Color.Black;
      this.grdInternet.ParentRowsVisible = false;
      this.grdInternet.RowHeadersVisible = false;
      this.grdInternet.Size = new System.Drawing.Size(690, 136);
      this.grdInternet.TabIndex = 108;
      this.grdInternet.MouseUp += new System.Windows.Forms.MouseEventHandler(this.grdInternet_MouseUp);
      // 
      // grdPC
      // 
      this.grdPC.AllowNavigation = false;
      this.grdPC.BackgroundColor = System.Drawing.Color.LightGray;
      this.grdPC.BorderStyle = System.Windows.Forms.BorderStyle.None;
      this.grdPC.CaptionVisible = false;
      this.grdPC.DataMember = "";
      this.grdPC.HeaderForeColor = System.Drawing.SystemColors.ControlText;
      this.grdPC.Location = new System.Drawing.Point(8, 376);
      this.grdPC.Name = "grdPC";
      this.grdPC.ParentRowsBackColor = System.Drawing.Color.Black;
      this.grdPC.ParentRowsVisible = false;
      this.grdPC.RowHeadersVisible = false;
      this.grdPC.Size = new System.Drawing.Size(690, 136);
      this.grdPC.TabIndex = 110;
      this.grdPC.MouseUp += new System.Windows.Forms.MouseEventHandler(this.grdPC_MouseUp);
      // 
      // lblComputerAccessTimeLimits
      // 
      this.lblComputerAccessTimeLimits.Font = new System.Drawing.Font("Tahoma", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(162)));
      this.lblComputerAccessTimeLimits.ForeColor = System.Drawing.Color.Black;
      this.lblComputerAccessTimeLimits.Location = new System.Drawing.Point(16, 312);
      this.lblComputerAccessTimeLimits.Name = "lblComputerAccessTimeLimits";
      this.lblComputerAccessTimeLimits.Size = new System.Drawing.Size(496, 23);
      this.lblComputerAccessTimeLimits.TabIndex = 211;
      this.lblComputerAccessTimeLimits.Text = "Computer Usage Time Limits";
      this.lblComputerAccessTimeLimits.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      // 
      // lblForbiddenLegend
      // 
      this.lblForbiddenLegend.BackColor = System.Drawing.Color.Red;
      this.lblForbiddenLegend.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(162)));
      this.lblForbiddenLegend.ForeColor = System.Drawing.Color.White;
      this.lblForbiddenLegend.Location = new System.Drawing.Point(520, 80);
      this.lblForbiddenLegend.Name = "lblForbiddenLegend";
      this.lblForbiddenLegend.Size = new System.Drawing.Size(80, 23);
      this.lblForbiddenLegend.TabIndex = 214;
      this.lblForbiddenLegend.Text = "Forbidden";
      this.lblForbiddenLegend.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      // 
      // lblAllowedLegend
      // 
      this.lblAllowedLegend.BackColor = System.Drawing.Color.Green;
      this.lblAllowedLegend.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(162)));
      this.lblAllowedLegend.ForeColor = System.Drawing.Color.White;
      this.lblAllowedLegend.Location = new System.Drawing.Point(608, 80);
      this.lblAllowedLegend.Name = "lblAllowedLegend";
      this.lblAllowedLegend.Size = new System.Drawing.Size(80, 23);
      this.lblAllowedLegend.TabIndex = 213;
      this.lblAllowedLegend.Text = "Allowed";
      this.lblAllowedLegend.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      // 
      // pictureBox1
      // 
      this.pictureBox1.Image = ((System.Drawing.Image) (resources.GetObject("pictureBox1.Image")));
      this.pictureBox1.Location = new System.Drawing.Point(368, 112);
      this.pictureBox1.Name = "pictureBox1";
      this.pictureBox1.Size = new System.Drawing.Size(32, 32);
      this.pictureBox1.TabIndex = 215;
      this.pictureBox1.TabStop = false;
      // 
      // pictureBox2
      // 
      this.pictureBox2.Image = ((System.Drawing.Image) (resources.GetObject("pictureBox2.Image")));
      this.pictureBox2.Location = new System.Drawing.Point(368, 344);
      this.pictureBox2.Name = "pictureBox2";
      this.pictureBox2.Size = new System.Drawing.Size(32, 32);
      this.pictureBox2.TabIndex = 216;
      this.pictureBox2.TabStop = false;
      // 
      // pictureBox3
      // 
      this.pictureBox3.Image = ((System.Drawing.Image) (resources.GetObject("pictureBox3.Image")));
      this.pictureBox3.Location = new System.Drawing.Point(56, 112);
      this.pictureBox3.Name = "pictureBox3";
      this.pictureBox3.Size = new System.Drawing.Size(32, 32);
      this.pictureBox3.TabIndex = 217;
      this.pictureBox3.TabStop = false;
      // 
      // pictureBox4
      // 
      this.pictureBox4.Image = ((System.Drawing.Image) (resources.GetObject("pictureBox4.Image")));
      this.pictureBox4.Location = new System.Drawing.Point(680, 112);
      this.pictureBox4.Name = "pictureBox4";
      this.pictureBox4.Size = new System.Drawing.Size(32, 32);
      this.pictureBox4.TabIndex = 218;
      this.pictureBox4.TabStop = false;
      // 
      // pictureBox5
      // 
      this.pictureBox5.Image = ((System.Drawing.Image) (resources.GetObject("pictureBox5.Image")));
      this.pictureBox5.Location = new System.Drawing.Point(680, 344);
      this.pictureBox5.Name = "pictureBox5";
      this.pictureBox5.Size = new System.Drawing.Size(32, 32);
      this.pictureBox5.TabIndex = 219;
      this.pictureBox5.TabStop = false;
      // 
      // pictureBox6
      // 
      this.pictureBox6.Image = ((System.Drawing.Image) (resources.GetObject("pictureBox6.Image")));
      this.pictureBox6.Location = new System.Drawing.Point(56, 344);
      this.pictureBox6.Name = "pictureBox6";
      this.pictureBox6.Size = new System.Drawing.Size(32, 32);
      this.pictureBox6.TabIndex = 220;
      this.pictureBox6.TabStop = false;
      // 
      // TimeLimits
      // 
      this.BackColor = System.Drawing.Color.LightGray;
      this.Controls.Add(this.pictureBox6);
      this.Controls.Add(this.pictureBox5);
      this.Controls.Add(this.pictureBox4);
      this.Controls.Add(this.pictureBox3);
      this.Controls.Add(this.pictureBox2);
      this.Controls.Add(this.pictureBox1);
      this.Controls.Add(this.lblForbiddenLegend);
      this.Controls.Add(this.lblAllowedLegend);
      this.Controls.Add(this.lblComputerAccessTimeLimits);
      this.Controls.Add(this.grdPC);
      this.Controls.Add(this.grdInternet);
      this.Controls.Add(this.lblInternetAccessTimeLimits);
      this.Name = "TimeLimits";
      this.Size = new System.Drawing.Size(896, 664);
      this.Load += new System.EventHandler(this.TimeLimits_Load);
      ((System.ComponentModel.ISupportInitialize)(this.grdInternet)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.grdPC)).EndInit();
      this.ResumeLayout(false);

    }
    #endregion

    /// <summary>
    /// Load the internet settings from the database
    /// </summary>
    private void LoadInternetSettings() {
      // The configured locale, not the thread culture, supplies the day names; TodayString and
      // UpdateDatabase use the same source, so the names compare equal.
      CultureInfo cu = new CultureInfo(Configuration.GetLocale());
      DbManager dbManager = new DbManager();
      dbManager.SetupConnection(Configuration.ConfigPath);
      StringBuilder strSelect = new StringBuilder();
      // Each day table's rows are prefixed with a day number and the localized day name. The
      // combined result therefore has the number at data column 0, DayName at column 1, and the
      // table's own columns from index 2 on.
      strSelect.AppendFormat("select 1,'{0}' as  DayName, * from TBL_MONDAY",cu.DateTimeFormat.GetDayName(DayOfWeek.Monday));
      strSelect.Append(" union ");
      strSelect.AppendFormat("select 2,'{0}',* from TBL_TUESDAY",cu.DateTimeFormat.GetDayName(DayOfWeek.Tuesday));
      strSelect.Append(" union ");
      strSelect.AppendFormat("select 3,'{0}',* from TBL_WEDNESDAY",cu.DateTimeFormat.GetDayName(DayOfWeek.Wednesday));
      strSelect.Append(" union ");
      strSelect.AppendFormat("select 4,'{0}',* from TBL_THURSDAY",cu.DateTimeFormat.GetDayName(DayOfWeek.Thursday));
      strSelect.Append(" union ");
      strSelect.AppendFormat("select 5,'{0}',* from TBL_FRIDAY",cu.DateTimeFormat.GetDayName(DayOfWeek.Friday));
      strSelect.Append(" union ");
      strSelect.AppendFormat("select 6,'{0}',* from TBL_SATURDAY",cu.DateTimeFormat.GetDayName(DayOfWeek.Saturday));
      strSelect.Append(" union ");
      strSelect.AppendFormat("select 7,'{0}',* from TBL_SUNDAY",cu.DateTimeFormat.GetDayName(DayOfWeek.Sunday));

      // Only the first table of the returned DataSet is used.
      DataTable dt = dbManager.ExecuteDataSet(strSelect.ToString()).Tables[0];
      // With the 60-pixel day column, 60 + 24 × 26 = 684 pixels, which fits inside the 690-pixel
      // grid.
      int mappingNamesWidth = 26;
      DataGridTableStyle tbStyle = new DataGridTableStyle();
      Torlevel.Windows.Forms.DataGridColoredTextBoxColumn dateColumn1 = new Torlevel.Windows.Forms.DataGridColoredTextBoxColumn();		
      dateColumn1.MappingName = "DayName";
      dateColumn1.Width = 60;
      tbStyle.RowHeadersVisible = false;
      tbStyle.AllowSorting = false;
      tbStyle.GridColumnStyles.Add(dateColumn1);
      grdInternet.Font = new System.Drawing.Font("Arial", 6F);
      // Data columns 2 through 25 are styled, 24 in all, each headed by its own column name. Data
      // column 0 and any column past index 25 have no style, so the grid does not show them.
      for (int i = 2; i < 26; i++) {
        Torlevel.Windows.Forms.DataGridColoredTextBoxColumn dateColumn = new Torlevel.Windows.Forms.DataGridColoredTextBoxColumn();		
        dateColumn.MappingName = dt.Columns[i].ColumnName;
        dateColumn.Width = mappingNamesWidth;
        dateColumn.HeaderText = dt.Columns[i].ColumnName;
        tbStyle.GridColumnStyles.Add(dateColumn);
      }
      // A table style is applied only when its MappingName equals the bound table's name, so both
      // are set to "Internet".
      dt.TableName = "Internet";
      tbStyle.MappingName = dt.TableName;		
      grdInternet.TableStyles.Clear();
      grdInternet.TableStyles.Add(tbStyle);      
      // Binding after the style is added makes the grid show just the styled columns.
      grdInternet.DataSource = dt;
      // Editing through the grid is turned off, so slots change only through the MouseUp handlers
      // writing to the table itself and repainting the grid; the view refuses writes through the
      // grid indexer.
      CurrencyManager cm = (CurrencyManager)this.BindingContext[grdInternet.DataSource, grdInternet.DataMember];
      ((DataView)cm.List).AllowEdit = false;
      ((DataView)cm.List).AllowNew = false;					
    }

    /// <summary>
    /// Load the PC settings from the database
    /// </summary>
    private void LoadPCSettings() {
      // Same query and layout as LoadInternetSettings, but into a separate DataTable named "PC",
      // so each grid holds its own copy of the same rows.
      CultureInfo cu = new CultureInfo(Configuration.GetLocale());
      DbManager dbManager = new DbManager();
      dbManager.SetupConnection(Configuration.ConfigPath);
      StringBuilder strSelect = new StringBuilder();
      strSelect.AppendFormat("select 1,'{0}' as  DayName, * from TBL_MONDAY",cu.DateTimeFormat.GetDayName(DayOfWeek.Monday));
      strSelect.Append(" union ");
      strSelect.AppendFormat("select 2,'{0}',* from TBL_TUESDAY",cu.DateTimeFormat.GetDayName(DayOfWeek.Tuesday));
      strSelect.Append(" union ");
      strSelect.AppendFormat("select 3,'{0}',* from TBL_WEDNESDAY",cu.DateTimeFormat.GetDayName(DayOfWeek.Wednesday));
      strSelect.Append(" union ");
      strSelect.AppendFormat("select 4,'{0}',* from TBL_THURSDAY",cu.DateTimeFormat.GetDayName(DayOfWeek.Thursday));
      strSelect.Append(" union ");
      strSelect.AppendFormat("select 5,'{0}',* from TBL_FRIDAY",cu.DateTimeFormat.GetDayName(DayOfWeek.Friday));
      strSelect.Append(" union ");
      strSelect.AppendFormat("select 6,'{0}',* from TBL_SATURDAY",cu.DateTimeFormat.GetDayName(DayOfWeek.Saturday));
      strSelect.Append(" union ");
      strSelect.AppendFormat("select 7,'{0}',* from TBL_SUNDAY",cu.DateTimeFormat.GetDayName(DayOfWeek.Sunday));

      DataTable dt = dbManager.ExecuteDataSet(strSelect.ToString()).Tables[0];
      int mappingNamesWidth = 26;
      DataGridTableStyle tbStyle = new DataGridTableStyle();
      Torlevel.Windows.Forms.DataGridColoredTextBoxColumn dateColumn1 = new Torlevel.Windows.Forms.DataGridColoredTextBoxColumn();		
      dateColumn1.MappingName = "DayName";
      dateColumn1.Width = 60;
      tbStyle.RowHeadersVisible = false;
      tbStyle.GridColumnStyles.Add(dateColumn1);
      tbStyle.AllowSorting = false;
      grdPC.Font = new System.Drawing.Font("Arial", 6F);
      for (int i = 2; i < 26; i++) {
        Torlevel.Windows.Forms.DataGridColoredTextBoxColumn dateColumn = new Torlevel.Windows.Forms.DataGridColoredTextBoxColumn();		
        dateColumn.MappingName = dt.Columns[i].ColumnName;
        dateColumn.Width = mappingNamesWidth;
        dateColumn.HeaderText = dt.Columns[i].ColumnName;
        tbStyle.GridColumnStyles.Add(dateColumn);
      }
      dt.TableName = "PC";
      tbStyle.MappingName = dt.TableName;		
      grdPC.TableStyles.Clear();
      grdPC.TableStyles.Add(tbStyle);      
      grdPC.DataSource = dt;
      CurrencyManager cm = (CurrencyManager)this.BindingContext[grdPC.DataSource, grdPC.DataMember];
      ((DataView)cm.List).AllowEdit = false;
      ((DataView)cm.List).AllowNew = false;            
    }

    /// <summary>
    /// Checks if the change occurs within a forbidden timeslot and prompts the user to confirm
    /// </summary>
    /// <returns>True if the change is allowed, false if denied</returns>
    private bool AreYouSure() {
      // The current grid column plus one gives the data column, whose name is parsed as the hour
      // the slot starts; like UpdateDatabase, this reads CurrentCell rather than the click
      // position.
      string propertyName = ((DataTable)grdPC.DataSource).Columns[grdPC.CurrentCell.ColumnNumber + 1].ColumnName;
      string dayName = ((DataTable)grdPC.DataSource).Rows[grdPC.CurrentCell.RowNumber][1].ToString();
      int fromTime = Convert.ToInt32(propertyName);
      // Each column covers one hour. For column "14", fromTime is 14 and toTime is 15, so the
      // prompt appears only from 14:00 to 14:59 on the row's own day.
      int toTime = fromTime + 1;
      int currentHour = DateTime.Now.Hour;
      if (currentHour >= fromTime && currentHour < toTime && this.TodayString() == dayName) {
        if(MessageBox.Show(Resource.Get("Message.CurrentTimeSpanSelectedShutDown"),Resource.MessageBoxTitle,MessageBoxButtons.YesNo,MessageBoxIcon.Question) == DialogResult.No)
        {
          // if the user denies the change
          return false;
        }
        else {
          // if the user confirms the change
          return true;
        }
      }
      // Any other hour or day needs no confirmation.
      return true;
    }

    /// <summary>
    /// Returns the day name of today
    /// </summary>
    private string TodayString() {
      CultureInfo cu = new CultureInfo(Configuration.GetLocale());
      return cu.DateTimeFormat.GetDayName(DateTime.Now.DayOfWeek);
    }

    /// <summary>
    /// Occurs when the user clicks on PC access grid
    /// </summary>
    private void grdPC_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e) {
      Point pt = new System.Drawing.Point(e.X, e.Y);
      DataGrid.HitTestInfo hit = this.grdPC.HitTest(pt);
      // Clicks on headers or empty grid space fall outside this branch and change nothing.
      if (hit.Type == DataGrid.HitTestType.Cell) {
        string value = (string) grdPC[hit.Row,hit.Column];
        // Cells whose text has no comma are left untouched.
        if(value.IndexOf(",") > -1) {					
          // reverse the second char and insert back into the datagrid
          string newValue = ((value[2] == '1')? "0":"1");
          if (newValue == "1") {
            // Forbidding a slot goes through the prompt; if the user declines, neither the grid
            // nor the database changes.
            if(this.AreYouSure()) {
              value = value.Substring(0,2) + newValue;
              // insert back into the grid's table (grid column n shows data column n + 1)
              ((DataTable)grdPC.DataSource).Rows[hit.Row][hit.Column + 1] = value;				
              grdPC.Invalidate();
              // UpdateDatabase reads the grid's CurrentCell rather than the hit position, so it
              // relies on the click having made this cell current.
              this.UpdateDatabase(true,newValue);	
            }
          }
          else {
            // allowed timeslot, no need for confirmation
            value = value.Substring(0,2) + newValue;
            // insert back into the grid's table
            ((DataTable)grdPC.DataSource).Rows[hit.Row][hit.Column + 1] = value;				
            grdPC.Invalidate();
            this.UpdateDatabase(true,newValue);	
          }
        }
      }				
    }

    /// <summary>
    /// Update the change in the database
    /// </summary>
    /// <param name="isPc">True if it is the PC grid, false if it is the internet grid</param>
    /// <param name="changedValue">The changed bit</param>
    private void UpdateDatabase(bool isPc,string changedValue) {
      CultureInfo cu = new CultureInfo(Configuration.GetLocale());
      string dayName = string.Empty;
      string propertyName = string.Empty;
      DataGrid dg = null;
      // isPc picks the grid whose CurrentCell locates the slot, and below it decides which
      // character of the stored value is replaced.
      if(isPc) {
        isPc = true;
        dg = this.grdPC;
      }
      else {
        dg = this.grdInternet;
      }
      DataColumnCollection cols = ((DataTable)dg.DataSource).Columns;
      // CurrentCell holds grid coordinates; adding one maps them to the data column, as in the
      // click handlers.
      propertyName = cols[dg.CurrentCell.ColumnNumber +1].ColumnName;
      DataRowCollection rows = ((DataTable)dg.DataSource).Rows;
      dayName = rows[dg.CurrentCell.RowNumber][1].ToString();
      string tableName = "TBL_";
      // The localized name in column 1 is mapped back to its table, which needs the same locale
      // that was used when the grid was loaded.
      if (dayName == cu.DateTimeFormat.GetDayName(DayOfWeek.Monday)) {
        tableName+="MONDAY";
      }
      else 
        if (dayName == cu.DateTimeFormat.GetDayName(DayOfWeek.Tuesday)) {
          tableName+="TUESDAY";
        }
        else 
          if (dayName == cu.DateTimeFormat.GetDayName(DayOfWeek.Wednesday)) {
            tableName+="WEDNESDAY";
          }
          else 
            if (dayName == cu.DateTimeFormat.GetDayName(DayOfWeek.Thursday)) {
              tableName+="THURSDAY";
            }
            else 
              if (dayName == cu.DateTimeFormat.GetDayName(DayOfWeek.Friday)) {
                tableName+="FRIDAY";
              }
              else 
                if (dayName == cu.DateTimeFormat.GetDayName(DayOfWeek.Saturday)) {
                  tableName+="SATURDAY";
                }
                else 
                  if (dayName == cu.DateTimeFormat.GetDayName(DayOfWeek.Sunday)) {
                    tableName+="SUNDAY";
                  }
      DbManager dbManager = new DbManager();
      dbManager.SetupConnection(Configuration.ConfigPath);
      // The flag not being changed comes from the database, not from either grid. For example, if
      // the stored value is "1,0", a PC change to "1" gives "1,1", and an Internet change to "0"
      // gives "0,0".
      string storedValue = (dbManager.ExecuteScalar("select [" + propertyName + "] from " + tableName)).ToString();
      if (isPc) {
        storedValue = storedValue[0].ToString() + "," + changedValue;
      }
      else {
        storedValue = changedValue + "," + storedValue[2];
      }
      dbManager.SetupConnection(Configuration.ConfigPath);
      // With no WHERE clause, every row of that day's table receives the value. The brackets let
      // the numeric column name be used as an identifier.
      dbManager.ExecuteNonQuery("update " + tableName + " set ["+ propertyName + "] ='" + storedValue + "'");				
    }

    /// <summary>
    /// Wired to Load in InitializeComponent but empty; the grids are filled when Localize runs.
    /// </summary>
    private void TimeLimits_Load(object sender, System.EventArgs e) {
      
    }

    /// <summary>
    /// Occurs when the user clicks on Internet access grid
    /// </summary>
    private void grdInternet_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e) {
      Point pt = new System.Drawing.Point(e.X, e.Y);
      DataGrid.HitTestInfo hit = this.grdInternet.HitTest(pt);
      if (hit.Type == DataGrid.HitTestType.Cell) {
        string value = (string) grdInternet[hit.Row,hit.Column];
        if(value.IndexOf(",") > -1) {					
          // reverse the FIRST char and insert back into the datagrid
          string newValue = ((value[0] == '1')? "0":"1");
          value = newValue + value.Substring(1);
          // insert back into the grid's table
          ((DataTable)grdInternet.DataSource).Rows[hit.Row][hit.Column + 1] = value;												
          grdInternet.Invalidate();
          this.UpdateDatabase(false,newValue);	
        }					
      }				
    }
  }
}
