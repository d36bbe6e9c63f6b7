using Dapper;
using MelraDex.Core.Data.Entities;

namespace MelraDex.Core.Services
{
    /// <summary>
    /// Stores the product updates and production push sync records of rapid jobs.
    /// </summary>
    public class RapidService
    {
        /// <summary>
        /// Inserts one product update.
        /// </summary>
        public void SaveRapidProductUpdates(RapidProductUpdates rapidProductUpdates)
        {
            using (var connection = Database.Open())
            {
                connection.Execute("INSERT INTO rapid_product_updates (job_id, product_json, product_update_type, status, enabled) " +
                    "VALUES (@JobId, @ProductJson, @ProductUpdateType, @Status, @Enabled)", rapidProductUpdates);
            }
        }

        /// <summary>
        /// The sync record of the rapid job, or null.
        /// </summary>
        public RapidProductUpdateJob GetRapidProductUpdateJobByJobId(int jobId)
        {
            using (var connection = Database.Open())
            {
                return connection.QueryFirstOrDefault<RapidProductUpdateJob>(
                    "SELECT * FROM rapid_product_update_jobs WHERE rapid_job_id = @jobId ORDER BY id LIMIT 1", new { jobId });
            }
        }

        /// <summary>
        /// Inserts a new sync record (Id 0), or updates the stored one.
        /// </summary>
        public void SaveRapidProductUpdateJob(RapidProductUpdateJob rapidProductUpdateJob)
        {
            using (var connection = Database.Open())
            {
                connection.Execute(rapidProductUpdateJob.Id == 0
                    ? "INSERT INTO rapid_product_update_jobs (rapid_job_id, is_synced, enabled) VALUES (@RapidJobId, @IsSynced, @Enabled)"
                    : "UPDATE rapid_product_update_jobs SET rapid_job_id = @RapidJobId, is_synced = @IsSynced, enabled = @Enabled WHERE id = @Id",
                    rapidProductUpdateJob);
            }
        }
    }
}
