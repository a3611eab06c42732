/*
 * Code-behind for the in-call chat panel; it only loads its markup.
 */
using System.Windows.Controls;

namespace NORVITRO.Views.Conference
{
    public partial class InCallChatView : UserControl
    {
        public InCallChatView()
        {
            InitializeComponent();
        }
    }
}
