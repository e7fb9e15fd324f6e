using MySql.Data.MySqlClient;

namespace SmartPhoneBox.Tests
{
    /// <summary>
    /// The MySQL server given by tests/run.sh (SPB_TEST_MYSQL); each test gets a database of its own.
    /// </summary>
    public static class MySqlServer
    {
        public static string CreateDatabase(string name, string schemaFile = null)
        {
            string server = Environment.GetEnvironmentVariable("SPB_TEST_MYSQL")
                ?? throw new InvalidOperationException("SPB_TEST_MYSQL is not set: run tests/run.sh");
            using (var connection = new MySqlConnection(server))
            {
                connection.Open();
                string sql = $"drop database if exists {name}; create database {name} character set utf8mb4; use {name};";
                if (schemaFile != null)
                {
                    sql += File.ReadAllText(schemaFile);
                }
                new MySqlCommand(sql, connection).ExecuteNonQuery();
            }
            return server.TrimEnd(';') + ";database=" + name + ";";
        }
    }
}
