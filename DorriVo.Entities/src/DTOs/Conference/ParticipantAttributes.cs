/*
 * Carries per-participant display state for a conference view, plus a reaction entry.
 * ParticipantAttributes has only auto-properties, so changing them raises no events. ReactionData
 * derives from ViewModelBase and raises notifications for Name and ReactionImage. ReactionType is
 * a plain auto-property and raises nothing.
 */
using GalaSoft.MvvmLight;

namespace DorriVo.Entities.DTOs.Conference
{
    public class ParticipantAttributes
    {
        public bool Muted { get; set; }

        public string Name { get; set; }

        public bool IsLongName { get; set; }

        public string Id { get; set; }

        public double NameWidth { get; set; }

        public bool IsAudioOnlyMode { get; set; }

        public string ProfilePictureUrl { get; set; }

        public bool Muteable { get; set; }

        public bool IsNotShareScreen { get; set; }

        public bool ShowName { get; set; }

        public bool Pinned { get; set; }

        public bool HandRaised { get; set; }

        public bool Loudest { get; set; }

        public bool HasVideo { get; set; }

        public bool AskIfLoudest { get; set; }

        public bool LocalUser { get; set; }

        /// <summary>
        /// Uses the same Enums.Reactions type as ReactionData.Name, so a participant's reaction can
        /// be matched against a ReactionData entry by value.
        /// </summary>
        public Enums.Reactions Reaction
        {
            get;
            set;
        }
    }

    public class ReactionData : ViewModelBase
    {
        private Enums.Reactions _name;
        public Enums.Reactions Name
        {
            get => _name;
            set
            {
                _name = value;
                RaisePropertyChanged("Name");
            }
        }
        private string _reactionImage;

        public string ReactionImage
        {
            get => _reactionImage;
            set { _reactionImage = value; RaisePropertyChanged("ReactionImage"); }
        }

        /// <summary>
        /// Unlike the two properties above, setting this raises no change notification.
        /// </summary>
        public string ReactionType { get; set; }
    }
}
