// Stand-in for System.Data.SqlClient.SqlCommand: runs text or a stored procedure through MySqlConnector.
using MySqlConnector;

namespace System.Data.SqlClient
{
    /// <summary>
    /// Unlike SqlClient's class, this one has no ExecuteReader, Dispose or transaction members.
    /// </summary>
    public class SqlCommand
    {
        internal readonly MySqlCommand Inner;

        public SqlCommand(string commandText, SqlConnection connection)
        {
            Inner = new MySqlCommand(commandText, connection.Inner);
            Parameters = new SqlParameterCollection(Inner.Parameters);
        }

        public CommandType CommandType
        {
            get { return Inner.CommandType; }
            set { Inner.CommandType = value; }
        }

        public string CommandText
        {
            get { return Inner.CommandText; }
            set { Inner.CommandText = value; }
        }

        public SqlParameterCollection Parameters { get; }

        public object ExecuteScalar()
        {
            return Inner.ExecuteScalar();
        }

        public int ExecuteNonQuery()
        {
            return Inner.ExecuteNonQuery();
        }
    }

    public class SqlParameterCollection
    {
        private readonly MySqlParameterCollection inner;

        internal SqlParameterCollection(MySqlParameterCollection inner)
        {
            this.inner = inner;
        }

        public void Clear()
        {
            inner.Clear();
        }

        /// <summary>
        /// Returns nothing here, whereas SqlClient's AddWithValue returns the added SqlParameter.
        /// </summary>
        public void AddWithValue(string parameterName, object value)
        {
            inner.AddWithValue(parameterName, value);
        }
    }
}
