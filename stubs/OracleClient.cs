// Stand-in for the System.Data.OracleClient assembly, which is not served here. It holds only the
// members that the project calls and hands every command on to MariaDB (the stand-in for the Oracle
// server) through MySqlConnector, in MariaDB's Oracle mode, so that the Oracle SQL runs unchanged.
using System.Collections.Generic;
using System.Text.RegularExpressions;
using MySqlConnector;

namespace System.Data.OracleClient
{
    public class OracleConnection
    {
        public string ConnectionString;

        public OracleConnection(string connectionString)
        {
            this.ConnectionString = connectionString;
        }

        public OracleCommand CreateCommand()
        {
            return new OracleCommand { Connection = this };
        }
    }

    public class OracleCommand
    {
        public string CommandText;
        public OracleConnection Connection;
        public OracleParameterCollection Parameters = new OracleParameterCollection();
    }

    public class OracleParameterCollection : Dictionary<string, object>
    {
        public void AddWithValue(string parameterName, object value)
        {
            this[parameterName] = value ?? DBNull.Value;
        }
    }

    public class OracleDataAdapter
    {
        OracleCommand command;

        public OracleDataAdapter(OracleCommand selectCommand)
        {
            this.command = selectCommand;
        }

        /// <summary>
        /// Runs the command and adds a table for each result set it returns.
        /// </summary>
        public int Fill(DataSet dataSet)
        {
            using (MySqlConnection con = new MySqlConnection(command.Connection.ConnectionString))
            {
                con.Open();
                // Set on every open: a pooled connection forgets it when it is closed.
                new MySqlCommand("SET SESSION sql_mode='ORACLE'", con).ExecuteNonQuery();
                string sql = command.CommandText;
                MySqlCommand mycmd = new MySqlCommand { Connection = con };
                foreach (KeyValuePair<string, object> p in command.Parameters)
                {
                    sql = Regex.Replace(sql, ":" + p.Key + "\\b", "@" + p.Key);
                    mycmd.Parameters.AddWithValue("@" + p.Key, p.Value);
                }
                mycmd.CommandText = sql;
                return new MySqlDataAdapter(mycmd).Fill(dataSet);
            }
        }
    }
}
