/*
 * Declares a layout calculator. It builds IAssignment lists from ordered participant ids, computes
 * PositionData for assignments within a width and height, and reports tile limits and page-button
 * visibility. It also takes the loudest participant id to reorder assignments, returning a bool.
 */
using System.Collections.Generic;
using NORVITRO.ViewModels.Conference.Customlayout.Assignments;
using NORVITRO.ViewModels.Conference.Customlayout;
using System.Windows.Controls;
using DorriVo.Entities.Enums;

namespace NORVITRO.ViewModels.Conference.Layout
{
    public interface ILayoutCalculator
    {
        List<PositionData> Calculate(IReadOnlyList<IAssignment> assignments, uint contactsOffset, uint w, uint h, List<IAssignment> assignmentsOut);

        LayoutType GetLayoutType();

        uint CalculateMaxTilesCount(uint w, uint h);

        /// <summary>
        /// contactsOffset is passed by ref, so the implementation can change the caller's variable.
        /// Calculate takes the same offset by value.
        /// </summary>
        List<IAssignment> GenerateAssignments(

            uint viewW,
            uint viewH,
            ILayoutContext context,
            IEnumerable<string> orderedParticipants,
            IParticipantInfoProvider participantInfoProvider,
            ref uint contactsOffset);

        bool ReorderItemsOnLoudestParticipantChanged(IReadOnlyList<IAssignment> assignments, string loudestParticipant);

        uint MaxTilesPerPage();

        void SetMaxTilesPerPage(uint maxTilesPerPage);

        void NavigationButtonRotation(Button button);

        bool NoRemoteTiles { get; }

        bool NextPageButtonVisible { get; set; }

        bool PrevPageButtonVisible { get; set; }

        int MaxParticipantsList();
    }
}
