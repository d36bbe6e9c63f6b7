/*
 * Tests the product services directly against the test database, with no HTTP involved: each test
 * writes or reads rows through TestApi.Sql and compares them with what the service stored or
 * returned.
 */
using System.Collections.Generic;
using MelraDex.Core.Data.Dto.RapidApi;
using MelraDex.Core.Data.Entities;
using MelraDex.RapidApi.RapidServices;
using Xunit;
using static MelraDex.RapidApi.Tests.TestApi;

namespace MelraDex.RapidApi.Tests
{
    public class ProductServiceTests
    {
        public ProductServiceTests()
        {
            // xUnit creates a new instance for each test, so every test starts from truncated
            // tables with vendor 1 and site 1.
            Reset();
        }

        [Fact]
        public void GetProductById_FindsTheProductOrNull()
        {
            var id = Sql<int>("INSERT INTO products (name) VALUES ('Chair') RETURNING id");
            var service = new RapidApiProductService();

            Assert.Equal("Chair", service.GetProductById(id).Name);
            // Only one product exists after the insert, so id + 1 has no row and the lookup must
            // give null.
            Assert.Null(service.GetProductById(id + 1));
        }

        [Fact]
        public void SaveRapidProductUpdates_StoresOneQueuedRowPerProduct()
        {
            new RapidApiRapidProductService().SaveRapidProductUpdates(new RapidProductUpdatesRequestDto
            {
                Products = new List<RapidProductUpdatesDto>
                {
                    new RapidProductUpdatesDto { JobId = 4, ProductStatus = "Updated", UpdatedProduct = new Product { Id = 9, Name = "Chair" } },
                    new RapidProductUpdatesDto { JobId = 4, ProductStatus = "Deleted", UpdatedProduct = new Product { Id = 8, Name = "Desk" } }
                }
            });

            // Rows come out in insert order by id, with fields joined by '|'; status is expected
            // as 1 and enabled as 't', the PostgreSQL text form of true.
            Assert.Equal("4|Updated|{\"Id\":9,\"Name\":\"Chair\"}|1|t 4|Deleted|{\"Id\":8,\"Name\":\"Desk\"}|1|t",
                Sql<string>("SELECT string_agg(concat_ws('|', job_id, product_update_type, product_json, status, enabled), ' ' ORDER BY id) FROM rapid_product_updates"));
        }

        [Fact]
        public void SaveRapidProductUpdateJob_RepeatedConfirmationLeavesOneSyncedRecord()
        {
            var service = new RapidApiRapidProductService();
            service.SaveRapidProductUpdateJob(new ProductionPushSyncConfirmationRequestDto { JobId = 4 });
            // Sql<int> is used only to run the statement; clearing both flags makes the second
            // confirmation set them again.
            Sql<int>("UPDATE rapid_product_update_jobs SET is_synced = false, enabled = false RETURNING id");
            service.SaveRapidProductUpdateJob(new ProductionPushSyncConfirmationRequestDto { JobId = 4 });

            // A single row is expected, so repeating job 4 reuses its record rather than adding
            // one, and both flags are back to true.
            Assert.Equal("4|t|t", Sql<string>("SELECT string_agg(concat_ws('|', rapid_job_id, is_synced, enabled), ' ') FROM rapid_product_update_jobs"));
        }
    }
}
