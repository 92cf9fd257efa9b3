/*
 * Drives the reading view's navigation panel: a slider over fractional page positions,
 * previous/next-screen buttons and the page labels inherited from GoToPageViewModel. InitData
 * subscribes to ReaderVO, after which PageName, PagePosition and ScreenPosition changes update the
 * labels, the slider and the at-beginning/at-end flags. SetSliderPosition only updates the UI,
 * while the public SliderPosition setter also navigates the reader. A flag set before a screen
 * step lets the next position update snap the slider to 0 or to SliderMaximum at either end of the
 * document.
 */
using System;
using DE.Model.VO;
using DE.Model;
using DE.Model.Utils;

namespace DE.ViewModel
{
    internal class ReadingViewNavigatationPanelViewModel : GoToPageViewModel
    {
        public ReadingViewNavigatationPanelViewModel() { }

        /// <summary>
        /// Starts at -1 so the first SetSliderPosition, even to 0, always raises notifications.
        /// </summary>
        private double _sliderPosition = -1;
        private double _thumbSize = 1;

        /// <summary>
        /// At the end, it moves the slider to SliderMaximum through the public setter, which also
        /// navigates there. Otherwise it marks the next position update for end snapping and steps
        /// forward one screen.
        /// </summary>
        public void NextScreen()
        {
            if (ReaderVO.IsAtEnd)
            {
               
                if (_sliderPosition != SliderMaximum)
                {
                    //for reason that doc end location (screenEnd, pageEnd) does not equal
                    //SliderMaximum = PageCount - 0.001
                    SliderPosition = SliderMaximum;
                }
            }
            else
            {
                IsNeedSliderPositionAdjustment = true;
                _readerDataProxy.NextScreen();
            }
        }

        public void PrevScreen()
        {
            if (ReaderVO.IsAtBeginning)
            {
                // Only the slider is reset here; no navigation is issued.
                SetSliderPosition(0);
            }
            else
            {
                IsNeedSliderPositionAdjustment = true;
                _readerDataProxy.PrevScreen();
            }
        }

        public void InitData()
        {
            ReaderVO.PropertyChanged += ReaderVO_OnPropertyChanged;
            UpdateSliderPosition();
            OnPropertyChanged("CurrentPageTextBoxValue");
        }

        private void NavigateToPagePosition(double position)
        {
            _readerDataProxy.NavigateToPagePosition(position);
        }

        private void UpdateUI()
        {
            IsNotAtBeginning = !ReaderVO.IsAtBeginning;
            IsNotAtEnd = !ReaderVO.IsAtEnd;

            // The thumb shrinks to 0 only when the reader is at both the beginning and the end,
            // that is, when the whole document is on one screen.
            ThumbSize =  (IsNotAtBeginning || IsNotAtEnd) ? 1d : 0d;
        }

        private void UpdatePageName()
        {
            OnPropertyChanged("CurrentPageTextBoxValue");
            OnPropertyChanged("PageCountTextBoxValue");
        }

        private bool IsNeedSliderPositionAdjustment = false;
        /// <summary>
        /// Mirrors the reader position without navigating. The snap after a screen step covers the
        /// case where the reported position doesn't reach 0 or SliderMaximum.
        /// </summary>
        private void UpdateSliderPosition()
        {
            SetSliderPosition(ReaderVO.PagePosition);
            UpdateUI();
            //if is the last page we are not at the end! Adjust it when close to end.
            if (IsNeedSliderPositionAdjustment)
            {
                IsNeedSliderPositionAdjustment = false;
                // The flag is cleared before snapping, so only the first position update after a
                // screen step is adjusted.
                if (ReaderVO.IsAtBeginning)
                {
                    SetSliderPosition(0);
                }
                else if (ReaderVO.IsAtEnd)
                {
                    SliderPosition = SliderMaximum;
                }
            }
        }

        private void ReaderVO_OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "PageName":
                    UpdatePageName();
                    break;

                case "PagePosition":
                    UpdateSliderPosition();
                    break;

                case "ScreenPosition":
                    UpdateUI();
                    break;
            }
        }

        /// <summary>
        /// Returns early on an unchanged value, so repeated updates raise no notifications. The
        /// page-count label is notified too, because its text depends on the position.
        /// </summary>
        private void SetSliderPosition(double value)
        {
            if (_sliderPosition == value)
            {
                return;
            }

            _sliderPosition = value;
            OnPropertyChanged("SliderPosition");
            OnPropertyChanged("PageCountTextBoxValue");
        }

        private bool _isNotAtBegining = false;
        private bool _isNotAtEnd = false;

        public double SliderPosition
        {
            get
            {
                return _sliderPosition;
            }
            // A user drag sets the slider and navigates the reader there. The resulting
            // PagePosition change then comes back through SetSliderPosition.
            set
            {
                SetSliderPosition(value);
                NavigateToPagePosition(_sliderPosition);
            }

        }

        public double SliderMaximum
        {
            get
            {
                // Kept just below PageCount, so the slider's top maps inside the last page. For
                // example, 10 pages give a maximum of 9.999.
                return ReaderVO.PageCount - 0.001;
            }
        }

        public bool IsNotAtBeginning
        {
            get
            {
                return _isNotAtBegining;
            }

            set
            {
                if (_isNotAtBegining == value)
                {
                    return;
                }

                _isNotAtBegining = value;
                OnPropertyChanged("IsNotAtBeginning");
            }
        }
        
        public bool IsNotAtEnd
        {
            get
            {
                return _isNotAtEnd;
            }

            set
            {
                if (_isNotAtEnd == value)
                {
                    return;
                }
                _isNotAtEnd = value;
                OnPropertyChanged("IsNotAtEnd");
            }
        }

        #region Pdf navigation related properties

        public bool NavTextFocusable
        {
            get
            {
                return true; // both pdf and epub can set current page value
            }
        }

        public bool NavBtnFocusable
        {
            get
            {
                // The previous/next buttons take focus only for EPUB books.
                return _readerDataProxy.ReaderVO.CurrentBook.Type == RECORD_TYPE.EPUB;
            }
        }

        public double ThumbSize
        {
            get
            {
                return _thumbSize;
            }
            set
            {
                if (_thumbSize == value) return;
                _thumbSize = value;
                OnPropertyChanged("ThumbSize");
            }
        }

        #endregion
    }
}
