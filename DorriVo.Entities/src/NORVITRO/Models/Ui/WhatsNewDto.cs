/*
 * Empty class whose only member is a parameterless constructor.
 */
using DorriVo.Entities;
using DorriVo.Entities.Ui;

namespace NORVITRO.Models.Ui
{
    public class WhatsNewDto
    {
        public WhatsNewDto()
        {
        }
    }
}
