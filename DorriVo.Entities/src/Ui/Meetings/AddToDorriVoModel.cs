/*
 * Holds one flag, which the constructor sets and which defaults to false when no argument is
 * given.
 */
namespace DorriVo.Entities.Ui.Meetings
{
    public  class AddToDorriVoModel
    {
        public bool AddToDorriVo { get; set; }
        public AddToDorriVoModel(bool addtoJm = false)
        {
            AddToDorriVo = addtoJm;
        }
    }
}
