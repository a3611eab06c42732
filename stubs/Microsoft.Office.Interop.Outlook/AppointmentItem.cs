// Stand-in for the Outlook interop assembly of Microsoft Office (not served by any registry):
// the appointment that 005's OutlookItem holds. The client reads none of its members.
namespace Microsoft.Office.Interop.Outlook
{
    public interface AppointmentItem
    {
    }
}
