/*
 * Backs the copy dialog, holding the current ICopyDialog step plus text and progress values for
 * binding, and raises ProgressEnd when CopyEnd is called. Assigning CurrentDialog moves the
 * UIStatusChanged subscription to the new step and re-announces the button properties, which are
 * computed from that step on every read. Those getters dereference CurrentDialog, so it has to be
 * assigned before the view reads them.
 */
using DE.View.Copy;
using System;
using System.Windows;
using System.Windows.Automation.Peers;

namespace DE.ViewModel
{
    public class CopyDialogViewModel : ViewModelBase
    {
        /// <summary>
        /// Null until the first assignment; assigning null later is ignored.
        /// </summary>
        ICopyDialog _currentDialog = null;
        private string _progressContent;
        private double _progressValue;
        private string _copytoDesc;
        private string _copytoTitle;
        private string _copytoProp;
        private string _copyErrorDesp;

        public event EventHandler ProgressEnd;
        public void CopyEnd()
        {
            // With no subscribers nothing happens; otherwise the event is raised with this view
            // model as sender and null arguments.
            if (ProgressEnd != null)
            {
                ProgressEnd(this, null);
            }
        }
        #region 属性
        public string ProgressContent
        {
            get { return _progressContent; }
            // These setters notify on every assignment, even when the value is unchanged.
            set
            {
                _progressContent = value;
                OnPropertyChanged("ProgressContent");
            }
        }

        public string CopytoDesc
        {
            get { return _copytoDesc; }
            set
            {
                _copytoDesc = value;
                OnPropertyChanged("CopytoDesc");
            }
        }

        public string CopytoTitle
        {
            get { return _copytoTitle; }
            set
            {
                _copytoTitle = value;
                OnPropertyChanged("CopytoTitle");
            }
        }

        public string CopytoProp
        {
            get { return _copytoProp; }
            set
            {
                _copytoProp = value;
                OnPropertyChanged("CopytoProp");
            }
        }

        public string CopyErrorDesp
        {
            get { return _copyErrorDesp; }
            set
            {
                _copyErrorDesp = value;
                OnPropertyChanged("CopyErrorDesp");
            }
        }

        public double ProgressValue
        {
            get { return _progressValue; }
            set
            {
                _progressValue = value;
                OnPropertyChanged("ProgressValue");
            }
        }

        #endregion

        #region 构造方法

        public CopyDialogViewModel()
        {

        }

        #endregion



        public ICopyDialog CurrentDialog
        {
            get { return _currentDialog; }
            set
            {
                // Returning on the same instance keeps the handler from being attached twice.
                if (_currentDialog == value)
                    return;

                // The old step is unsubscribed only when a non-null step replaces it; assigning
                // null keeps the old step current and still subscribed.
                if (_currentDialog != null && value != null)
                {
                    _currentDialog.UIStatusChanged -= onUIStatusChanged;
                }

                if (value != null)
                {
                    _currentDialog = value;
                    _currentDialog.UIStatusChanged += onUIStatusChanged;

                    //通知更新按钮状态
                    UpdateButtonsStatus();
                }
            }
        }

        #region UIStatusChanged

        /// <summary>
        /// UIStatusChanged监听
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void onUIStatusChanged(object sender, EventArgs e)
        {
            // When a step raises UIStatusChanged, every button binding re-reads its state from the
            // step.
            UpdateButtonsStatus();
        }

        /// <summary>
        /// 刷新界面按钮状态
        /// </summary>
        private void UpdateButtonsStatus()
        {
            // Each computed property must be named here, or bindings to it will not refresh when
            // the step changes.
            OnPropertyChanged("NextButtonVisibility");
            OnPropertyChanged("CancelButtonVisibility");
            OnPropertyChanged("NextButtonText");
            OnPropertyChanged("AutomationName");
        }

        #endregion

        #region Button Properties

        public Visibility NextButtonVisibility
        {
            get
            {
                // Hidden keeps the button's layout space, so the other buttons do not shift
                // between steps.
                if (CurrentDialog.CanNext())
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Hidden;
                }
            }
        }

        public Visibility CancelButtonVisibility
        {
            get
            {
                if (CurrentDialog.CanCancel())
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Hidden;
                }
            }
        }


        public string NextButtonText
        {
            get
            {
                // Read live from the step; nothing is cached here.
                return CurrentDialog.NextButtonText();
            }
        }

        public string AutomationName
        {
            get { return CurrentDialog.AutomationText(); }
        }

        #endregion
    }
}
