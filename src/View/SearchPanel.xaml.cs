/*
 * Provides the in-book search bar. The constructor creates a SearchPanelViewModel as the data
 * context, applies the high-contrast button images, and hooks the alert popup's focus and key
 * events. Search passes the direction to the view model and turns the returned status into showing
 * or hiding the alert. Search returns true only for a match. Enter in the text box and both
 * buttons run the SearchForward and SearchBackward commands. For right-to-left books, the forward
 * and backward arrow images are swapped and the button order is changed. Dispose disposes the view
 * model and detaches the popup handlers.
 */
using System;
using System.Windows.Media;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DE.Model;
using DE.Model.Events;
using DE.Model.Resources;
using DE.Model.Utils;
using DE.View.Utils;
using DE.ViewModel;

namespace DE.View
{
    /// <summary>
    /// SearchPanel.xaml 的交互逻辑
    /// </summary>
    public partial class SearchPanel : System.Windows.Controls.UserControl, System.IDisposable
    {
        /// <summary>
        /// Created and owned by this control, and disposed in Dispose.
        /// </summary>
        private SearchPanelViewModel _viewModel;

        public SearchPanel()
        {
            this.InitializeComponent();
            _viewModel = new SearchPanelViewModel();
            this.DataContext = _viewModel;
            // Must run after _viewModel is assigned, because UpdateHighContrast reads the page
            // direction from it.
            UpdateHighContrast();

            //Alert popup
            PopUpSearchAlert.LostFocus += this.PopUpSearchAlert_OnLostFocus;
            // The alert is hidden when the popup loses focus or when Enter is pressed on it.
            PopUpSearchAlert.KeyDown += this.PopUpSearchAlert_OnKeyDown;
            //rtl support
            if (_viewModel.ReaderVO.PageDirection == Model.Utils.PAGE_DIRECTION.PPD_RTL )
            {
                // For right-to-left books, the button group's flow is reversed and the forward
                // button is put first in tab order.
                SPSearchButton.FlowDirection = FlowDirection.RightToLeft;

              SearchForwardBtn.TabIndex = 0;
              SearchBackwardBtn.TabIndex = 1;
            }

        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            // Re-applying the images on every render picks up a high-contrast status that changed
            // since the last draw.
            UpdateHighContrast();
        }

        public void Dispose()
        {
            _viewModel.Dispose();

            PopUpSearchAlert.LostFocus -= this.PopUpSearchAlert_OnLostFocus;
            PopUpSearchAlert.KeyDown -= this.PopUpSearchAlert_OnKeyDown;
        }

        public void FocusSearch()
        {
            SearchTextBox.Focus();
        }

        /// <summary>
        /// return whether to shift focus to the reading content.
        /// </summary>
        /// <param name="isForward"></param>
        /// <returns></returns>
        public bool Search(bool isForward)
        {
            // Status 1 means a boundary was hit, 2 means nothing was found and -1 means a match.
            // Any other value returns false and leaves the alert as it is.
            int returnStatus = _viewModel.Search(isForward);

            if (returnStatus == 1)//hit searching boundary
            {
                // Both the boundary status and the not-found status show the same popup. Only the
                // view model's state differs between them.
                ShowPopUpAlert();

                return false;
            }
            else if (returnStatus == 2)//can't find
            {
                ShowPopUpAlert();

                return false;
            }
            else if (returnStatus == -1)//match found
            {
                //clear  possible alert.
                HidePopUpAlert();

                // Only a found match gives true, and the caller takes true as moving focus to
                // the reading content.
                return true;
            }
          
            return false;
        }
      
        private void ShowPopUpAlert()
        {           
            // The popup can take focus only while an alert is shown. HidePopUpAlert makes it
            // unfocusable again.
            PopUpSearchAlert.Focusable = true;
            PopUpSearchAlert.Focus();
        }
        private void HidePopUpAlert()
        {
            // The view model hides the alert content, and the popup is then taken out of focus.
            _viewModel.HideAlert();
            PopUpSearchAlert.Focusable = false;
        }
        private void PopUpSearchAlert_OnLostFocus(object sender, RoutedEventArgs e)
        {
            HidePopUpAlert();
        }
        private void PopUpSearchAlert_OnKeyDown(object sender, KeyEventArgs e)
        {
            // Enter dismisses the alert and returns focus to the text box, so the query can be
            // edited at once.
            if (e.Key == Key.Return)
            {
                HidePopUpAlert();
                SearchTextBox.Focus();
            }
        }
        private void SearchTextBox_OnPressEnter(object sender, EventArgs e)
        {
            // Enter in the text box runs the same command as the forward button.
            Commands.SearchForward.Execute(null, null);
        }
        private void SearchForwardBtn_Click(object sender, RoutedEventArgs e)
        {
            Commands.SearchForward.Execute(null, null);
        }

        private void SearchBackwardBtn_Click(object sender, RoutedEventArgs e)
        {
            Commands.SearchBackward.Execute(null, null);
        }

        private void UpdateHighContrast()
        {
            // In right-to-left books, each button gets the other direction's images. For example,
            // the forward button shows the SearchBackwardBtn images. High-contrast modes set only
            // the normal image and null the hover, press and disabled images. A status not listed
            // in the switch leaves the images unchanged.
            switch (HighContrastDetector.Instance.Status)
            {
                case HIGH_CONTRAST_STATUS.NONE:
                    if (_viewModel.ReaderVO.PageDirection == PAGE_DIRECTION.PPD_RTL)
                    {
                        this.SearchForwardBtn.BackgroundNormal = DEResources.SearchBackwardBtn_Normal;
                        this.SearchForwardBtn.BackgroundOver = DEResources.SearchBackwardBtn_Over;
                        this.SearchForwardBtn.BackgroundPress = DEResources.SearchBackwardBtn_Press;
                        this.SearchForwardBtn.BackgroundDisable = DEResources.SearchBackwardBtn_Disable;

                        this.SearchBackwardBtn.BackgroundNormal = DEResources.SearchForwardBtn_Normal;
                        this.SearchBackwardBtn.BackgroundOver = DEResources.SearchForwardBtn_Over;
                        this.SearchBackwardBtn.BackgroundPress = DEResources.SearchForwardBtn_Press;
                        this.SearchBackwardBtn.BackgroundDisable = DEResources.SearchForwardBtn_Disable;
                    }
                    else
                    {
                        this.SearchBackwardBtn.BackgroundNormal = DEResources.SearchBackwardBtn_Normal;
                        this.SearchBackwardBtn.BackgroundOver = DEResources.SearchBackwardBtn_Over;
                        this.SearchBackwardBtn.BackgroundPress = DEResources.SearchBackwardBtn_Press;
                        this.SearchBackwardBtn.BackgroundDisable = DEResources.SearchBackwardBtn_Disable;

                        this.SearchForwardBtn.BackgroundNormal = DEResources.SearchForwardBtn_Normal;
                        this.SearchForwardBtn.BackgroundOver = DEResources.SearchForwardBtn_Over;
                        this.SearchForwardBtn.BackgroundPress = DEResources.SearchForwardBtn_Press;
                        this.SearchForwardBtn.BackgroundDisable = DEResources.SearchForwardBtn_Disable;
                    }
                    break;
                case HIGH_CONTRAST_STATUS.BLACK:
                    if (_viewModel.ReaderVO.PageDirection == PAGE_DIRECTION.PPD_RTL)
                    {
                        this.SearchForwardBtn.BackgroundNormal = DEResources.SearchBackwardBtn_HC_Black;
                        this.SearchForwardBtn.BackgroundOver = null;
                        this.SearchForwardBtn.BackgroundPress = null;
                        this.SearchForwardBtn.BackgroundDisable = null;

                        this.SearchBackwardBtn.BackgroundNormal = DEResources.SearchForwardBtn_HC_Black;
                        this.SearchBackwardBtn.BackgroundOver = null;
                        this.SearchBackwardBtn.BackgroundPress = null;
                        this.SearchBackwardBtn.BackgroundDisable = null;
                    }
                    else
                    {
                        this.SearchBackwardBtn.BackgroundNormal = DEResources.SearchBackwardBtn_HC_Black;
                        this.SearchBackwardBtn.BackgroundOver = null;
                        this.SearchBackwardBtn.BackgroundPress = null;
                        this.SearchBackwardBtn.BackgroundDisable = null;

                        this.SearchForwardBtn.BackgroundNormal = DEResources.SearchForwardBtn_HC_Black;
                        this.SearchForwardBtn.BackgroundOver = null;
                        this.SearchForwardBtn.BackgroundPress = null;
                        this.SearchForwardBtn.BackgroundDisable = null;
                    }
                    break;
                case HIGH_CONTRAST_STATUS.WHITE:
                    if (_viewModel.ReaderVO.PageDirection == PAGE_DIRECTION.PPD_RTL)
                    {
                        this.SearchForwardBtn.BackgroundNormal = DEResources.SearchBackwardBtn_HC_White;
                        this.SearchForwardBtn.BackgroundOver = null;
                        this.SearchForwardBtn.BackgroundPress = null;
                        this.SearchForwardBtn.BackgroundDisable = null;

                        this.SearchBackwardBtn.BackgroundNormal = DEResources.SearchForwardBtn_HC_White;
                        this.SearchBackwardBtn.BackgroundOver = null;
                        this.SearchBackwardBtn.BackgroundPress = null;
                        this.SearchBackwardBtn.BackgroundDisable = null;
                    }
                    else
                    {
                        this.SearchBackwardBtn.BackgroundNormal = DEResources.SearchBackwardBtn_HC_White;
                        this.SearchBackwardBtn.BackgroundOver = null;
                        this.SearchBackwardBtn.BackgroundPress = null;
                        this.SearchBackwardBtn.BackgroundDisable = null;

                        this.SearchForwardBtn.BackgroundNormal = DEResources.SearchForwardBtn_HC_White;
                        this.SearchForwardBtn.BackgroundOver = null;
                        this.SearchForwardBtn.BackgroundPress = null;
                        this.SearchForwardBtn.BackgroundDisable = null;
                    }
                    break;
            }
            
        }

    }
}
