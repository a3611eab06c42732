using System.Windows;
using DorriVo.Entities.Enums;
using NORVITRO.ViewModels.Conference.Customlayout;

namespace NORVITRO.ViewModels.Conference.Layout
{
    /// <summary>
    /// The tiles beside a shared whiteboard: the square tile grid, which lays them out as a strip
    /// while the whiteboard shows, under the whiteboard's own layout type and tile count.
    /// </summary>
    internal class WhiteBoardLayout : SquareTileGridLayout, ILayoutCalculator
    {
        public WhiteBoardLayout(ILayoutContext context, ResourceDictionary resources) : base(context, resources)
        {
        }

        public new LayoutType GetLayoutType()
        {
            return LayoutType.WhiteBoard;
        }
    }
}
