/*
 * Dialog for jumping to a page. The text box gets focus once the window's source is initialized,
 * and OK or Enter pass its text to GoToPageViewModel.NavigateToPageName. On success the window
 * closes; otherwise it stays open and DialogFactory reports the invalid page text.
 */
using DE.Model;
using DE.View.Dialogs;
using DE.View.Utils;
using DE.ViewModel;
using System;
using System.Windows;
using System.Windows.Controls;

namespace DE.View
{
    public partial class GoToPageWindow : Window
    {
        GoToPageViewModel _viewModel = null;
        public GoToPageWindow()
        {
            this.InitializeComponent();
            // Focus is set in SourceInitialized rather than here, after the window has a handle.
            this.SourceInitialized += new EventHandler(Window_SourceInitialized);
          
            _viewModel = new GoToPageViewModel();
            this.DataContext = _viewModel;
        }

        void Window_SourceInitialized(object sender, EventArgs e)
        {
            CurrentPageTextBox.Focus();
        }

        /// <summary>
        /// OK and Enter both go through here, so both paths validate the text the same way.
        /// </summary>
        private void Confirm()
        {
            if (_viewModel.NavigateToPageName(this.CurrentPageTextBox.Text))
            {
                Close();
            }
            else
            {
                // The window stays open, so the user can correct the page text and try again.
                DialogFactory.GoToInvalidPage(CurrentPageTextBox.Text);
            }
        }

        private void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            Confirm();
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        private void CurrentPageTextBox_PressEnter(object sender, EventArgs e)
        {
            Confirm();
        }
    }
}
