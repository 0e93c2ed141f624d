// Stand-in for Microsoft's Enterprise Library Data block: runs a stored procedure through Npgsql.
using System.Data;
using Npgsql;

namespace Microsoft.Practices.EnterpriseLibrary.Data
{
    public static class DatabaseFactory
    {
        public static Database CreateDatabase(string connectionString, bool isConnectionString)
        {
            return new Database(connectionString);
        }
    }

    public class Database
    {
        readonly string connectionString;

        public Database(string connectionString)
        {
            this.connectionString = connectionString;
        }

        public DataSet ExecuteDataSet(string storedProcedureName, params object[] parameterValues)
        {
            using (var connection = new NpgsqlConnection(connectionString))
            using (var command = new NpgsqlCommand(storedProcedureName, connection) { CommandType = CommandType.StoredProcedure })
            {
                foreach (object value in parameterValues)
                {
                    // Values become unnamed positional Npgsql parameters, unlike Enterprise
                    // Library, which discovers the procedure's parameters and fills them in order.
                    command.Parameters.Add(new NpgsqlParameter { Value = value });
                }
                var dataSet = new DataSet();
                new NpgsqlDataAdapter(command).Fill(dataSet);
                return dataSet;
            }
        }
    }
}
