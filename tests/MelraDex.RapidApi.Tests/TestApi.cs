/*
 * Shared helpers that join the program's own Web API setup to an in-memory server and read and
 * write the test database through Dapper. Reset puts the tables and the mail outbox back to a
 * known start, AddJob and AddTask seed rows, and Status and Mails read back what the API did. Test
 * parallelization is turned off for the assembly because every test shares one database and one
 * outbox.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Web.Http;
using Dapper;
using MelraDex.Core.Data.Entities;
using MelraDex.RapidApi;
using Npgsql;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MelraDex.RapidApi.Tests
{
    /// <summary>
    /// The API as the program joins it, over an in-memory server, and the test database rows.
    /// </summary>
    public static class TestApi
    {
        /// <summary>
        /// The outbox folder is read from app settings and resolved against the test's base
        /// directory.
        /// </summary>
        private static readonly string _outbox = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigurationManager.AppSettings["SimpleEmailOutbox"]);

        public static HttpClient Client()
        {
            var config = new HttpConfiguration();
            WebApiConfig.Register(config);
            // HttpServer runs the whole pipeline with no socket; the trailing slash lets relative
            // routes resolve under rapid-job/.
            return new HttpClient(new HttpServer(config)) { BaseAddress = new Uri("http://localhost/api/v1/rapid-job/") };
        }

        /// <summary>
        /// Empties the tables and the outbox, and adds vendor 1 and site 1.
        /// </summary>
        public static void Reset()
        {
            // RESTART IDENTITY makes the vendor and site get id 1, and the closing SELECT 0 gives
            // Sql<int> a row to read.
            Sql<int>("TRUNCATE vendors, sites, products, rapid_jobs, rapid_tasks, rapid_product_updates, rapid_product_update_jobs RESTART IDENTITY CASCADE; " +
                "INSERT INTO vendors (name) VALUES ('Acme'); INSERT INTO sites (url) VALUES ('https://acme.test/'); SELECT 0");
            // Once the folder is gone, Mails returns an empty array until a new mail is written.
            if (Directory.Exists(_outbox)) Directory.Delete(_outbox, true);
        }

        public static T Sql<T>(string sql, object parameters = null)
        {
            using (var connection = new NpgsqlConnection(ConfigurationManager.ConnectionStrings["MelraDex"].ConnectionString))
            {
                // Gives the first column of the first row, or default(T) when there are no rows.
                return connection.Query<T>(sql, parameters).FirstOrDefault();
            }
        }

        public static int AddJob(RapidState state, string emails = "ops@acme.test") =>
            Sql<int>("INSERT INTO rapid_jobs (vendor_id, site_id, state, emails) VALUES (1, 1, @state, @emails) RETURNING id", new { state, emails });

        /// <summary>
        /// Storing ten times the job id in inserted_records marks each task with its job, so job
        /// 3's tasks hold 30.
        /// </summary>
        public static int AddTask(int job, RapidTaskType type, RapidStatus status) =>
            Sql<int>("INSERT INTO rapid_tasks (rapid_job_id, task_type, status, inserted_records) VALUES (@job, @type, @status, @job * 10) RETURNING id", new { job, type, status });

        public static RapidStatus Status(int task) => Sql<RapidStatus>("SELECT status FROM rapid_tasks WHERE id = @task", new { task });

        /// <summary>
        /// Each file in the outbox is read as one mail.
        /// </summary>
        public static string[] Mails() => Directory.Exists(_outbox) ? Directory.GetFiles(_outbox).Select(File.ReadAllText).ToArray() : new string[0];
    }
}
