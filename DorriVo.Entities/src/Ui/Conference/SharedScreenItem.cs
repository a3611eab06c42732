/*
 * Describes a shared item by id, with flags for computer audio, monitor and reshare.
 */
namespace DorriVo.Entities.Ui.Conference
{
   public  class SharedScreenItem
    {
        public string Id { get; set; }
        public bool IsComputerAudioShared { get; set; }
        public bool IsMonitor { get; set; }
        public bool IsReshareItem { get; set; }
    }
}
