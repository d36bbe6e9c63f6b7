/*
 * Maps rapid tasks between two shapes: the split one the database query yields, a RapidTask inside
 * a RapidTaskInformation that holds the counts, and the flat RapidTaskDto. The two single mappings
 * copy every field by hand, and the list methods apply them element by element, keeping the input
 * order. RapidTaskDto.RapidTaskId corresponds to RapidTask.Id.
 */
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
            // RapidTask must be set, as GetRapidTasksAndCountsByRapidJobId's split mapping does;
            // an information object without it throws NullReferenceException here.
            var task = rapidTask.RapidTask;
            return new RapidTaskDto
            {
                RapidTaskId = task.Id, RapidJobId = task.RapidJobId, TaskType = task.TaskType, Status = task.Status, IsError = task.IsError,
                InsertedRecords = rapidTask.InsertedRecords, UpdatedRecords = rapidTask.UpdatedRecords, DeletedRecords = rapidTask.DeletedRecords,
                ErrorRecords = rapidTask.ErrorRecords, UnchangedProductCount = rapidTask.UnchangedProductCount,
                ReEnabledProductCount = rapidTask.ReEnabledProductCount, IgnoredInRapidProductCount = rapidTask.IgnoredInRapidProductCount,
                IgnoredSearchOptionProductCount = rapidTask.IgnoredSearchOptionProductCount
            };
        }

        public static List<RapidTaskDto> CompositeEntityListToDtoList(RapidTaskInformationCollection rapidTasks)
        {
            // A null collection throws ArgumentNullException from Select; an empty one gives an
            // empty list.
            return rapidTasks.Select(CompositeEntityToDto).ToList();
        }

        public static RapidTaskInformation DtoToCompositeEntity(RapidTaskDto dto)
        {
            // A new RapidTask is built on each call, so the result shares no object with the DTO.
            // RapidJobService.UpdateRapidJob later writes its Status, IsError and counts to the
            // row with that Id.
            return new RapidTaskInformation
            {
                RapidTask = new RapidTask { Id = dto.RapidTaskId, RapidJobId = dto.RapidJobId, TaskType = dto.TaskType, Status = dto.Status, IsError = dto.IsError },
                InsertedRecords = dto.InsertedRecords, UpdatedRecords = dto.UpdatedRecords, DeletedRecords = dto.DeletedRecords,
                ErrorRecords = dto.ErrorRecords, UnchangedProductCount = dto.UnchangedProductCount,
                ReEnabledProductCount = dto.ReEnabledProductCount, IgnoredInRapidProductCount = dto.IgnoredInRapidProductCount,
                IgnoredSearchOptionProductCount = dto.IgnoredSearchOptionProductCount
            };
        }

        public static RapidTaskInformationCollection DtoListToCompositeEntityList(List<RapidTaskDto> rapidTaskDtos)
        {
            var rapidTasks = new RapidTaskInformationCollection();
            // The result is a RapidTaskInformationCollection, the type
            // RapidJobService.UpdateRapidJob takes. A null list throws ArgumentNullException.
            rapidTasks.AddRange(rapidTaskDtos.Select(DtoToCompositeEntity));
            return rapidTasks;
        }
    }
}
