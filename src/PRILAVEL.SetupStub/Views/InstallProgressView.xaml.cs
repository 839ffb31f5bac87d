/*
 * Code-behind for the install progress view; it only loads its XAML.
 */
using System.Windows.Controls;

namespace PRILAVEL.SetupStub.Views
{
    public partial class InstallProgressView : UserControl
    {
        public InstallProgressView()
        {
            InitializeComponent();
        }
    }
}
