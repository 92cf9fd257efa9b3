using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows;
using System.Windows.Automation.Peers;
using DE.ViewModel;
using DE.View.Automation;

namespace DE.View.Utils
{
    /// <summary>
    /// Menu item that allows custom highlight and accessibility support
    /// </summary>
    public class CustomMenuItem : MenuItem
    {
        #region static helper methods to hook up commands

        /// <summary>
        /// DependencyProperty for Command
        /// </summary>
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register("Command",
                                        typeof(ICommand),
                                        typeof(CustomMenuItem),
                                        new PropertyMetadata(OnCommandChanged));

        private static void OnCommandChanged(DependencyObject d,
                                             DependencyPropertyChangedEventArgs e)
        {
            var menuItem = ((CustomMenuItem)d);
            // On the first assignment e.OldValue is null, so only the new command is subscribed.
            menuItem.HookUpCommand((ICommand)e.OldValue, (ICommand)e.NewValue);
        }
        #endregion


        #region Constants & Data

        /// <summary>
        /// Shared by every menu item. AddCommand adds and removes entries as each item's command is
        /// replaced.
        /// </summary>
        private static List<EventHandler> canExecuteChangedHandlerList = new List<EventHandler>();

        #endregion // Data

        #region Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        public CustomMenuItem()
        {
            // It stays true until a CanExecuteChanged notification reports that the command can
            // run. Because the field starts false, this assignment also runs UpdateUI.
            IsDisable = true;   // We don't know the state of the command, disable it as a saftguard
            // LayoutUpdated is raised after every layout pass, not only this item's, so the
            // foreground is reapplied often.
            this.LayoutUpdated += This_OnLayoutUpdated;
        }
        #endregion // Constructors 

        #region Dependency Properties

        public ICommand Command
        {
            get
            {
                return (ICommand)GetValue(CommandProperty);
            }
            set
            {
                SetValue(CommandProperty, value);
            }
        }

        #endregion

        #region Menu Item Customization

        /// <summary>
        /// Called when this item is being rendered
        /// Overwrite to keep track of the mouse state
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            UpdateUI();
        }

        /// <summary>
        /// Called when the MenuItem is clicked
        /// </summary>
        protected override void OnClick()
        {
            // If the command associated is disabled, provide a feedback when selected
            if (!IsDisable)
            {
                base.OnClick();
            }

            // This Command is a separate property registered on this class, so base.OnClick does
            // not run it. It runs here only when IsDisable is not set.
            if (!IsDisable && Command != null)
            {
                // A routed command starts routing at CommandTarget. When that is null, it starts
                // at the element with keyboard focus.
                RoutedCommand routedCommand = Command as RoutedCommand;

                if (routedCommand != null)
                {
                    routedCommand.Execute(CommandParameter, CommandTarget);
                }
                else
                {
                    Command.Execute(CommandParameter);
                }
            }
        }

        /// <summary>
        /// Handle the GotFocus event 
        /// </summary>
        /// <param name="e"></param>
        protected override void OnGotFocus(RoutedEventArgs e)
        {
            base.OnGotFocus(e);
            UpdateUI();
        }

        /// <summary>
        /// Handle the LostFocus event
        /// </summary>
        /// <param name="e"></param>
        protected override void OnLostFocus(RoutedEventArgs e)
        {
            base.OnLostFocus(e);
            UpdateUI();
        }

        /// <summary>
        /// Handle mouse entering the area
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            UpdateUI();
        }

        /// <summary>
        /// Handle mouse leaving the area
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            UpdateUI();
        }

        /// <summary>
        /// call our custom CustomMenuItemAutomationPeer
        /// </summary>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new CustomMenuItemAutomationPeer(this);
        }

        /// <summary>
        /// handler for the LayoutUpdated event
        /// </summary>
        private void This_OnLayoutUpdated(Object sender, EventArgs e)
        {
            UpdateUI();
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Update the color for the different state
        /// </summary>
        private void UpdateUI()
        {
            // Disabled takes precedence over highlighted, so a highlighted item whose command
            // cannot run still shows gray text.
            if (IsDisable)
            {
                Foreground = SystemColors.GrayTextBrush;
            }
            else if (IsHighlighted)
            {
                Foreground = TestMenuItem.Instance.Foreground;
            }
            else
            {
                Foreground = SystemColors.MenuTextBrush;
            }
        }

        /// <summary>
        /// Add and Remove handlers for command CanExecuteChanged
        /// </summary>
        /// <param name="oldCommand"></param>
        /// <param name="newCommand"></param>
        private void HookUpCommand(ICommand oldCommand, ICommand newCommand)
        {
            if (oldCommand != null)
            {
                RemoveCommand(oldCommand, newCommand);
            }
            // AddCommand unsubscribes the old command again. Removing a handler that is no longer
            // attached has no effect.
            AddCommand(oldCommand, newCommand);
        }

        /// <summary>
        /// Remove the handler from the old command
        /// </summary>
        /// <param name="oldCommand">old command to remove from</param>
        /// <param name="newCommand"></param>
        private void RemoveCommand(ICommand oldCommand, ICommand newCommand)
        {
            oldCommand.CanExecuteChanged -= CanExecuteChanged;
        }

        /// <summary>
        /// Add the handler to the new command
        /// </summary>
        /// <param name="oldCommand"></param>
        /// <param name="newCommand">new command to add to</param>
        private void AddCommand(ICommand oldCommand, ICommand newCommand)
        {
            // A new delegate over the same target and method compares equal to the one added
            // earlier. That lets both -= and List.Remove match it.
            EventHandler handler = new EventHandler(CanExecuteChanged);

            if (oldCommand != null)
            {
                oldCommand.CanExecuteChanged -= handler;
                canExecuteChangedHandlerList.Remove(handler);
            }

            if (newCommand != null)
            {
                newCommand.CanExecuteChanged += handler;
                canExecuteChangedHandlerList.Add(handler);
            }
        }

        /// <summary>
        /// parameter's value changed or IsEnabled changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CanExecuteChanged(object sender, EventArgs e)
        {
            if (Command != null)
            {
                RoutedCommand routedCommand = Command as RoutedCommand;

                if (routedCommand != null)
                {

                    // A false result only sets IsDisable. IsEnabled is never set back to false
                    // here, so a grayed item still takes focus and clicks.
                    if (routedCommand.CanExecute(CommandParameter, CommandTarget))
                    {
                        IsEnabled = true;
                        IsDisable = false;
                    }
                    else
                    {
                        IsDisable = true;
                    }
                }
                else
                {
                    if (Command.CanExecute(CommandParameter))
                    {
                        IsEnabled = true;
                        IsDisable = false;
                    }
                    else
                    {
                        IsDisable = true;
                    }
                }
            }
        }
        #endregion

        #region Public Properties

        public bool IsDisable
        {
            get
            {
                return _isDisable;
            }
            private set
            {
                // Skips UpdateUI when the state is unchanged.
                if (_isDisable == value)
                {
                    return;
                }

                _isDisable = value;
                UpdateUI();
            }
        }

        private bool _isDisable;

        #endregion

    }
}
