/*
 * Hosts the steps of the device activation dialog. CurrentDialog holds the active
 * IDeviceActivationDialog, and the button visibility and text properties are read from it each
 * time a binding asks. Assigning a new step moves the UIStatusChanged subscription and notifies
 * all six button-related properties, and a step can raise UIStatusChanged to trigger the same
 * refresh.
 */
using DE.Model.Activation;
using DE.View.Activation;
using System;
using System.Windows;
namespace DE.ViewModel
{
    public class DeviceActivationDialogViewModel : ViewModelBase
    {

         /// <summary>
         /// Null until first assigned, so CurrentDialog must be set before the button getters are
         /// read.
         /// </summary>
         IDeviceActivationDialog _currentDialog = null;

        #region 构造方法

        public DeviceActivationDialogViewModel()
        {

        }

        #endregion

     

        public IDeviceActivationDialog CurrentDialog
        {
            get { return _currentDialog; }
            set
            {
                // Skipping the same instance avoids subscribing the handler twice.
                if (_currentDialog == value)
                    return;

                // Assigning null changes nothing; the previous step stays current and subscribed.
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
            UpdateButtonsStatus();
        }

        /// <summary>
        /// 刷新界面按钮状态
        /// </summary>
        private void UpdateButtonsStatus()
        {
            // Unlike the copy dialog, this also notifies GoBackButtonVisibility and
            // GoBackButtonText. A new computed property must be added here for it to refresh.
            OnPropertyChanged("NextButtonVisibility");
            OnPropertyChanged("CancelButtonVisibility");
            OnPropertyChanged("GoBackButtonVisibility");
            OnPropertyChanged("NextButtonText");
            OnPropertyChanged("GoBackButtonText");
            OnPropertyChanged("AutomationName");
        }

        #endregion

        #region Button Properties

        public Visibility NextButtonVisibility
        {
            get
            {
                if(CurrentDialog.CanNext())
                {
                    return Visibility.Visible;
                }else
                {
                    // Hidden rather than Collapsed, so the remaining buttons keep their positions.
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

        public Visibility GoBackButtonVisibility
        {
            get
            {
                // DeviceComputerActivationSuccDialog, for example, returns false here, so its Back
                // button is hidden.
                if (CurrentDialog.CanGoBack())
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
                return CurrentDialog.NextButtonText();
            }
        }

        /// <summary>
        /// 返回button的文本
        /// </summary>
        public string GoBackButtonText
        {
            get
            {
                // Returned even when the Back button is hidden.
                return CurrentDialog.GoBackButtonText();
            }
        }

        public string AutomationName
        {
            get { return CurrentDialog.AutomationText(); }
        }

        #endregion
    }
}
