using System.Windows.Controls;

namespace PRILAVEL.SetupStub.Views
{
    public partial class WelcomeView : UserControl
    {
        /// <summary>
        /// View for the first page: the application's name and version, Next and Cancel.
        /// </summary>
        public WelcomeView()
        {
            InitializeComponent();
        }
    }
}
