using System.Configuration;
using Dapper;
using Npgsql;

namespace MelraDex.Core.Services
{
    /// <summary>
    /// Opens connections to the PostgreSQL database named by the "MelraDex" connection string.
    /// </summary>
    internal static class Database
    {
        static Database()
        {
            // Columns such as rapid_job_id fill properties such as RapidJobId.
            DefaultTypeMap.MatchNamesWithUnderscores = true;
        }

        /// <summary>
        /// Opens a new connection.
        /// </summary>
        public static NpgsqlConnection Open()
        {
            var connection = new NpgsqlConnection(ConfigurationManager.ConnectionStrings["MelraDex"].ConnectionString);
            connection.Open();
            return connection;
        }
    }
}
