/*
 * Carries a Selection string and a HidePreview flag, which starts true rather than false.
 */
namespace DorriVo.Entities.Ui
{
    public class HomeModel
    {
        public bool HidePreview { get; set; } = true;
        // Region : Constructor
        public HomeModel()
        {

        }

        public string Selection { get; set; }

       
    }
}
