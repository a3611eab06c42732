/*
 * Problem report: feature, problem type, when it occurred and a description, a ticket id, an
 * optional attached file or log file name with the IsIncludeFile flag, and a silent flag.
 */
namespace DorriVo.Entities
{
    public class ReportProblemModel
    {
        public string id { get; set; }
        public string feature { get; set; }
        public string problemType { get; set; }
        public string problemOccurredOn { get; set; }
        public string problemDescription { get; set; }
        public string ticketId { get; set; }
        public string fileId { get; set; }
        public bool IsIncludeFile { get; set; }
        public string logFileName { get; set; }
        public bool silent { get; set; }
    }
}
