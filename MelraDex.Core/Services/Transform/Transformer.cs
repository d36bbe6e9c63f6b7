using System.Collections.Generic;
using System.Linq;
using MelraDex.Core.Data.Collections;
using MelraDex.Core.Data.Dto.RapidApi;
using MelraDex.Core.Data.Entities;

namespace MelraDex.Core.Services.Transform
{
    /// <summary>
    /// Converts between rapid task DTOs and tasks with their record counts.
    /// </summary>
    public static class Transformer
    {
        public static RapidTaskDto CompositeEntityToDto(RapidTaskInformation rapidTask)
        {
            return new RapidTaskDto
            {
                RapidTaskId = rapidTask.RapidTask.Id,
                RapidJobId = rapidTask.RapidTask.RapidJobId,
                TaskType = rapidTask.RapidTask.TaskType,
                Status = rapidTask.RapidTask.Status,
                IsError = rapidTask.RapidTask.IsError,
                InsertedRecords = rapidTask.InsertedRecords,
                UpdatedRecords = rapidTask.UpdatedRecords,
                DeletedRecords = rapidTask.DeletedRecords,
                ErrorRecords = rapidTask.ErrorRecords,
                UnchangedProductCount = rapidTask.UnchangedProductCount,
                ReEnabledProductCount = rapidTask.ReEnabledProductCount,
                IgnoredInRapidProductCount = rapidTask.IgnoredInRapidProductCount,
                IgnoredSearchOptionProductCount = rapidTask.IgnoredSearchOptionProductCount
            };
        }

        public static List<RapidTaskDto> CompositeEntityListToDtoList(RapidTaskInformationCollection rapidTasks)
        {
            return rapidTasks.Select(CompositeEntityToDto).ToList();
        }

        public static RapidTaskInformation DtoToCompositeEntity(RapidTaskDto rapidTaskDto)
        {
            return new RapidTaskInformation
            {
                RapidTask = new RapidTask
                {
                    Id = rapidTaskDto.RapidTaskId,
                    RapidJobId = rapidTaskDto.RapidJobId,
                    TaskType = rapidTaskDto.TaskType,
                    Status = rapidTaskDto.Status,
                    IsError = rapidTaskDto.IsError
                },
                InsertedRecords = rapidTaskDto.InsertedRecords,
                UpdatedRecords = rapidTaskDto.UpdatedRecords,
                DeletedRecords = rapidTaskDto.DeletedRecords,
                ErrorRecords = rapidTaskDto.ErrorRecords,
                UnchangedProductCount = rapidTaskDto.UnchangedProductCount,
                ReEnabledProductCount = rapidTaskDto.ReEnabledProductCount,
                IgnoredInRapidProductCount = rapidTaskDto.IgnoredInRapidProductCount,
                IgnoredSearchOptionProductCount = rapidTaskDto.IgnoredSearchOptionProductCount
            };
        }

        public static RapidTaskInformationCollection DtoListToCompositeEntityList(List<RapidTaskDto> rapidTaskDtos)
        {
            var rapidTasks = new RapidTaskInformationCollection();
            rapidTasks.AddRange(rapidTaskDtos.Select(DtoToCompositeEntity));
            return rapidTasks;
        }
    }
}
