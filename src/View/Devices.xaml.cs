/*
 * Code-behind for the device list. It builds a DeviceViewModel as the DataContext, swaps the
 * options grid's resources when the system high-contrast mode changes, and opens the library
 * behind each selected device. It remembers which device libraries have already been opened, so a
 * first selection calls SetCurrentLibrary and later ones call SelectDeviceLibrary, and it forgets
 * a library when its device is removed. The authorize, erase and info commands are enabled from
 * DeviceActivationManager's activation state for the selected device, and they pass that device's
 * DeviceHandle to the manager.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DE.Model;
using DE.Model.Activation;
using DE.Model.Events;
using DE.Model.VO;
using DE.ViewModel;

namespace DE.View
{
    /// <summary>
    /// Interaction logic for Devices.xaml
    /// </summary>

    public partial class Devices : System.Windows.Controls.UserControl
    {
        private DeviceViewModel _viewModel;
        private HighContrastDetector _highContrastDetector = HighContrastDetector.Instance;
        /// <summary>
        /// Libraries already opened through SetCurrentLibrary; membership decides which
        /// MainDataProxy call a later selection makes.
        /// </summary>
        private List<DeviceLibraryVO> deviceList = new List<DeviceLibraryVO>();

        public Devices()
        {
            // Keyboard shortcuts for device authorization
            Commands.EraseDeviceAuth.InputGestures.Add(new KeyGesture(Key.E, ModifierKeys.Control | ModifierKeys.Shift));

            InitializeComponent();

            _viewModel = new DeviceViewModel();
            this.DataContext = _viewModel;

            // DeviceRemoved is subscribed after Init, and the current high-contrast state is
            // applied once before listening for changes, so the grid has resources from the start.
            _viewModel.Init();

            _viewModel.DeviceRemoved += new System.EventHandler<DeviceLibraryEventArgs>(OnDeviceRemoved);
            UpdateHighContrast();
            _highContrastDetector.HighContrastStatusChanged += new System.EventHandler<HighContrastEventArgs>(HighContrastChanged);
        }

        void HighContrastChanged(object sender, HighContrastEventArgs e)
        {
            UpdateHighContrast();
        }

        private void UpdateHighContrast()
        {
            ResourceDictionary rd = new ResourceDictionary();

            // Each status loads its own resource file, and any other status leaves the new
            // dictionary empty; assigning it replaces the grid's previous dictionary.
            switch (_highContrastDetector.Status)
            {
                case HIGH_CONTRAST_STATUS.NONE:
                    rd.Source = new System.Uri(@"View\Resources\ReadingViewResourcesNormal.xaml", System.UriKind.Relative);
                    break;
                case HIGH_CONTRAST_STATUS.BLACK:
                    rd.Source = new System.Uri(@"View\Resources\ReadingViewResourcesHCBlack.xaml", System.UriKind.Relative);
                    break;
                case HIGH_CONTRAST_STATUS.WHITE:
                    rd.Source = new System.Uri(@"View\Resources\ReadingViewResourcesHCWhite.xaml", System.UriKind.Relative);
                    break;
            }

            gridDeviceOptions.Resources = rd;
        }

        private void listBoxDevices_GotFocus(object sender, RoutedEventArgs e)
        {
            // Focusing the list with nothing selected picks the first device, and the bookshelf
            // selection is cleared so that only one list shows a selection.
            if (listBoxDevices.SelectedIndex == -1)
                listBoxDevices.SelectedIndex = 0;

            MainWindow.Instance.listBoxBookshelves.SelectedIndex = -1;
            MainWindow.Instance.comboBoxSort.SelectedIndex = 4;
        }

        private void listBoxDevices_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.listBoxDevices.SelectedItem != null)
            {
                System.IntPtr libHandle = (this.listBoxDevices.SelectedItem as DeviceVO).LibHandle;

                DeviceLibraryVO devLibVO = MainDataProxy.Instance.ApplicationVO.FindDeviceLibrary(libHandle);

                // The first selection of a library calls SetCurrentLibrary and records it;
                // selecting it again calls SelectDeviceLibrary.
                if (this.deviceList.Contains(devLibVO))
                {
                    MainDataProxy.Instance.SelectDeviceLibrary(devLibVO);
                }
                else
                {
                    MainDataProxy.Instance.SetCurrentLibrary(devLibVO);
                    this.deviceList.Add(devLibVO);
                }
            }
        }

        void OnDeviceRemoved(object sender, DeviceLibraryEventArgs e)
        {
            bool bIsEnabled = true;
            // Removing the library first means a reconnected device goes through SetCurrentLibrary
            // again.
            this.deviceList.Remove(e.DeviceLibrary);

            if (this.listBoxDevices.SelectedItem != null)
            {
                System.IntPtr libHandle = (this.listBoxDevices.SelectedItem as DeviceVO).LibHandle;

                // Only when the removed library belongs to the selected device is the reading view
                // asked to close and focus moved to the bookshelf list.
                if (libHandle == e.DeviceLibrary.Handle)
                {
                    if (MainWindow.Instance.ReadingView != null)
                        MainWindow.Instance.ReadingView.requestToClose();

                    // Check if MainWindow is enabled
                    if (!MainWindow.Instance.IsEnabled)
                    {
                        bIsEnabled = false;
                        MainWindow.Instance.IsEnabled = true; // enable main window
                    }
                    // Elements in a disabled window cannot take keyboard focus, so the window is
                    // enabled just long enough for Focus to work and then disabled again.
                    MainWindow.Instance.listBoxBookshelves.Focus();
                    if (!bIsEnabled)
                    {
                        MainWindow.Instance.IsEnabled = false; // disable MainWindow again
                        if (MainWindow.Instance.ViewModel.copyWorkflow != null && MainWindow.Instance.ViewModel.copyWorkflow.CurrentCopyDialog != null)
                        {
                            // Turning Topmost on and then off brings the copy dialog back in front
                            // of the main window without leaving it always on top.
                            MainWindow.Instance.ViewModel.copyWorkflow.CurrentCopyDialog.Topmost = true;
                            MainWindow.Instance.ViewModel.copyWorkflow.CurrentCopyDialog.Topmost = false;
                        }
                    }
                }
            }
        }

        private void AuthorizeDevice_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Authorize is offered only for a selected device with no activations, while erase and
            // info require at least one, so the two groups are never enabled together.
            e.CanExecute = (this.listBoxDevices.SelectedItem != null && 
                !DeviceActivationManager.Instance.HasDeviceActivations((this.listBoxDevices.SelectedItem as DeviceVO).DeviceHandle));
        }

        private void AuthorizeDevice_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            DeviceActivationManager.Instance.StartDeviceActivations((this.listBoxDevices.SelectedItem as DeviceVO).DeviceHandle);
        }

        private void EraseDeviceAuth_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (this.listBoxDevices.SelectedItem != null &&
                DeviceActivationManager.Instance.HasDeviceActivations((this.listBoxDevices.SelectedItem as DeviceVO).DeviceHandle));
        }

        private void EraseDeviceAuth_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            DeviceActivationManager.Instance.DeactivateDevice((this.listBoxDevices.SelectedItem as DeviceVO).DeviceHandle);
        }

        private void DeviceAuthInfo_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (this.listBoxDevices.SelectedItem != null &&
                DeviceActivationManager.Instance.HasDeviceActivations((this.listBoxDevices.SelectedItem as DeviceVO).DeviceHandle));
        }

        private void DeviceAuthInfo_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            DeviceActivationManager.Instance.ShowDeviceActivationInfo((this.listBoxDevices.SelectedItem as DeviceVO).DeviceHandle);
        }

    }
}
