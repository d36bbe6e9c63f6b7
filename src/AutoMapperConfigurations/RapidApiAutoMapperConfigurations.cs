/*
 * Builds one AutoMapper configuration that maps the rapid job and rapid task entities to their
 * DTOs and back. Each entity's Id is copied into the DTO's RapidJobId or RapidTaskId.
 */
using AutoMapper;
using MelraDex.Core.Data.Entities;

namespace MelraDex.RapidApi.AutoMapperConfigurations
{
    /// <summary>
    /// RapidApiAutoMapperConfigurations
    /// </summary>
    public static class RapidApiAutoMapperConfigurations
    {
        /// <summary>
        /// AutoMapper Profile
        /// </summary>
        public static MapperConfiguration InitializeAutoMapper()
        {
            var config = new MapperConfiguration(cfg =>
            {
                // ReverseMap also adds the DTO-to-entity direction, so a DTO can be mapped back
                // onto an entity.
                cfg.CreateMap<RapidJob, MelraDex.Core.Data.Dto.RapidApi.RapidJobDto>()
                    .ForMember(dest => dest.RapidJobId, opt =>
                        opt.MapFrom(src => src.Id))
                    .ReverseMap();
                cfg.CreateMap<RapidTask, MelraDex.Core.Data.Dto.RapidApi.RapidTaskDto>()
                    .ForMember(dest => dest.RapidTaskId, opt =>
                        opt.MapFrom(src => src.Id))
                    .ReverseMap();
            });
            return config;
        }
    }
}
