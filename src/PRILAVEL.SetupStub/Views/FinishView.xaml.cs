/*
 * Code-behind for the finish view; it only loads its XAML.
 */
using System.Windows.Controls;

namespace PRILAVEL.SetupStub.Views
{
    public partial class FinishView : UserControl
    {
        public FinishView()
        {
            InitializeComponent();
        }
    }
}
