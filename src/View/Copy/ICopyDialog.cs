using DE.Model.Copy;
using System;

namespace DE.View.Copy
{
    /// <summary>
    /// Contract for a copy dialog page; the host calls Next or Cancel on the CopyWorkflow and
    /// refreshes buttons when UIStatusChanged is raised.
    /// </summary>
    public interface ICopyDialog
    {

        /// <summary>
        /// raise when the status of UI changed like the button caption changed.
        /// </summary>
        event EventHandler UIStatusChanged;

        /// <summary>
        /// response for click "Next" button.
        /// </summary>
        void Next(CopyWorkflow aw);

        /// <summary>
        /// response for click "Cancel" button.
        /// </summary>
        void Cancel(CopyWorkflow aw);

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
