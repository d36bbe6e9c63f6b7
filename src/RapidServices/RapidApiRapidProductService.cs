/*
 * Stores data sent back for rapid jobs through the core rapid service. Product updates are
 * serialized to JSON and saved as one Queued, enabled record per product. A sync confirmation is
 * written as an update job record marked synced and enabled, created new or reused by job id.
 */
using Newtonsoft.Json;
using MelraDex.Core.Data.Dto.RapidApi;
using MelraDex.Core.Data.Entities;
using MelraDex.Core.Services;

namespace MelraDex.RapidApi.RapidServices
{
    public class RapidApiRapidProductService
    {
        private readonly RapidService _rapidService;

        public RapidApiRapidProductService()
        {
            _rapidService = ServiceFactory.CreateService<RapidService>();
        }

        /// <summary>
        /// Each product is saved with its own call; an empty Products list saves nothing.
        /// </summary>
        public void SaveRapidProductUpdates(RapidProductUpdatesRequestDto rapidProductUpdatesRequestDto)
        {
            foreach (var rapidProductUpdatesDto in rapidProductUpdatesRequestDto.Products)
            {
                //save to table
                var json = JsonConvert.SerializeObject(rapidProductUpdatesDto.UpdatedProduct);
                var rapidProductUpdates = new RapidProductUpdates{ JobId = rapidProductUpdatesDto.JobId, ProductJson  = json, ProductUpdateType = rapidProductUpdatesDto.ProductStatus, Status = RapidDataProcessStatus.Queued, Enabled = true};
                _rapidService.SaveRapidProductUpdates(rapidProductUpdates);
            }
        }

        public void SaveRapidProductUpdateJob(ProductionPushSyncConfirmationRequestDto request)
        {
            // Any existing record for the job id is looked up first so a repeated confirmation
            // reuses that record.
            RapidProductUpdateJob rapidProductUpdateJob = _rapidService.GetRapidProductUpdateJobByJobId(request.JobId);

            if (rapidProductUpdateJob == null)
            {
                rapidProductUpdateJob = new RapidProductUpdateJob { Enabled = true, IsSynced = true, RapidJobId = request.JobId };
            }
            else
            {
               rapidProductUpdateJob.IsSynced = true;
               rapidProductUpdateJob.Enabled = true;
               rapidProductUpdateJob.RapidJobId = request.JobId;
            }
            _rapidService.SaveRapidProductUpdateJob(rapidProductUpdateJob);
        }
    }
}
