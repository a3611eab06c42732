/*
 * Defines event metadata that can be attached to a meeting (a creation flag, event and publish
 * types, tags and an expected attendee count), lists of event types and of tags grouped by numeric
 * code, a bindable search tag with colour properties, and a list of registration fields. All
 * classes except Searchtags are plain records.
 */
using System.Collections.Generic;
using GalaSoft.MvvmLight;

namespace DorriVo.Entities.Meetings
{
    public class MelriTo
    {
        public bool createdFromMelriTo { get; set; }
        public string eventType { get; set; }
        public string publishType { get; set; }
        public List<string> tags { get; set; }

        public string expectedAttendeeCount { get; set; }
    }

    public class EventType
    {
        public int code { get; set; }
        public string displayName { get; set; }
    }

    public class EventCategoryTypes
    {
        public List<EventType> eventTypes { get; set; }
    }

    public class EventTag
    {
        public int code { get; set; }
        public List<string> tags { get; set; }
    }

    public class EventTagsList
    {
        public List<EventTag> eventTags { get; set; }
    }

    public class Searchtags : ViewModelBase
    {
        /// <summary>
        /// Colours are stored as hex strings. BgColor reads and writes _borderColor, so a new tag
        /// reports "#F3F3F3" for BgColor, "#EDEDED" for BorderBrush and "#D8E9FD" for Background.
        /// </summary>
        private string _borderColor = "#F3F3F3";
        private string _borderBrush = "#EDEDED";
        private string _background = "#D8E9FD";

        /// <summary>
        /// Id, Name and IsInValid are plain auto-properties, so changing them does not notify a
        /// bound view. Only the three colour properties raise PropertyChanged.
        /// </summary>
        public int Id { get; set; }
        public string Name { get; set; }
        public bool IsInValid { get; set; }

        public string BgColor
        {
            get => _borderColor;
            set
            {
                _borderColor = value;
                RaisePropertyChanged(nameof(BgColor));
            }
        }

        public string BorderBrush
        {
            get => _borderBrush;
            set
            {
                _borderBrush = value;
                RaisePropertyChanged(nameof(BorderBrush));
            }
        }

        public string Background
        {
            get => _background;
            set
            {
                _background = value;
                RaisePropertyChanged(nameof(Background));
            }
        }
    }

    public class WebinarRegistrationFieldsmelrito
    {
        public List<Field> fields { get; set; }
    }

    /// <summary>
    /// Describes one registration field. order is a plain int, and this class neither sorts fields
    /// by it nor checks that values are unique.
    /// </summary>
    public class Field
    {
        public string name { get; set; }
        public int order { get; set; }
        public bool required { get; set; }
        public bool custom { get; set; }
        public string key { get; set; }
    }
}
