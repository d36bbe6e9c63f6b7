/*
 * Drives the rapid-job routes through the program's full Web API pipeline in memory, after seeding
 * rows with TestApi. Relative routes resolve under the client's base address api/v1/rapid-job/,
 * and the Get and Put helpers assert the expected status code before any other check. Tasks are
 * seeded with inserted_records equal to ten times their job id, which lets tests tell whose tasks
 * came back.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using MelraDex.Core.Data.Dto.RapidApi;
using MelraDex.Core.Data.Entities;
using Xunit;
using static MelraDex.RapidApi.Tests.TestApi;

namespace MelraDex.RapidApi.Tests
{
    public class RapidJobRouteTests
    {
        /// <summary>
        /// A field initializer runs for each test instance, so every test gets its own server and
        /// client.
        /// </summary>
        private readonly HttpClient _client = Client();

        public RapidJobRouteTests()
        {
            Reset();
        }

        /// <summary>
        /// Even when nothing is queued, a 200 is required; the body is then expected to read as
        /// null.
        /// </summary>
        private RapidJobDto Get(string route)
        {
            var response = _client.GetAsync(route).Result;
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            return response.Content?.ReadAsAsync<RapidJobDto>().Result;
        }

        /// <summary>
        /// Update routes are expected to answer 204 No Content.
        /// </summary>
        private void Put(string route, object body) => Assert.Equal(HttpStatusCode.NoContent, _client.PutAsJsonAsync(route, body).Result.StatusCode);

        [Fact]
        public void Versioning_RefusesUndeclaredVersionAndReportsSupported()
        {
            // An absolute path overrides the base address, so this asks for an undeclared version
            // 2.
            var refused = _client.GetAsync("/api/v2/rapid-job/get-queued-rapid-jobs").Result;
            Assert.Equal(HttpStatusCode.BadRequest, refused.StatusCode);
            Assert.Contains("1.0", refused.Content.ReadAsStringAsync().Result);
            // Exactly one supported version, "1.0", is reported in the response header.
            Assert.Equal("1.0", _client.GetAsync("/api/v1/rapid-job/get-queued-rapid-jobs").Result.Headers.GetValues("api-supported-versions").Single());
        }

        [Fact]
        public void QueuedJobs_EachComeWithTheirOwnTasks()
        {
            var first = AddJob(RapidState.Reporting);
            AddTask(first, RapidTaskType.PushErrors, RapidStatus.Queued);
            var second = AddJob(RapidState.Pushing);
            AddTask(second, RapidTaskType.PushInserts, RapidStatus.Queued);
            // This third job has only a finished task, so it must not be listed; the expected
            // order is first, then second.
            AddTask(AddJob(RapidState.Pushing), RapidTaskType.PushInserts, RapidStatus.Finished);

            var jobs = _client.GetAsync("get-queued-rapid-jobs").Result.Content.ReadAsAsync<List<RapidJobDto>>().Result;

            Assert.Equal(new[] { first, second }, jobs.Select(j => j.RapidJobId));
            // A task seeded for job 2 carries 20 inserted records, so this fails if a job's listed
            // task belongs to another job.
            Assert.All(jobs, j => Assert.Equal(j.RapidJobId * 10, j.RapidTasks.Single(t => t.RapidJobId == j.RapidJobId).InsertedRecords));
        }

        [Fact]
        public void NothingQueued_SingleJobRoutesAnswerEmpty()
        {
            // After Reset no jobs exist, so each single-job route must answer empty.
            foreach (var route in new[] { "get-queued-rapid-job-prod-push", "get-queued-reporting-job", "get-queued-cleanup-job" })
            {
                Assert.Null(Get(route));
            }
        }

        [Fact]
        public void ProductionPush_SecondRequestGetsAnotherJob()
        {
            var first = AddJob(RapidState.Pushing);
            var inserts = AddTask(first, RapidTaskType.PushInserts, RapidStatus.Queued);
            var report = AddTask(first, RapidTaskType.RapidProductReport, RapidStatus.Queued);
            var second = AddJob(RapidState.Pushing);
            AddTask(second, RapidTaskType.PushDeletes, RapidStatus.Queued);

            Assert.Equal(first, Get("get-queued-rapid-job-prod-push").RapidJobId);
            // Taking the job marks its push task as processing but leaves its report task queued.
            Assert.Equal(RapidStatus.Processing, Status(inserts));
            Assert.Equal(RapidStatus.Queued, Status(report));
            // The first job no longer counts as queued even though its report task still is, so
            // the second request gets the second job and the third gets nothing.
            Assert.Equal(second, Get("get-queued-rapid-job-prod-push").RapidJobId);
            Assert.Null(Get("get-queued-rapid-job-prod-push"));
        }

        [Fact]
        public void Reporting_HasVendorSiteAndOnlyQueuedListedTasks()
        {
            // A pushing job with a queued errors task must not be picked by the reporting route.
            AddTask(AddJob(RapidState.Pushing), RapidTaskType.PushErrors, RapidStatus.Queued);
            var job = AddJob(RapidState.Reporting);
            var errors = AddTask(job, RapidTaskType.PushErrors, RapidStatus.Queued);
            AddTask(job, RapidTaskType.PushColors, RapidStatus.Finished);
            AddTask(job, RapidTaskType.RapidProductReport, RapidStatus.Queued);

            var reporting = Get("get-queued-reporting-job");

            Assert.Equal(job, reporting.RapidJobId);
            // Vendor and site come from the rows that Reset inserts as id 1.
            Assert.Equal("Acme", reporting.VendorName);
            Assert.Equal("https://acme.test/", reporting.SiteUrl);
            // Only the queued errors task is listed: the finished colors task and the queued
            // report task are both left out.
            Assert.Equal(errors, reporting.RapidTasks.Single().RapidTaskId);
        }

        [Fact]
        public void CleanUp_HasQueuedCleanUpTaskAndUnqueuedPushTasks()
        {
            var job = AddJob(RapidState.Pushing);
            var cleanup = AddTask(job, RapidTaskType.RapidProductCleanup, RapidStatus.Queued);
            var images = AddTask(job, RapidTaskType.PushImages, RapidStatus.Unqueued);
            AddTask(job, RapidTaskType.PushColors, RapidStatus.Queued);
            AddTask(job, RapidTaskType.PushInserts, RapidStatus.Unqueued);

            var cleanUpJob = Get("get-queued-cleanup-job");

            Assert.Equal("Acme", cleanUpJob.VendorName);
            // Expected are the queued cleanup task and the unqueued images task, in that order;
            // the queued colors task and the unqueued inserts task are excluded.
            Assert.Equal(new[] { cleanup, images }, cleanUpJob.RapidTasks.Select(t => t.RapidTaskId));
        }

        [Fact]
        public void StatusUpdates_AreStored()
        {
            var job = AddJob(RapidState.Pushing);
            var first = AddTask(job, RapidTaskType.PushInserts, RapidStatus.Queued);
            var second = AddTask(job, RapidTaskType.RapidProductCleanup, RapidStatus.Queued);
            // Builds one DTO that puts both tasks at the same status.
            RapidJobDto Tasks(RapidStatus status) => new RapidJobDto
            {
                RapidJobId = job,
                RapidTasks = new List<RapidTaskDto> { new RapidTaskDto { RapidTaskId = first, Status = status }, new RapidTaskDto { RapidTaskId = second, Status = status } }
            };

            Put("update-rapid-job-status", Tasks(RapidStatus.Processing));
            Assert.Equal(new[] { RapidStatus.Processing, RapidStatus.Processing }, new[] { Status(first), Status(second) });
            Put("update-rapid-cleanup-job", Tasks(RapidStatus.Finished));
            Assert.Equal(new[] { RapidStatus.Finished, RapidStatus.Finished }, new[] { Status(first), Status(second) });
            // This route changes only the named task, so the first task stays finished.
            Put("update-rapid-task-status", new RapidTaskDto { RapidTaskId = second, Status = RapidStatus.Unqueued });
            Assert.Equal(new[] { RapidStatus.Finished, RapidStatus.Unqueued }, new[] { Status(first), Status(second) });
        }

        [Fact]
        public void ReportTask_StatusErrorAndCountsAreStored()
        {
            var job = AddJob(RapidState.Reporting);
            var report = AddTask(job, RapidTaskType.RapidProductReport, RapidStatus.Queued);
            var other = AddTask(job, RapidTaskType.PushErrors, RapidStatus.Queued);

            // The DTO names the job but no task, so the route must find the job's report task
            // itself.
            Put("update-rapid-report-task", new RapidTaskDto { RapidJobId = job, Status = RapidStatus.Finished, IsError = true, UpdatedRecords = 7, IgnoredSearchOptionProductCount = 3 });

            Assert.Equal("3,t,7,3", Sql<string>("SELECT concat_ws(',', status, is_error, updated_records, ignored_search_option_product_count) FROM rapid_tasks WHERE id = @report", new { report }));
            // The job's other task is not touched by the report update.
            Assert.Equal(RapidStatus.Queued, Status(other));
        }
            /// <summary>
            /// Sends the whole job to update-rapid-job with vendor 1 and site 1 and an email list
            /// that mixes ';' and ',' separators.
            /// </summary>
            private void Update(int job, RapidState state, params RapidTaskDto[] tasks) => Put("update-rapid-job",
            new RapidJobDto { RapidJobId = job, VendorId = 1, SiteId = 1, State = state, Emails = "a@acme.test;b@acme.test,c@acme.test", RapidTasks = tasks.ToList() });

        /// <summary>
        /// The inserted, updated and deleted counts are fixed at 5, 6 and 7; only the error count
        /// and error flag vary.
        /// </summary>
        private static RapidTaskDto Finished(int task, RapidTaskType type, int errors = 0, bool isError = false) => new RapidTaskDto
            { RapidTaskId = task, TaskType = type, Status = RapidStatus.Finished, IsError = isError, InsertedRecords = 5, UpdatedRecords = 6, DeletedRecords = 7, ErrorRecords = errors };

        [Fact]
        public void FinishedReport_IsStoredAndMailedOnce()
        {
            var job = AddJob(RapidState.Reporting);
            var report = AddTask(job, RapidTaskType.RapidProductReport, RapidStatus.Processing);

            Update(job, RapidState.Reporting, Finished(report, RapidTaskType.RapidProductReport, 4));
            // The same finished update is sent twice, and only one mail may result.
            Update(job, RapidState.Reporting, Finished(report, RapidTaskType.RapidProductReport, 4));

            Assert.Equal("3|5|4|a@acme.test;b@acme.test,c@acme.test", Sql<string>("SELECT concat_ws('|', status, inserted_records, error_records, emails) " +
                "FROM rapid_tasks t JOIN rapid_jobs j ON j.id = t.rapid_job_id WHERE t.id = @report", new { report }));
            var mail = Mails().Single();
            // Both separators split the list, and the addresses are joined with ", ".
            Assert.Contains("To: a@acme.test, b@acme.test, c@acme.test", mail);
            Assert.Contains("Pre-processing completed", mail);
            Assert.Contains("<td>Insert Count</td><td>5</td>", mail);
            Assert.Contains("<td>Error Count</td><td>4</td>", mail);
        }

        [Fact]
        public void FailedReport_SendsErrorMail()
        {
            var job = AddJob(RapidState.Reporting);
            Update(job, RapidState.Reporting, Finished(AddTask(job, RapidTaskType.RapidProductReport, RapidStatus.Processing), RapidTaskType.RapidProductReport, isError: true));

            // The error flag turns the report mail into a failure notice.
            Assert.Contains("Pre-processing failed", Mails().Single());
        }

        [Fact]
        public void ProductionPush_IsMailedWhenNoPushTaskIsLeft()
        {
            var job = AddJob(RapidState.Pushing);
            var inserts = AddTask(job, RapidTaskType.PushInserts, RapidStatus.Processing);
            var updates = AddTask(job, RapidTaskType.PushUpdates, RapidStatus.Processing);
            var deletes = AddTask(job, RapidTaskType.PushDeletes, RapidStatus.Queued);

            Update(job, RapidState.Pushing, Finished(inserts, RapidTaskType.PushInserts, 2));
            // The deletes task is still queued and the updates task still processing, so no mail
            // is sent yet.
            Assert.Empty(Mails());
            Update(job, RapidState.Pushing, Finished(deletes, RapidTaskType.PushDeletes), Finished(updates, RapidTaskType.PushUpdates, 3), Finished(inserts, RapidTaskType.PushInserts, 2));

            // With newlines removed, each Count label must appear once, in order, with none before
            // Insert or after Error; the expected numbers fit insert, update and delete counts of
            // 5, 6 and 7 from one task each, with errors summed as 0 + 3 + 2 = 5.
            Assert.Matches("^(?:(?!Count).)*Insert Count</td><td[^>]*>5<.*Update Count</td><td[^>]*>6<.*Delete Count</td><td[^>]*>7<.*Error Count</td><td[^>]*>5<(?:(?!Count).)*$",
                Mails().Single().Replace("\n", " "));
        }
    }
}
