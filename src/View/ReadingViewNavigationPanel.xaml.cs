/*
 * Hosts the reading view's page navigation: previous and next buttons, a slider whose large steps
 * page by screen, and a page-name box that jumps on Enter. Every action is forwarded to a
 * ReadingViewNavigatationPanelViewModel created in the constructor and set as DataContext. Init
 * must be called separately to load that view model's data. The look follows the shared
 * HighContrastDetector: each change reloads the control's resource dictionary and reassigns the
 * button images, which are swapped between the buttons when the book reads right to left. Dispose
 * detaches from the detector.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DE.Model;
using DE.Model.Events;
using DE.Model.Resources;
using DE.Model.Utils;
using DE.ViewModel;
using DE.View.Dialogs;

namespace DE.View
{
    /// <summary>
    /// ReadingViewNavigationPanel.xaml 的交互逻辑
    /// </summary>
    public partial class ReadingViewNavigationPanel : UserControl, IDisposable
    {
		private HighContrastDetector _highContrastDetector = HighContrastDetector.Instance;


        ReadingViewNavigatationPanelViewModel _viewModel;
        public ReadingViewNavigationPanel()
        {
            InitializeComponent();

            // _viewModel has to exist before UpdateHighContrast runs, because that method reads
            // its ReaderVO.
            _viewModel = new ReadingViewNavigatationPanelViewModel();
            DataContext = _viewModel;

			_highContrastDetector.HighContrastStatusChanged += HighContrastChanged;
			UpdateHighContrast();

            // For right-to-left books the slider grid is mirrored and NextBtn comes first in tab
            // order.
            if(this._viewModel.ReaderVO.PageDirection == PAGE_DIRECTION.PPD_RTL)
            {
                this.GridNavSlider.FlowDirection = FlowDirection.RightToLeft;

                this.NextBtn.TabIndex = 0;
                this.PrevBtn.TabIndex = 1;
            }
        }

		#region public method

		/// <summary>
		/// The constructor does not load the view model's data and leaves this step to the caller.
		/// </summary>
		public void Init()
		{
			_viewModel.InitData();
		}

		public void Dispose()
		{
			// The detector is a singleton, so without this call its event keeps a reference to the
			// panel.
			_highContrastDetector.HighContrastStatusChanged -= HighContrastChanged;
		}

        /// <summary>
        /// The buttons and slider both route through PrevScreen and NextScreen, and callers outside
        /// the panel can page the same way.
        /// </summary>
        public void PrevScreen()
        {
            _viewModel.PrevScreen();
        }

        public void NextScreen()
        {
            _viewModel.NextScreen();
        }

        #endregion

        #region model event handler

		private void HighContrastChanged(object sender, HighContrastEventArgs e)
		{
			UpdateHighContrast();
		}
        #endregion

        #region HighContrast
        private void UpdateHighContrast()
        {
            // A fresh dictionary replaces the whole Resources collection, so resources set on this
            // control elsewhere are dropped. The black and white high-contrast themes share one
            // file.
            var dictionary = new ResourceDictionary();
            switch (HighContrastDetector.Instance.Status)
            {
                case HIGH_CONTRAST_STATUS.NONE:
                    dictionary.Source = new Uri("View\\Resources\\ReadingViewNavigationPanelNormal.xaml", UriKind.Relative);
                    break;
                case HIGH_CONTRAST_STATUS.BLACK:
                case HIGH_CONTRAST_STATUS.WHITE:
                    dictionary.Source = new Uri("View\\Resources\\ReadingViewNavigationPanelHC.xaml", UriKind.Relative);
                    break;
            }
            Resources = dictionary;
            switch (HighContrastDetector.Instance.Status)
            {
                case HIGH_CONTRAST_STATUS.NONE:
                    // In right-to-left books the arrow images are swapped: NextBtn wears the Prev
                    // set and PrevBtn wears the Next set.
                    if (_viewModel.ReaderVO.PageDirection == PAGE_DIRECTION.PPD_RTL)
                    {
                        NextBtn.BackgroundNormal = DEResources.PrevBtn_Normal;
                        NextBtn.BackgroundOver = DEResources.PrevBtn_Over;
                        NextBtn.BackgroundPress = DEResources.PrevBtn_Press;
                        NextBtn.BackgroundDisable = DEResources.PrevBtn_Disable;

                        PrevBtn.BackgroundNormal = DEResources.NextBtn_Normal;
                        PrevBtn.BackgroundOver = DEResources.NextBtn_Over;
                        PrevBtn.BackgroundPress = DEResources.NextBtn_Press;
                        PrevBtn.BackgroundDisable = DEResources.NextBtn_Disable;
                    }
                    else
                    {
                        PrevBtn.BackgroundNormal = DEResources.PrevBtn_Normal;
                        PrevBtn.BackgroundOver = DEResources.PrevBtn_Over;
                        PrevBtn.BackgroundPress = DEResources.PrevBtn_Press;
                        PrevBtn.BackgroundDisable = DEResources.PrevBtn_Disable;

                        NextBtn.BackgroundNormal = DEResources.NextBtn_Normal;
                        NextBtn.BackgroundOver = DEResources.NextBtn_Over;
                        NextBtn.BackgroundPress = DEResources.NextBtn_Press;
                        NextBtn.BackgroundDisable = DEResources.NextBtn_Disable;
                    }
                    break;
                case HIGH_CONTRAST_STATUS.BLACK:
                    if (_viewModel.ReaderVO.PageDirection == PAGE_DIRECTION.PPD_RTL)
                    {
                        NextBtn.BackgroundNormal = DEResources.PrevBtn_HC_Black;
                        // High-contrast themes supply only a normal image, so the hover, press and
                        // disabled images are cleared.
                        NextBtn.BackgroundOver = null;
                        NextBtn.BackgroundPress = null;
                        NextBtn.BackgroundDisable = null;

                        PrevBtn.BackgroundNormal = DEResources.NextBtn_HC_Black;
                        PrevBtn.BackgroundOver = null;
                        PrevBtn.BackgroundPress = null;
                        PrevBtn.BackgroundDisable = null;
                    }
                    else
                    {
                        PrevBtn.BackgroundNormal = DEResources.PrevBtn_HC_Black;
                        PrevBtn.BackgroundOver = null;
                        PrevBtn.BackgroundPress = null;
                        PrevBtn.BackgroundDisable = null;

                        NextBtn.BackgroundNormal = DEResources.NextBtn_HC_Black;
                        NextBtn.BackgroundOver = null;
                        NextBtn.BackgroundPress = null;
                        NextBtn.BackgroundDisable = null;
                    }
                    break;
                case HIGH_CONTRAST_STATUS.WHITE:
                    if (_viewModel.ReaderVO.PageDirection == PAGE_DIRECTION.PPD_RTL)
                    {
                        NextBtn.BackgroundNormal = DEResources.PrevBtn_HC_White;
                        NextBtn.BackgroundOver = null;
                        NextBtn.BackgroundPress = null;
                        NextBtn.BackgroundDisable = null;

                        PrevBtn.BackgroundNormal = DEResources.NextBtn_HC_White;
                        PrevBtn.BackgroundOver = null;
                        PrevBtn.BackgroundPress = null;
                        PrevBtn.BackgroundDisable = null;
                    }
                    else
                    {
                        PrevBtn.BackgroundNormal = DEResources.PrevBtn_HC_White;
                        PrevBtn.BackgroundOver = null;
                        PrevBtn.BackgroundPress = null;
                        PrevBtn.BackgroundDisable = null;

                        NextBtn.BackgroundNormal = DEResources.NextBtn_HC_White;
                        NextBtn.BackgroundOver = null;
                        NextBtn.BackgroundPress = null;
                        NextBtn.BackgroundDisable = null;
                    }
                    break;
            }
        }
        #endregion

        #region UI event handler
        /// <summary>
        /// Large-change steps on the slider page one screen back or forward through the view model.
        /// </summary>
        private void Slider_OnDecreaseLarged(object sender, EventArgs e)
        {
            this.PrevScreen();
        }

        private void Slider_OnIncreaseLarged(object sender, EventArgs e)
        {
            this.NextScreen();
        }
        private void PrevBtn_Click(object sender, RoutedEventArgs e)
        {
            this.PrevScreen();
        }

        private void NextBtn_Click(object sender, RoutedEventArgs e)
        {
            this.NextScreen();
        }

        private void CurrentPageTextBox_PressEnter(object sender, EventArgs e)
        {
            // NavigateToPageName reports whether the typed name matched a page. On success, focus
            // moves to the content area; otherwise a dialog shows the text that was entered.
            if (_viewModel.NavigateToPageName(this.CurrentPageTextBox.Text))
            {
                Commands.SetFocusToContentArea.Execute(null, null);
            }
            else
            {
                DialogFactory.GoToInvalidPage(this.CurrentPageTextBox.Text);
            }
        }
        #endregion
    }
}
