/*
 * DataMessage pairs an event name with a payload whose type must be a class with a parameterless
 * constructor; two subclasses fix that type.
 */
using DorriVo.Entities.ResponseModels;

namespace DorriVo.Entities.Messages.Webinar
{
    public class DataMessage<T> where T :class,new()
    {
        public string @event { get; set; }
        public T Data { get; set; }
    }

    public class StreamingPortalInfoMessage:DataMessage<PortalStream>
    {

    }
    public class StreamingPortalUpdateInfoMessage : DataMessage<PortalStreamUpdateDetails>
    {

    }

}
