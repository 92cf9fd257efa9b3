using System;
using System.Windows.Controls;

namespace DE.View.Utils
{
    /// <summary>
    /// Slider whose large steps (a click on the track, Page Up, Page Down) do not move the value
    /// but are reported through OnDecreaseLarged and OnIncreaseLarged, so the owner decides what a
    /// large step does.
    /// </summary>
    public class NavigationSlider : Slider
    {
        #region Event
        public event EventHandler OnDecreaseLarged;
        public event EventHandler OnIncreaseLarged;
        #endregion

        protected override void OnDecreaseLarge()
        {
            if (OnDecreaseLarged != null)
            {
                OnDecreaseLarged(this, EventArgs.Empty);
            }
        }

        protected override void OnIncreaseLarge()
        {
            if (OnIncreaseLarged != null)
            {
                OnIncreaseLarged(this, EventArgs.Empty);
            }
        }
    }
}
