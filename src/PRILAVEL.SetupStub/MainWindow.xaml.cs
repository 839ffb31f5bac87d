/*
 * Hosts the setup wizard. It binds a MainWindowViewModel built from the navigation service,
 * view-model factory, package and resume options, and draws its own window frame: the largest icon
 * frame, a rounded clip, a drag area, and minimize and close buttons. _navigatedAtMs is set at
 * construction and whenever CurrentViewModel changes, and OnPreviewMouseDown reads it to swallow
 * clicks that come too soon after a page change. Closing is blocked while the progress page
 * reports that an install is running.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using PRILAVEL.SetupStub.Localization;
using PRILAVEL.SetupStub.Models;
using PRILAVEL.SetupStub.Services;
using PRILAVEL.SetupStub.ViewModels;

namespace PRILAVEL.SetupStub
{
    public partial class MainWindow : Window
    {
        private const double WindowCornerRadius = 16d;
        /// <summary>
        /// For example, after a navigation at tick 10000, a click at 10300 is 300 ms later, which
        /// is under 500, so it is swallowed; a click at 10600 goes through.
        /// </summary>
        private const long NavigationInputGuardMs = 500L;

        private readonly NavigationService _navigation;
        private long _navigatedAtMs;

        public MainWindow(NavigationService navigation, ViewModelFactory viewModels, PackageData package, ResumeInstallOptions? resume)
        {
            InitializeComponent();
            LoadLargestIconFrame();

            _navigation = navigation;
            // Set before subscribing, so the first page is guarded as well.
            _navigatedAtMs = Environment.TickCount64;
            _navigation.PropertyChanged += (_, e) =>
            {
                if (e.PropertyName == nameof(NavigationService.CurrentViewModel))
                {
                    _navigatedAtMs = Environment.TickCount64;
                }
            };

            DataContext = new MainWindowViewModel(_navigation, viewModels, package, resume);

            SizeChanged += (_, _) => ApplyRoundedClip();
            Loaded += (_, _) => ApplyRoundedClip();
        }

        private void LoadLargestIconFrame()
        {
            try
            {
                // Picks the frame with the largest pixel area, for example 256×256 = 65536 over
                // 48×48 = 2304. OnLoad decodes the frames right away.
                BitmapFrame? largest = BitmapDecoder
                    .Create(new Uri("pack://application:,,,/Resources/Icons/app-icon.ico"), BitmapCreateOptions.None, BitmapCacheOption.OnLoad)
                    .Frames
                    .OrderByDescending(frame => frame.PixelWidth * frame.PixelHeight)
                    .FirstOrDefault();

                if (largest != null)
                {
                    BrandIconImage.Source = largest;
                }
            }
            catch
            {
            }
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Closing is refused only on the progress page while IsInstalling is true; on every
            // other page the window closes normally.
            if (_navigation.CurrentViewModel is InstallProgressViewModel progress && progress.IsInstalling)
            {
                LocMessageBox.Show(Loc.T("error.installRunning"), MessageBoxImage.Information, null);
                e.Cancel = true;
                return;
            }

            base.OnClosing(e);
        }

        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            // TickCount64 is 64-bit, so the subtraction does not wrap the way the 32-bit TickCount
            // would.
            if (Environment.TickCount64 - _navigatedAtMs < NavigationInputGuardMs)
            {
                e.Handled = true;
                return;
            }

            base.OnPreviewMouseDown(e);
        }

        private void ApplyRoundedClip()
        {
            // Rebuilt on Loaded and on each SizeChanged, because ActualWidth and ActualHeight are
            // only valid after layout.
            RootBorder.Clip = new RectangleGeometry(
                new Rect(0d, 0d, RootBorder.ActualWidth, RootBorder.ActualHeight),
                WindowCornerRadius,
                WindowCornerRadius);
        }

        private void TitleBar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }

            try
            {
                // DragMove throws InvalidOperationException if the left button is no longer
                // pressed; that case is ignored.
                DragMove();
            }
            catch (InvalidOperationException)
            {
            }
        }

        private void MinimizeButton_Click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
