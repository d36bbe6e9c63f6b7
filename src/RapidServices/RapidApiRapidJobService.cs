/*
 * Adapts the core rapid job service to the API's DTOs. It fetches queued jobs of various kinds,
 * maps them with an AutoMapper instance or the Transformer helpers, and attaches each job's tasks
 * and, for some queries, the vendor name. Updates flow the other way, mapping DTOs back to
 * entities before handing them to the core service. UpdateRapidJob also compares the stored task
 * states, read before the update, with the incoming ones. It then sends a notification email
 * through SES when a reporting task has just finished or when a production push has no outstanding
 * insert, update or delete task left. Email bodies are built by filling placeholders in HTML
 * templates read from the EmailTemplates folder.
 */
using AutoMapper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using MelraDex.Core.Data.Collections;
using MelraDex.Core.Data.Dto.RapidApi;
using MelraDex.Core.Data.Entities;
using MelraDex.Core.Services;
using MelraDex.Core.Services.Transform;
using MelraDex.RapidApi.AutoMapperConfigurations;
using MelraDex.RapidApi.Emails;

namespace MelraDex.RapidApi.RapidServices
{
    public class RapidApiRapidJobService
    {       
        /// <summary>
        /// Mapper built in the constructor from the API's own configuration; each instance of this
        /// class gets its own.
        /// </summary>
        private readonly Mapper _autoMapper;
        private readonly RapidJobService _rapidJobService;
        private readonly IProductService _productService;

        /// <summary>
        /// Each core service comes from ServiceFactory; the product service is used here only for
        /// vendor lookups.
        /// </summary>
        public RapidApiRapidJobService()
        {           
           _rapidJobService = ServiceFactory.CreateService<RapidJobService>();
           _productService = ServiceFactory.CreateService<ProductService>();
           _autoMapper = new Mapper(RapidApiAutoMapperConfigurations.InitializeAutoMapper());
        }

        /// <summary>
        /// Returns an empty list, never null, when nothing is queued; otherwise it returns one DTO
        /// per queued job with its tasks and counts attached.
        /// </summary>
        public IEnumerable<RapidJobDto> GetQueuedRapidJobs()
        {
            List<RapidJobDto> rapidJobDtos = new List<RapidJobDto>();

            RapidJobCollection rapidJobs = _rapidJobService.GetQueuedRapidJobs();

            if (rapidJobs.Any())
            {
                rapidJobDtos = _autoMapper.Map<IEnumerable<RapidJobDto>>(rapidJobs).ToList();

                foreach (var rapidJobDto in rapidJobDtos)
                {
                    //map with Rapid Task
                    var rapidTasks = _rapidJobService.GetRapidTasksAndCountsByRapidJobId(rapidJobDto.RapidJobId);
                    // A job with no tasks keeps whatever RapidTasks the mapper produced.
                    if (rapidTasks.Any())
                    {
                        rapidJobDto.RapidTasks = Transformer.CompositeEntityListToDtoList(rapidTasks);
                    }
                }
            }

            return rapidJobDtos;
        }

        /// <summary>
        /// Returns null when the core service yields no job for production push; otherwise it
        /// returns the job DTO with its tasks and counts attached.
        /// </summary>
        public RapidJobDto GetQueuedRapidJobForProductionPush()
        {
            RapidJobDto rapidJobDto = null;

            // Get queued jobs.
            var rapidJob = _rapidJobService.ProcessQueuedRapidJobForProductionPush();

            if (rapidJob != null)
            {
                rapidJobDto = _autoMapper.Map<RapidJobDto>(rapidJob);

                //map with Rapid Task
                var rapidTasks = _rapidJobService.GetRapidTasksAndCountsByRapidJobId(rapidJob.Id);
                // Unlike the bulk query, a null task collection is tolerated here and leaves
                // RapidTasks as mapped.
                if (rapidTasks != null && rapidTasks.Any())
                {
                    rapidJobDto.RapidTasks = Transformer.CompositeEntityListToDtoList(rapidTasks);
                }
            }

            return rapidJobDto;
        }

        /// <summary>
        /// Returns null when no job is queued for reporting. Otherwise the DTO carries the vendor
        /// name and only tasks that are Queued and of one of the eleven push types in the filter,
        /// so report, cleanup and insert/update/delete tasks are left out.
        /// </summary>
        public RapidJobDto GetQueuedRapidJobForReporting()
        {
            RapidJobDto rapidJobDto = null;

            // Get queued jobs.
            var rapidJob = _rapidJobService.GetQueuedRapidJobForReporting();

            if (rapidJob != null)
            {
                rapidJobDto = _autoMapper.Map<RapidJobDto>(rapidJob);

                //map with Vendor
                var vendor = _productService.GetVendor(rapidJob.VendorId);
                // The vendor is looked up by the job's VendorId so the DTO carries its name.
                rapidJobDto.VendorName = vendor.Name;

                //map with Rapid Task
                var rapidTasks = _rapidJobService.GetRapidTasksByRapidJobId(rapidJob.Id).Where(t =>
                t.Status == RapidStatus.Queued &&
                (
                    t.TaskType == RapidTaskType.PushErrors ||
                    t.TaskType == RapidTaskType.ResetRapidProductIdToNull ||
                    t.TaskType == RapidTaskType.PushComparisonProducts ||
                    t.TaskType == RapidTaskType.PushCategories ||
                    t.TaskType == RapidTaskType.PushRelatedProducts ||
                    t.TaskType == RapidTaskType.PushSpecifications ||
                    t.TaskType == RapidTaskType.PushSearchOptions ||
                    t.TaskType == RapidTaskType.PushColors ||
                    t.TaskType == RapidTaskType.PushImages ||
                    t.TaskType == RapidTaskType.PushMaterials ||
                    t.TaskType == RapidTaskType.PushPatterns

                ));

                // The filtered sequence is materialized before mapping; an empty filter result
                // gives an empty task list rather than keeping mapped tasks.
                rapidJobDto.RapidTasks = _autoMapper.Map<List<RapidTaskDto>>(rapidTasks.ToList());
            }
            return rapidJobDto;
        }
        /// <summary>
        /// Returns null when no cleanup job is queued; otherwise the DTO carries the vendor name
        /// and the tasks chosen by the filter below.
        /// </summary>
        public RapidJobDto GetQueuedRapidCleanUpJob()
        {
            RapidJobDto rapidJobDto = null;

            // Get queued jobs.
            var rapidJob = _rapidJobService.GetQueuedRapidCleanUpJob();

            if (rapidJob != null)
            {
                rapidJobDto = _autoMapper.Map<RapidJobDto>(rapidJob);

                //map with Vendor
                var vendor = _productService.GetVendor(rapidJob.VendorId);
                rapidJobDto.VendorName = vendor.Name;

                //map with Rapid Task
                var rapidTasks = _rapidJobService.GetRapidTasksByRapidJobId(rapidJob.Id);
                // Because && binds tighter than ||, this keeps cleanup tasks that are Queued plus
                // tasks of the eleven push types that are Unqueued. For example, a Queued
                // PushImages task is dropped here although the reporting query would keep it.
                var rapidCleanupTasks = rapidTasks.Where(t => (t.TaskType == RapidTaskType.RapidProductCleanup && t.Status ==  RapidStatus.Queued) 
                || (t.TaskType == RapidTaskType.PushErrors ||
                    t.TaskType == RapidTaskType.ResetRapidProductIdToNull ||
                    t.TaskType == RapidTaskType.PushComparisonProducts ||
                    t.TaskType == RapidTaskType.PushCategories ||
                    t.TaskType == RapidTaskType.PushColors ||
                    t.TaskType == RapidTaskType.PushImages ||
                    t.TaskType == RapidTaskType.PushMaterials ||
                    t.TaskType == RapidTaskType.PushPatterns ||
                    t.TaskType == RapidTaskType.PushRelatedProducts ||
                    t.TaskType == RapidTaskType.PushSpecifications ||
                    t.TaskType == RapidTaskType.PushSearchOptions
                ) && t.Status == RapidStatus.Unqueued
                );

                rapidJobDto.RapidTasks = _autoMapper.Map<List<RapidTaskDto>>(rapidCleanupTasks.ToList());
            }
            return rapidJobDto;
        }

        /// <summary>
        /// Maps the job and its task list back to entities and passes both to the core service in
        /// one call.
        /// </summary>
        public void UpdateRapidJobTaskStatus(RapidJobDto rapidJobDto)
        {
            var rapidJob = _autoMapper.Map<RapidJob>(rapidJobDto);
            var rapidTasks = _autoMapper.Map<List<RapidTask>>(rapidJobDto.RapidTasks);            
            _rapidJobService.UpdateRapidJobTaskStatus(rapidJob, rapidTasks);
        }

        /// <summary>
        /// Persists the job and its tasks, then uses the job's stored state to decide whether to
        /// email the addresses listed in the DTO; a job in any state other than Reporting or
        /// Pushing sends no email.
        /// </summary>
        public void UpdateRapidJob(RapidJobDto rapidJobDto, EmailSetting emailSettings)
        {
            // The stored job and tasks are read before the update so the later checks can tell
            // which tasks have only now changed state.
            var rapidJob = _rapidJobService.GetRapidJob(rapidJobDto.RapidJobId);
            var rapidTasks = _rapidJobService.GetRapidTasksByRapidJobId(rapidJobDto.RapidJobId);

            var rapidJobEntity = _autoMapper.Map<RapidJob>(rapidJobDto);
            // Tasks are converted with Transformer into the composite collection that the core
            // update takes.
            RapidTaskInformationCollection rapidTaskInformationCollection = Transformer.DtoListToCompositeEntityList(rapidJobDto.RapidTasks);
            _rapidJobService.UpdateRapidJob(rapidJobEntity, rapidTaskInformationCollection);

            var sesEmailService = new SESEmailService(emailSettings);
            // Recipients come from one string split on semicolons or commas; for example, "A;B,C"
            // gives three entries.
            var emailInfo = new EmailInfo
            {
                Recipients = rapidJobDto.Emails.Split(new char[] { ';', ',' }).ToList(),
                FromEmail = emailSettings.FromEmail,
            };

            // The vendor name is set on the DTO here because both email bodies insert it into
            // their templates.
            var vendor = _productService.GetVendor(rapidJobDto.VendorId);
            rapidJobDto.VendorName = vendor.Name;

            // Reporting post processing//
            if (rapidJob.State == RapidState.Reporting)
            {
                // Only the first report task in the incoming list is considered; if there is none,
                // no email is sent.
                var rapidTaskDto = rapidJobDto.RapidTasks.FirstOrDefault(t => t.TaskType == RapidTaskType.RapidProductReport);

                if (rapidTaskDto != null && rapidTaskDto.Status == RapidStatus.Finished)
                {
                    // Sending only when the stored report task was not yet Finished makes the
                    // email go out once, on the transition; a repeated update with an already
                    // Finished task sends nothing.
                    if (rapidTasks.First(t => t.TaskType == RapidTaskType.RapidProductReport).Status != RapidStatus.Finished)
                    {
                        // IsError picks the success or failure subject and template; only the
                        // success body gets the record counts.
                        if (!rapidTaskDto.IsError)
                        {
                            emailInfo.Subject = $"(JOB ID - {rapidJobDto.RapidJobId}) Pre-processing completed";
                            emailInfo.HtmlBody = GetReportingEmailBody(rapidJobDto, emailSettings.RapidAdminReportPageUrl, true);
                            emailInfo.TextBody = "Reports process success";
                        }
                        else
                        {
                            emailInfo.Subject = $"(JOB ID - {rapidJobDto.RapidJobId}) Pre-processing failed";
                            emailInfo.HtmlBody = GetReportingEmailBody(rapidJobDto, emailSettings.RapidAdminReportPageUrl, false);
                            emailInfo.TextBody = "Reports process Error";
                        }

                        sesEmailService.Send(emailInfo);
                    }
                }
            }
            // Production push
            else if (rapidJob.State == RapidState.Pushing)
            {
                // These are the stored insert, update and delete tasks as they were before this
                // update.
                var existingProductionPushTasks = rapidTasks.Where(t => t.TaskType == RapidTaskType.PushInserts || t.TaskType == RapidTaskType.PushUpdates || t.TaskType == RapidTaskType.PushDeletes).ToList();
                // These are the push tasks this update reports as Finished; the same list, after
                // sorting, supplies the rows of the email body.
                var finishedProductionPushTasks = rapidJobDto.RapidTasks.Where(t => t.Status == RapidStatus.Finished && (t.TaskType == RapidTaskType.PushInserts || t.TaskType == RapidTaskType.PushUpdates || t.TaskType == RapidTaskType.PushDeletes)).ToList();

                // If all push tasks are finished.
                if (!IgnoreEmailSendingProductionPush(finishedProductionPushTasks, existingProductionPushTasks))
                {
                    emailInfo.Subject = $"(JOB ID - {rapidJobDto.RapidJobId}) Production push notification";
                    emailInfo.HtmlBody = GetProductionPushEmailBody(rapidJobDto, finishedProductionPushTasks, emailSettings.RapidAdminReportPageUrl);
                    emailInfo.TextBody = "production push notification";
                    sesEmailService.Send(emailInfo);
                }
            }
        }

        /// <summary>
        /// Returns true, suppressing the email, when this update finishes no push task, or when
        /// some stored push task is still Queued or Processing and no task of its type is among
        /// those just finished. For example, stored Inserts Processing and Updates Queued with only
        /// Inserts now finished gives true; with both now finished it gives false and the email is
        /// sent.
        /// </summary>
        private bool IgnoreEmailSendingProductionPush(List<RapidTaskDto> finishedProductionPushTasks, List<RapidTask> existingProductionPushTasks)
        {
            if (!finishedProductionPushTasks.Any())
            {
                return true;
            }

            // Continue with email sending if all tasks are finished.
            return existingProductionPushTasks.Any(t =>
                (t.Status == RapidStatus.Queued || t.Status == RapidStatus.Processing) &&
                !finishedProductionPushTasks.Any(x => (t.Status == RapidStatus.Queued || t.Status == RapidStatus.Processing) && x.TaskType == t.TaskType));
        }

        /// <summary>
        /// Loads the success or error reporting template from the application's EmailTemplates
        /// folder on each call and replaces its placeholders with job, vendor and link values.
        /// </summary>
        private string GetReportingEmailBody(RapidJobDto rapidJobDto, string rapidAdminPageUrl, bool isSuccess)
        {
            var content = isSuccess ? "ReportingSuccessEmailNotificationTemplate.html" : "ReportingErrorEmailNotificationTemplate.html";
            var path = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "EmailTemplates", content);
            var result = System.IO.File.ReadAllText(path);
            result = result.Replace("##JobId##", rapidJobDto.RapidJobId.ToString());
            result = result.Replace("##VendorName##", rapidJobDto.VendorName);
            result = result.Replace("##VendorId##", rapidJobDto.VendorId.ToString());
            // TrimEnd removes every trailing slash, so a configured URL ending in '/' and one
            // without give the same link base.
            result = result.Replace("##RapidAdminReportPageUrl##", rapidAdminPageUrl.TrimEnd('/'));

            // Counts come from the first RapidProductReport task in the DTO, the same one
            // UpdateRapidJob checked.
            if (isSuccess)
            {
                RapidTaskDto rapidTaskDto = rapidJobDto.RapidTasks.First(t => t.TaskType == RapidTaskType.RapidProductReport);
                result = result.Replace("##InsertCount##", rapidTaskDto.InsertedRecords.ToString());
                result = result.Replace("##UpdateCount##", rapidTaskDto.UpdatedRecords.ToString());
                result = result.Replace("##DeleteCount##", rapidTaskDto.DeletedRecords.ToString());
                result = result.Replace("##ErrorCount##", rapidTaskDto.ErrorRecords.ToString());
                result = result.Replace("##UnchangedProductCount##", rapidTaskDto.UnchangedProductCount.ToString());
                result = result.Replace("##ReEnabledProductCount##", rapidTaskDto.ReEnabledProductCount.ToString());
                result = result.Replace("##IgnoredInRapidProductCount##", rapidTaskDto.IgnoredInRapidProductCount.ToString());
                result = result.Replace("##IgnoredSearchOptionsCount##", rapidTaskDto.IgnoredSearchOptionProductCount.ToString());
            }

            return result;
        }

        /// <summary>
        /// Fills the production push template, then replaces one placeholder with a table row per
        /// finished, error-free task and an optional error total row.
        /// </summary>
        private string GetProductionPushEmailBody(RapidJobDto rapidJobDto, List<RapidTaskDto> finishedProductionPushTasks, string rapidAdminPageUrl)
        {
            var path = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "EmailTemplates", "ProductionPushEmailNotificationTemplate.html");
            var result = System.IO.File.ReadAllText(path);
            result = result.Replace("##JobId##", rapidJobDto.RapidJobId.ToString());
            result = result.Replace("##VendorName##", rapidJobDto.VendorName);
            result = result.Replace("##VendorId##", rapidJobDto.VendorId.ToString());
            result = result.Replace("##RapidAdminReportPageUrl##", rapidAdminPageUrl.TrimEnd('/'));

            // Sorts in place by the ranks below, which also reorders the caller's list, so rows
            // appear as inserts, updates, then deletes.
            finishedProductionPushTasks.Sort((t1, t2) => GetSortOrderForRapidTaskType(t1).CompareTo(GetSortOrderForRapidTaskType(t2)));

            // Dynamic count rows
            StringBuilder sb = new StringBuilder();
            // Error records are summed only across tasks not flagged IsError. For example, Inserts
            // with 5 inserted and 2 errors plus Deletes with 3 deleted and 0 errors yield rows
            // Insert 5, Delete 3, Error 2.
            int errorCount = 0;
            finishedProductionPushTasks.ForEach(t => 
            {
                if (!t.IsError)
                {
                    var row = string.Empty;
                    // Only the count that matches the task's type is shown for that task.
                    switch (t.TaskType)
                    {
                        case RapidTaskType.PushInserts:
                            row = GetCountRowString("Insert Count", t.InsertedRecords);
                            break;
                        case RapidTaskType.PushUpdates:
                            row = GetCountRowString("Update Count", t.UpdatedRecords);
                            break;
                        case RapidTaskType.PushDeletes:
                            row = GetCountRowString("Delete Count", t.DeletedRecords);
                            break;
                    }
                    errorCount += t.ErrorRecords;
                    sb.Append(row);
                }
            });
            // The error row appears only when the summed errors are positive, after all task rows.
            if (errorCount > 0)
            {
                sb.Append(GetCountRowString("Error Count", errorCount));
            }

            result = result.Replace("##DynamicTaskCountRows##", sb.Length > 0 ? sb.ToString() : string.Empty);

            return result;
        }

        /// <summary>
        /// Builds one bordered two-cell HTML table row holding the label and the number.
        /// </summary>
        private string GetCountRowString(string countType, int count)
        {
            return "<tr>" +
                        $"<td style='border: 1px solid black; padding: 5px;'>{countType}</td>" +
                        $"<td style='border: 1px solid black; padding: 5px;'>{count}</td>" +
                    "</tr>";
        }
        /// <summary>
        /// Converts the single task with Transformer and hands it to the core report task update.
        /// </summary>
        public void UpdateRapidReportTask(RapidTaskDto rapidTaskDto)
        {
            _rapidJobService.UpdateRapidReportTask(Transformer.DtoToCompositeEntity(rapidTaskDto));
        }

        /// <summary>
        /// Uses the same mapping as UpdateRapidJobTaskStatus, but hands the result to the core
        /// cleanup update.
        /// </summary>
        public void UpdateRapidCleanupJob(RapidJobDto rapidJobDto)
        {
            var rapidJobEntity = _autoMapper.Map<RapidJob>(rapidJobDto);
            var taskList = _autoMapper.Map<List<RapidTask>>(rapidJobDto.RapidTasks);
            _rapidJobService.UpdateRapidCleanupJob(rapidJobEntity, taskList);
        }

        /// <summary>
        /// Sends only the task id and status; other DTO fields are not passed on.
        /// </summary>
        public void UpdateTaskStatus(RapidTaskDto rapidTaskDto)
        {
            _rapidJobService.UpdateTaskStatus(rapidTaskDto.RapidTaskId, rapidTaskDto.Status);
        }
    
        /// <summary>
        /// Gives each task type a fixed rank used to order email rows; lower ranks sort first.
        /// </summary>
        public int GetSortOrderForRapidTaskType(RapidTaskDto rapidTask)
        {
            switch (rapidTask.TaskType)
            {
                case RapidTaskType.PushInserts:
                    return 0;
                case RapidTaskType.PushUpdates:
                    return 1;
                case RapidTaskType.PushDeletes:
                    return 2;
                case RapidTaskType.RapidProductReport:
                    return 3;
                case RapidTaskType.RapidProductCleanup:
                    return 4;
                case RapidTaskType.PushErrors:
                    return 5;
                case RapidTaskType.ResetRapidProductIdToNull:
                    return 6;
                case RapidTaskType.PushComparisonProducts:
                    return 7;
                case RapidTaskType.PushCategories:
                    return 8;
                case RapidTaskType.PushColors:
                    return 9;
                case RapidTaskType.PushImages:
                    return 10;
                case RapidTaskType.PushMaterials:
                    return 11;
                case RapidTaskType.PushPatterns:
                    return 12;
                case RapidTaskType.RapidProductDownload:
                    return 13;
                // Types without a case, such as PushRelatedProducts, PushSpecifications and
                // PushSearchOptions, all share the last rank 14.
                default:
                    return 14;
            }
        }
     }
}
