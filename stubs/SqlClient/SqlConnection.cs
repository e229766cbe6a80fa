// Stand-in for System.Data.SqlClient.SqlConnection: a MySqlConnector connection to MariaDB that
// switches each session to sql_mode MSSQL when it opens, so SQL Server's [dbo].[Name] syntax reads.
using MySqlConnector;

namespace System.Data.SqlClient
{
    public class SqlConnection
    {
        internal readonly MySqlConnection Inner;

        public SqlConnection(string connectionString)
        {
            Inner = new MySqlConnection(connectionString);
            Inner.StateChange += (sender, e) =>
            {
                if (e.CurrentState == ConnectionState.Open)
                {
                    using var mode = new MySqlCommand("SET SESSION sql_mode = 'MSSQL'", Inner);
                    mode.ExecuteNonQuery();
                }
            };
        }

        public void Open()
        {
            Inner.Open();
        }

        public void Close()
        {
            Inner.Close();
        }
    }
}
