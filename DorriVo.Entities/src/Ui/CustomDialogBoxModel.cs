/*
 * Carries one flag, OrganizationOnly, which is explicitly initialized to false.
 */
namespace DorriVo.Entities.Ui
{
    public class CustomDialogBoxModel
    {
        
        public bool OrganizationOnly { get; set; } = false;

    }
}
