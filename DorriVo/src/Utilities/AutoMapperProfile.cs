using AutoMapper;
using DorriVo.Entities;
using DorriVo.Entities.DTOs;
using DorriVo.Entities.DTOs.Chat;
using DorriVo.Entities.Meetings;
using DorriVo.Entities.ResponseModels;
using DorriVo.Entities.Ui;
using NORVITRO.ViewModels;

namespace NORVITRO.Utilities
{
    /// <summary>
    /// The maps behind the Mapper.Map calls: server models (lower-case names, "_id") to the
    /// display DTOs and back, and the join errors onto the join view model.
    /// </summary>
    public class AutoMapperProfile : Profile
    {
        public AutoMapperProfile()
        {
            // "_id" on one side matches "Id" on the other; names match ignoring case.
            RecognizePrefixes("_");
            RecognizeDestinationPrefixes("_");

            CreateMap<DorriVoGetParticipant, DorriVoUpdateParticipant>();

            CreateMap<CallUser, CallUserDto>()
                .ForMember(d => d.Id, o => o.MapFrom(s => s.userId));
            CreateMap<CallUserDto, CallUser>();
            CreateMap<UserGroupModel, UserGroupDto>();
            CreateMap<UserGroupDto, UserGroupModel>();

            CreateMap<UserNodeModel, FavouriteDto>();
            CreateMap<FavouriteDto, UserNodeModel>();

            CreateMap<Member, CallUserDto>();
            CreateMap<ChatThread, ChatThreadDto>();

            CreateMap<Member, MemberInfo>();
            CreateMap<MemberInfo, Member>();
            CreateMap<MemberInfo, CallUserDto>();
            CreateMap<CallUserDto, MemberInfo>();

            // Copies the error texts, their visibility flags and the popup message.
            CreateMap<JoinMeetingResponeDto, JoinMeetingViewModel>();
        }
    }
}
