using System.Collections.Generic;
using System.Configuration;
using System.Web.Http;
using Microsoft.Web.Http;
using MelraDex.Core.Data.Dto.RapidApi;
using MelraDex.Core.Web;
using MelraDex.RapidApi.Emails;
using MelraDex.RapidApi.RapidServices;

namespace MelraDex.RapidApi.Controllers.V1
{
    /// <summary>
    /// RapidJobController
    /// </summary>
    [ApiVersion("1.0")]
    [RoutePrefix("api/v{version:apiVersion}/rapid-job")]
    public class RapidJobController : ApiControllerBase
    {
        /// <summary>
        /// One service instance per controller instance; Web API creates a controller per request,
        /// so nothing here is shared across requests.
        /// </summary>
        private readonly RapidApiRapidJobService _rapidApiRapidJobService;
        private readonly EmailSetting _emailSettings;

        /// <summary>
        /// RapidJobController
        /// </summary>
        public RapidJobController()
        {
            _rapidApiRapidJobService = new RapidApiRapidJobService();
            // Settings are read from appSettings on every request; a missing key yields null
            // rather than an error here, and the email settings only reach the service through
            // UpdateRapidJob.
            _emailSettings =  new EmailSetting(ConfigurationManager.AppSettings["AccessKey"],
                ConfigurationManager.AppSettings["SecretKey"],
                ConfigurationManager.AppSettings["RegionName"],
                ConfigurationManager.AppSettings["FromEmail"],
                ConfigurationManager.AppSettings["RapidAdminReportPageUrl"]
            );
        }

        /// <summary>
        /// Get the list of RapidJob with status queued
        /// </summary>
        /// <returns>List of RapidJob</returns>
        [HttpGet]
        [Route("get-queued-rapid-jobs")]
        public IEnumerable<RapidJobDto> GetQueuedRapidJobs()
        {
            return _rapidApiRapidJobService.GetQueuedRapidJobs();
        }

        /// <summary>
        /// Get the rapid job for production push
        /// </summary>
        /// <returns>RapidJobDto</returns>
        [HttpGet]
        [Route("get-queued-rapid-job-prod-push")]
        public IHttpActionResult GetQueuedRapidJobForProductionPush()
        {
            // Returns 200 with an empty body when nothing is queued, so workers must treat an
            // empty response as "no job" rather than as an error.
            var rapidJobToPush = _rapidApiRapidJobService.GetQueuedRapidJobForProductionPush();
            if (rapidJobToPush != null)
            {
                return Ok(rapidJobToPush);
            }
            return Ok();
        }

        /// <summary>
        /// Get the rapid job for reporting
        /// </summary>
        /// <returns>RapidJobDto</returns>
        [HttpGet]
        [Route("get-queued-reporting-job")]
        public IHttpActionResult GetQueuedRapidJobForReporting()
        {
            var rapidJob = _rapidApiRapidJobService.GetQueuedRapidJobForReporting();
            // With no reporting job, the site URL lookup is skipped and an empty 200 is returned.
            if (rapidJob == null) return Ok();
            // SiteUrl is filled in here from SiteId rather than by the service, so callers of the
            // service method alone get it unset.
            rapidJob.SiteUrl = UrlProvider.GetSiteUrl(rapidJob.SiteId);
            return Ok(rapidJob);
        }

        /// <summary>
        /// To update the rapid job task status
        /// </summary>
        /// <param name="rapidJob">rapid job dto.</param>
        [HttpPut]
        [Route("update-rapid-job-status")]
        public void UpdateRapidJobStatus([FromBody]RapidJobDto rapidJob)
        {
            // The body is passed through unchecked; a missing or malformed body binds to null and
            // reaches the service as null.
            _rapidApiRapidJobService.UpdateRapidJobTaskStatus(rapidJob);
        }

        /// <summary>
        /// To update the rapid job with details like status, file names, file size, task count, sites full path
        /// </summary>
        /// <param name="rapidJob">rapid job dto.</param>
        [HttpPut]
        [Route("update-rapid-job")]
        public void UpdateRapidJob([FromBody]RapidJobDto rapidJob)
        {
            // This is the only update that receives the email settings, which carry the report
            // page link used in notification emails.
            _rapidApiRapidJobService.UpdateRapidJob(rapidJob, _emailSettings);
        }

        /// <summary>
        /// Get the rapid job for clean up
        /// </summary>
        /// <returns>RapidJobDto</returns>
        [HttpGet]
        [Route("get-queued-cleanup-job")]
        public IHttpActionResult GetQueuedRapidCleanUpJob()
        {
            // As with production push, an empty 200 means no clean-up job is waiting.
            var queuedRapidCleanUpJob = _rapidApiRapidJobService.GetQueuedRapidCleanUpJob();
            if (queuedRapidCleanUpJob != null)
            {
                return Ok(queuedRapidCleanUpJob);
            }
            return Ok();
        }

        /// <summary>
        /// Update rapid job report task
        /// </summary>
        /// <param name="rapidTask">Rapid Task Dto</param>
        [HttpPut]
        [Route("update-rapid-report-task")]
        public void UpdateRapidReportTask([FromBody] RapidTaskDto rapidTask)
        {
            _rapidApiRapidJobService.UpdateRapidReportTask(rapidTask);
        }
        
        /// <summary>
        /// To update the rapid job cleanup 
        /// </summary>
        /// <param name="rapidJob">rapid job dto.</param>
        [HttpPut]
        [Route("update-rapid-cleanup-job")]
        public void UpdateRapidCleanupJob([FromBody]RapidJobDto rapidJob)
        {
            _rapidApiRapidJobService.UpdateRapidCleanupJob(rapidJob);
        }

        /// <summary>
        /// Update the rapid task status.
        /// </summary>
        /// <param name="rapidTaskDto"></param>
        [HttpPut]
        [Route("update-rapid-task-status")]
        public void UpdateTaskStatus([FromBody]RapidTaskDto rapidTaskDto)
        {
            _rapidApiRapidJobService.UpdateTaskStatus(rapidTaskDto);
        }
    }
}
