using DE.Model.Activation;
using System;

namespace DE.View.Activation
{
    /// <summary>
    /// define the function of ACT dialog.
    /// </summary>
    public interface IDeviceActivationDialog
    {

        /// <summary>
        /// raise when the status of UI changed like the button caption changed.
        /// </summary>
        event EventHandler UIStatusChanged;

        /// <summary>
        /// response for click "Next" button.
        /// </summary>
        void Next(DeviceActivationWorkflow aw);

        /// <summary>
        /// response for click "Cancel" button.
        /// </summary>
        void Cancel(DeviceActivationWorkflow aw);

        /// <summary>
        /// Responds to the Go Back button for the given workflow; callers should check CanGoBack
        /// first.
        /// </summary>
        void GoBack(DeviceActivationWorkflow aw);

        /// <summary>
        /// whether the next button can be clicked.
        /// </summary>
        /// <returns>
        ///         true - can be clicked;
        ///         false - can't be clicked.
        /// </returns>
        bool CanNext();

        /// <summary>
        /// whether the cancel button can be clicked.
        /// </summary>
        /// <returns>
        ///         true - can be clicked;
        ///         false - can't be clicked.
        /// </returns>
        bool CanCancel();

        /// <summary>
        /// Whether Go Back is clickable now; true can be clicked, false cannot.
        /// </summary>
        bool CanGoBack();

        /// <summary>
        /// Caption for the Go Back button in the current step.
        /// </summary>
        String GoBackButtonText();

        /// <summary>
        /// to return the context of next button.
        /// </summary>
        /// <returns>
        ///         string of caption of next button.
        /// </returns>
        String NextButtonText();

        /// <summary>
        /// Text offered to UI automation for the current step.
        /// </summary>
        String AutomationText();
    }
}
