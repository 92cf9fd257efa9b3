using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Diagnostics;
using DE.Model.VO;
using DE.Model.Utils;
using DE.Model;
using DE.Model.Events;
using DE.ViewModel;
using DE.View.Events;
using DE.LocalResources;

namespace DE.View
{
    /// <summary>
    /// Interaction logic for ItemInfoView.xaml
    /// </summary>
    public partial class ItemInfoView : Window
    {
        #region Events
        public event EventHandler<ItemInfoViewCloseEventArgs> ClosedToReadBook;
        #endregion // Events

        #region Properties

        private ItemInfoViewModel _viewModel;
        private HighContrastDetector _highContrastDetector = HighContrastDetector.Instance;
        private bool isBookOpen = false;
        #endregion // Properties

        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="book">the book to show info on</param>
        public ItemInfoView(BookRecordVO book, bool isBookOpen, bool isBorrowed)
        {
            InitializeComponent();

            // assign datacontext
            _viewModel = new ItemInfoViewModel(book);
            DataContext = _viewModel;

            this.isBookOpen = isBookOpen;

            // Read is hidden when the book is already open or its permissions cannot be read.
            if (isBookOpen || _viewModel.IsPermissionError)
            {
                hideReadBtn();
            }

           // For a missing file, Hidden keeps the Location button's space, and the Relocate grid
           // takes its place.
           if (book.Status.Exist == Model.Utils.BOOK_STATUS_EXIST.MISSING)
           {
               hideReadBtn();
               LocationBtn.IsEnabled = false;
               LocationBtn.Visibility = Visibility.Hidden;
               BookMissingGrid.Visibility = Visibility.Visible;

               // Fixes the row at MediumGrid's declared 60 instead of Auto. The permission row
               // collapses to 0 because the bottom grid is not shown.
               MediumGridRow.Height = new GridLength(MediumGrid.Height);
               PermissionGridRow.Height = new GridLength(0);
               BottomGrid.Visibility = Visibility.Collapsed;
           }

            // Exactly one of the two permission grids stays visible.
            if (_viewModel.IsPermissionError)
            {
                PermissionDetailGrid.Visibility = Visibility.Collapsed;
            }
            else
            {
                PermissionErrorGrid.Visibility = Visibility.Collapsed;
            }


            // Resources are loaded once before subscribing, so the window opens in the current
            // theme. Window_Closed removes the subscription.
            UpdateHighContrast();
            _highContrastDetector.HighContrastStatusChanged += new EventHandler<HighContrastEventArgs>(HighContrastChanged);
            // Return is offered only for a borrowed book that is not open. Hidden keeps the
            // button's space in the column.
            if (isBorrowed && !isBookOpen)
                returnBtn.Visibility = Visibility.Visible;
            else
                returnBtn.Visibility = Visibility.Hidden;
        }

        private void hideReadBtn()
        {
            readBtn.IsEnabled = false;
            readBtn.Visibility = Visibility.Hidden;
        }

        #region Paint
        /// <summary>
        /// Called when the current Appliction's Highcontrast status changed.
        /// </summary>
        /// <param name="sender">Originator of the Event.</param>
        /// <param name="e">A HighContrastEventArgs that contains the event data.</param>
        private void HighContrastChanged(object sender, HighContrastEventArgs e)
        {
            UpdateHighContrast();
        }
        /// <summary>
        /// Updates the view based on the current Applciation's HighContrast status.
        /// </summary>
        private void UpdateHighContrast()
        {
            ResourceDictionary dict = new ResourceDictionary();
            // Any other status leaves the dictionary with no Source, so it is empty.
            switch (_highContrastDetector.Status)
            {
                case HIGH_CONTRAST_STATUS.NONE:
                    dict.Source = new Uri(@"View\Resources\ItemInfoViewResourcesNormal.xaml", UriKind.Relative);
                    break;
                case HIGH_CONTRAST_STATUS.BLACK:
                    dict.Source = new Uri(@"View\Resources\ItemInfoViewResourcesHCBlack.xaml", UriKind.Relative);
                    break;
                case HIGH_CONTRAST_STATUS.WHITE:
                    dict.Source = new Uri(@"View\Resources\ItemInfoViewResourcesHCWhite.xaml", UriKind.Relative);
                    break;
            }
            // This replaces the window's whole Resources rather than merging into it.
            this.Resources = dict;
        }
        #endregion // Paint

        #region Event Handlers

        /// <summary>
        /// Called when close button is pressed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void closeBtn_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Called when the Window is closed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Closed(object sender, EventArgs e)
        {
            // A new delegate over the same method compares equal, so this does unsubscribe.
            // Without it, the detector keeps calling into the closed window.
            _highContrastDetector.HighContrastStatusChanged -= new EventHandler<HighContrastEventArgs>(HighContrastChanged);
            _viewModel.CleanUp();
        }

        /// <summary>
        /// Called when the hyperlink button shwoing ebook location.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void navBtn_Click(object sender, RoutedEventArgs e)
        {
            // open file explorer and point out file location
            Process.Start("explorer.exe", "/select,\"" + locationLabel.Text.Replace("\"", string.Empty) + "\"");
        }


        /// <summary>
        /// get the folder path for the given file without the last slash
        /// external call needs to get back on forward slash
        /// </summary>
        /// <param name="filePath">file path</param>
        /// <returns></returns>
        private string getFolderPath(string filePath)
        {
            // remove file name
            char slash = '/'; // forward slash
            // With no '/' in the path this is -1, and Remove throws ArgumentOutOfRangeException.
            // Example: "a/b/c.epub" gives "a/b".
            int charLocation = filePath.LastIndexOf(slash);
            return filePath.Remove(charLocation);
        }

        /// <summary>
        /// Called when read button is clicked.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void readBtn_Click(object sender, RoutedEventArgs e)
        {
            if (!isBookOpen)
            {
                // Fire Read ebook event if in category view 
                // Read ebook is handled in MainWindow
                if (ClosedToReadBook != null)
                {
                    // The event is raised before Close, so handlers run before Window_Closed
                    // cleans up the view model.
                    ItemInfoViewCloseEventArgs args = new ItemInfoViewCloseEventArgs(_viewModel.Book);
                    ClosedToReadBook(this, args);
                }
                Close();
            }
        }

        /// <summary>
        /// Close the window on pressing escape
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                Close();
            }
        }

        /// <summary>
        /// Order the text inside the book file location label to get focused.
        /// </summary>
        /// <param name="sender">Originator of event</param>
        /// <param name="e">Event data</param>
        private void locationLabel_GotFocus(object sender, RoutedEventArgs e)
        {
            // Select all the text in the locationLabel
            locationLabel.Select(0, locationLabel.Text.Length);
        }

        private void returnBtn_Click(object sender, RoutedEventArgs e)
        {
            // Close runs Window_Closed first. With a null target, the command routes from the
            // focused element.
            Close();
            // Return borrowed book
            Commands.ReturnBorrowedItem.Execute(null, null);
        }
        #endregion // Event Handlers
    }
}
