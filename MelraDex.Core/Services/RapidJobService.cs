using System.Collections.Generic;
using System.Linq;
using Dapper;
using MelraDex.Core.Data.Collections;
using MelraDex.Core.Data.Entities;

namespace MelraDex.Core.Services
{
    /// <summary>
    /// Reads and updates rapid jobs and their tasks.
    /// </summary>
    public class RapidJobService
    {
        private const string TaskCountsUpdate = "UPDATE rapid_tasks SET status = @Status, is_error = @IsError, " +
            "inserted_records = @InsertedRecords, updated_records = @UpdatedRecords, deleted_records = @DeletedRecords, " +
            "error_records = @ErrorRecords, unchanged_product_count = @UnchangedProductCount, " +
            "re_enabled_product_count = @ReEnabledProductCount, ignored_in_rapid_product_count = @IgnoredInRapidProductCount, " +
            "ignored_search_option_product_count = @IgnoredSearchOptionProductCount ";

        private static readonly int[] _pushTaskTypes =
            { (int)RapidTaskType.PushInserts, (int)RapidTaskType.PushUpdates, (int)RapidTaskType.PushDeletes };

        /// <summary>
        /// The jobs that have a Queued task, oldest first.
        /// </summary>
        public RapidJobCollection GetQueuedRapidJobs()
        {
            var rapidJobs = new RapidJobCollection();
            using (var connection = Database.Open())
            {
                rapidJobs.AddRange(connection.Query<RapidJob>("SELECT j.* FROM rapid_jobs j WHERE EXISTS (SELECT 1 FROM rapid_tasks t " +
                    "WHERE t.rapid_job_id = j.id AND t.status = @Queued) ORDER BY j.id", new { RapidStatus.Queued }));
            }
            return rapidJobs;
        }

        /// <summary>
        /// Takes the oldest Pushing job with a Queued push task and sets its Queued push tasks to Processing in the same
        /// transaction, so that no other worker gets it; null when there is none.
        /// </summary>
        public RapidJob ProcessQueuedRapidJobForProductionPush()
        {
            using (var connection = Database.Open())
            {
                // One statement: the job row is locked (skipped by a concurrent request) while its push tasks are taken.
                return connection.QueryFirstOrDefault<RapidJob>("WITH job AS (SELECT j.* FROM rapid_jobs j WHERE j.state = @Pushing " +
                    "AND EXISTS (SELECT 1 FROM rapid_tasks t WHERE t.rapid_job_id = j.id AND t.status = @Queued AND t.task_type = ANY(@PushTaskTypes)) " +
                    "ORDER BY j.id LIMIT 1 FOR UPDATE SKIP LOCKED), taken AS (UPDATE rapid_tasks SET status = @Processing " +
                    "WHERE rapid_job_id IN (SELECT id FROM job) AND status = @Queued AND task_type = ANY(@PushTaskTypes)) SELECT * FROM job",
                    new { RapidState.Pushing, RapidStatus.Queued, RapidStatus.Processing, PushTaskTypes = _pushTaskTypes });
            }
        }

        /// <summary>
        /// The oldest Reporting job that has a Queued task; null when there is none.
        /// </summary>
        public RapidJob GetQueuedRapidJobForReporting()
        {
            using (var connection = Database.Open())
            {
                return connection.QueryFirstOrDefault<RapidJob>("SELECT j.* FROM rapid_jobs j WHERE j.state = @Reporting " +
                    "AND EXISTS (SELECT 1 FROM rapid_tasks t WHERE t.rapid_job_id = j.id AND t.status = @Queued) ORDER BY j.id LIMIT 1",
                    new { RapidState.Reporting, RapidStatus.Queued });
            }
        }

        /// <summary>
        /// The oldest job whose clean-up task is Queued; null when there is none.
        /// </summary>
        public RapidJob GetQueuedRapidCleanUpJob()
        {
            using (var connection = Database.Open())
            {
                return connection.QueryFirstOrDefault<RapidJob>("SELECT j.* FROM rapid_jobs j WHERE EXISTS (SELECT 1 FROM rapid_tasks t " +
                    "WHERE t.rapid_job_id = j.id AND t.status = @Queued AND t.task_type = @RapidProductCleanup) ORDER BY j.id LIMIT 1",
                    new { RapidStatus.Queued, RapidTaskType.RapidProductCleanup });
            }
        }

        /// <summary>
        /// The job with this id, or null.
        /// </summary>
        public RapidJob GetRapidJob(int rapidJobId)
        {
            using (var connection = Database.Open())
            {
                return connection.QueryFirstOrDefault<RapidJob>("SELECT * FROM rapid_jobs WHERE id = @rapidJobId", new { rapidJobId });
            }
        }

        /// <summary>
        /// The tasks of the job.
        /// </summary>
        public List<RapidTask> GetRapidTasksByRapidJobId(int rapidJobId)
        {
            using (var connection = Database.Open())
            {
                return connection.Query<RapidTask>("SELECT * FROM rapid_tasks WHERE rapid_job_id = @rapidJobId ORDER BY id", new { rapidJobId }).ToList();
            }
        }

        /// <summary>
        /// The tasks of the job with their record counts.
        /// </summary>
        public RapidTaskInformationCollection GetRapidTasksAndCountsByRapidJobId(int rapidJobId)
        {
            var rapidTasks = new RapidTaskInformationCollection();
            using (var connection = Database.Open())
            {
                // The task columns come first in rapid_tasks, the counts from inserted_records on.
                rapidTasks.AddRange(connection.Query<RapidTask, RapidTaskInformation, RapidTaskInformation>(
                    "SELECT * FROM rapid_tasks WHERE rapid_job_id = @rapidJobId ORDER BY id",
                    (rapidTask, information) => { information.RapidTask = rapidTask; return information; },
                    new { rapidJobId }, splitOn: "inserted_records"));
            }
            return rapidTasks;
        }

        /// <summary>
        /// Stores the status of each task given.
        /// </summary>
        public void UpdateRapidJobTaskStatus(RapidJob rapidJob, List<RapidTask> rapidTasks)
        {
            using (var connection = Database.Open())
            {
                connection.Execute("UPDATE rapid_tasks SET status = @Status WHERE id = @Id", rapidTasks);
            }
        }

        /// <summary>
        /// Stores the status of each clean-up task given.
        /// </summary>
        public void UpdateRapidCleanupJob(RapidJob rapidJob, List<RapidTask> rapidTasks)
        {
            UpdateRapidJobTaskStatus(rapidJob, rapidTasks);
        }

        /// <summary>
        /// Stores the status of one task.
        /// </summary>
        public void UpdateTaskStatus(int rapidTaskId, RapidStatus status)
        {
            using (var connection = Database.Open())
            {
                connection.Execute("UPDATE rapid_tasks SET status = @status WHERE id = @rapidTaskId", new { rapidTaskId, status });
            }
        }

        /// <summary>
        /// Stores the job and, for each task given, its status, error flag and counts.
        /// </summary>
        public void UpdateRapidJob(RapidJob rapidJob, RapidTaskInformationCollection rapidTasks)
        {
            using (var connection = Database.Open())
            using (var transaction = connection.BeginTransaction())
            {
                connection.Execute("UPDATE rapid_jobs SET vendor_id = @VendorId, site_id = @SiteId, state = @State, emails = @Emails " +
                    "WHERE id = @Id", rapidJob, transaction);
                foreach (var rapidTask in rapidTasks)
                {
                    connection.Execute(TaskCountsUpdate + "WHERE id = @Id", TaskParameters(rapidTask), transaction);
                }
                transaction.Commit();
            }
        }

        /// <summary>
        /// Stores the status, error flag and counts of the job's report task.
        /// </summary>
        public void UpdateRapidReportTask(RapidTaskInformation rapidTask)
        {
            var parameters = TaskParameters(rapidTask);
            parameters.Add("RapidProductReport", RapidTaskType.RapidProductReport);
            using (var connection = Database.Open())
            {
                connection.Execute(TaskCountsUpdate + "WHERE rapid_job_id = @RapidJobId AND task_type = @RapidProductReport", parameters);
            }
        }

        private static DynamicParameters TaskParameters(RapidTaskInformation rapidTask)
        {
            var parameters = new DynamicParameters(rapidTask);
            parameters.AddDynamicParams(rapidTask.RapidTask);
            return parameters;
        }
    }
}
