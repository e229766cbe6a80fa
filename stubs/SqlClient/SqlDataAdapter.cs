// Stand-in for System.Data.SqlClient.SqlDataAdapter: fills a DataTable from a query through MySqlConnector.
using MySqlConnector;

namespace System.Data.SqlClient
{
    public class SqlDataAdapter
    {
        private readonly MySqlDataAdapter inner;

        public SqlDataAdapter(string selectCommandText, SqlConnection connection)
        {
            inner = new MySqlDataAdapter(selectCommandText, connection.Inner);
        }

        public int Fill(DataTable dataTable)
        {
            return inner.Fill(dataTable);
        }
    }
}
