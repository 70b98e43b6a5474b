namespace Torlevel.Gozcu.DataLayer
{
    using System;
    using System.Data;
    using System.Data.OleDb;
    using System.Collections;
    using System.Configuration;

    /// <summary>
    /// Holds one connection, the last command and a pending parameter list, so an instance serves
    /// one query at a time.
    /// </summary>
    public class DbManager
    {
        private const string DEFAULTCONNECTION = "Default";
        private System.Data.OleDb.OleDbConnection oConnection = null;
        private System.Data.OleDb.OleDbCommand oCommand = null;
        private System.Data.OleDb.OleDbTransaction oTransaction = null;
        private ArrayList mParameters = null;

        public DbManager()
        {
            oConnection = new OleDbConnection();
            mParameters = new ArrayList();
        }

        #region "Methods Parameters"

        public void addParameters(OleDbParameter parameter)
        {
            mParameters.Add(parameter);
        }

        public void addParameters(string name, System.Data.DbType type, int size, System.Data.ParameterDirection direction, byte precision, byte scale, System.Data.DataRowVersion rowVersion, object value)
        {
            OleDbParameter oParam = new OleDbParameter();

            // The "@" prefix is added here but not in the two-argument overload, which takes the
            // name as given.
            oParam.ParameterName = "@" + name;
            oParam.DbType = type;
            oParam.Size = size;
            oParam.Direction = direction;
            oParam.Precision = precision;
            oParam.Scale = scale;
            oParam.SourceColumn = name;
            oParam.SourceVersion = rowVersion;
            oParam.Value = value;
            mParameters.Add(oParam);
        }

        public void addParameters(string name, System.Data.DbType type, int size, object value)
        {
            OleDbParameter oParam = new OleDbParameter();

            oParam.ParameterName = "@" + name;
            oParam.DbType = type;
            oParam.Size = size;
            oParam.Value = value;
           mParameters.Add(oParam);
        }

        public void addParameters(string name, object value)
        {
            // OLE DB binds parameters by position, so they must be added in the order their
            // placeholders appear in the SQL.
            OleDbParameter oParam = new OleDbParameter(name, value);
            mParameters.Add(oParam);
        }

        #endregion

        #region "Methods Connection"

        public void SetupConnection(string path)
        {
            this.SetupConnection(DEFAULTCONNECTION, path);
        }

        private void SetupConnection(string connectionName, string path)
        {
            // Any failure here, including a missing app setting, reaches the caller.
            //verify if the connection name is empty must take the default
            if (connectionName.Trim().Length == 0)
                connectionName = DEFAULTCONNECTION;

            string connectionString = ConfigurationSettings.AppSettings[connectionName];
            // The configured string must contain the token @PATH@ for the given path to take
            // effect; without it the string is used as configured.
            connectionString = connectionString.Replace("@PATH@",path);
            oConnection.ConnectionString= connectionString;
            oConnection.Open();
        }

        public void SetupConnectionFromPath(string path)
        {
                this.oConnection.ConnectionString=path;
                oConnection.Open();
        }

        #endregion

        #region "Metodos Execution"

        private void CreateCommand(string sql)
        {
            oCommand = new OleDbCommand();
            oCommand.Connection = oConnection;
            oCommand.CommandText = sql;
            oCommand.Transaction = oTransaction;

            //set the parameters to the command.
            SetParameters();
        }

        public object ExecuteReader(string sqlString)
        {
            this.CreateCommand(sqlString);
            // The reader closes the connection when it is closed, so the caller must close it
            // before running another query.
            return oCommand.ExecuteReader(CommandBehavior.CloseConnection);
        }

        public object ExecuteReader(string sqlString, CommandBehavior cmdBehavior)
        {
            this.CreateCommand(sqlString);
            return oCommand.ExecuteReader(cmdBehavior);
        }

        public object ExecuteScalar(string sqlString)
        {
            this.CreateCommand(sqlString);
            object oReturned = oCommand.ExecuteScalar();
            // Every Execute method except ExecuteReader closes the connection afterwards, unless a
            // transaction is open, so a second call needs SetupConnection again.
            if (oTransaction == null)
                oConnection.Close();
            return oReturned;	
        }
        
        public DataSet ExecuteDataSet(string sqlString)
        {
            this.CreateCommand(sqlString);

            OleDbDataAdapter dbAdapter = new OleDbDataAdapter();
            dbAdapter.SelectCommand = oCommand;
            DataSet oData = new DataSet();
            dbAdapter.Fill(oData);

            if (oTransaction == null)
                oConnection.Close();

            return oData;
        }

        public int ExecuteNonQuery(string sqlString)
        {
            this.CreateCommand(sqlString);
            int nDataReturn = oCommand.ExecuteNonQuery();

            if (oTransaction == null)
                oConnection.Close();

            return nDataReturn;
        }

        #endregion

        #region "Transactions"

        public bool hasTransaction()
        {
            if (oTransaction != null)
                return true;	
            else
                return false;
        }

        public void BeginTrans()
        {
            // Needs an open connection, so it follows SetupConnection; every command created
            // afterwards runs in the transaction, and the connection stays open until
            // CommitTrans or RollbackTrans closes it.
            oTransaction = oConnection.BeginTransaction();
            if (oCommand != null)
                oCommand.Transaction= oTransaction;
        }

        public void CommitTrans()
        {
            oTransaction.Commit();
            // Clearing the field lets hasTransaction report false; calling Commit or Rollback with
            // no open transaction throws on the null field.
            oTransaction = null;
            oConnection.Close();
        }

        public void RollbackTrans()
        {
            oTransaction.Rollback();
            oTransaction = null;
            oConnection.Close();
        }

        private void SetParameters()
        {
            for (int i = 0; i < mParameters.Count; i++)
                oCommand.Parameters.Add((OleDbParameter)mParameters[i]);

            // Parameters apply to the next command only; they are cleared once copied, so each
            // query must add its own again.
            mParameters.Clear();
        }

        #endregion
    }
}
