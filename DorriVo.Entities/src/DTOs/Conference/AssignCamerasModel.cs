/*
 * Pairs a participant view and cameras window, held untyped as object, with unsigned width and
 * height.
 */
namespace DorriVo.Entities.DTOs.Conference
{
    public class AssignCamerasModel
    {
        public object ParticipantView { get; set; }
        public object CamerasWindow { get; set; }
        public uint Width { get; set; }
        public uint Height { get; set; }
    }
}
