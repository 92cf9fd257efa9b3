using DE.Model.Activation;
using System;

namespace DE.View.Activation
{
    /// <summary>
    /// define the function of ACT dialog.
    /// </summary>
    public interface IActivationDialog
    {

        /// <summary>
        /// raise when the status of UI changed like the button caption changed.
        /// </summary>
        event EventHandler UIStatusChanged;

        /// <summary>
        /// response for click "Next" button.
        /// </summary>
        void Next(ActivationWorkflow aw);

        /// <summary>
        /// response for click "Cancel" button.
        /// </summary>
        void Cancel(ActivationWorkflow aw);

        /// <summary>
        /// response for click "GoBack" button.
        /// </summary>
        void GoBack(ActivationWorkflow aw);

        /// <summary>
        /// whether the next button can be clicked.
        /// </summary>
        /// <returns>
        ///         true - can be clicked;
        ///         false - can't be clicked.
        /// </returns>
        bool CanNext();

        /// <summary>
        /// whether the Go Back button can be clicked.
        /// </summary>
        /// <returns>
        ///         true - can be clicked;
        ///         false - can't be clicked.
        /// </returns>
        bool CanGoBack();

        /// <summary>
        /// whether the cancel button can be clicked.
        /// </summary>
        /// <returns>
        ///         true - can be clicked;
        ///         false - can't be clicked.
        /// </returns>
        bool CanCancel();

        /// <summary>
        /// to return the context of GoBack button.
        /// </summary>
        /// <returns>
        ///         string of caption of GoBack button.
        /// </returns>
        String GoBackButtonText();

        /// <summary>
        /// to return the context of next button.
        /// </summary>
        /// <returns>
        ///         string of caption of next button.
        /// </returns>
        String NextButtonText();

        /// <summary>
        /// to return the context of automation.
        /// </summary>
        /// <returns>
        ///         string of automation.
        /// </returns>
        String AutomationText();
    }
}
