/*
 * Code-behind for the install location view; it only loads its XAML.
 */
using System.Windows.Controls;

namespace PRILAVEL.SetupStub.Views
{
    public partial class InstallLocationView : UserControl
    {
        public InstallLocationView()
        {
            InitializeComponent();
        }
    }
}
