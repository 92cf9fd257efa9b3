using System.Windows.Input;

namespace DE.Model.Utils
{
    /// <summary>
    /// A gesture that is based on turning the mouse wheel.
    /// </summary>
    public class MouseWheelGesture : MouseGesture
    {
        private MouseWheelAction _mouseWheelAction;

        /// <summary>
        /// Gets/sets an action that must be performed relative to the mouse wheel for this gesture to apply.
        /// </summary>
        public MouseWheelAction MouseWheelAction
        {
            get { return _mouseWheelAction; }
            set { _mouseWheelAction = value; }
        }

        /// <summary>
        /// Creates an instance of the MouseWheelGesture class.
        /// </summary>
        public MouseWheelGesture() :
            base(MouseAction.WheelClick)
        {
            // With no action given, movement in either direction matches.
            _mouseWheelAction = MouseWheelAction.AllMovement;
        }

        /// <summary>
        /// Creates an instance of the MouseWheelGesture class.
        /// </summary>
        /// <param name="mouseWheelAction">An action that must be performed relative to the mouse wheel for this gesture to apply.</param>
        public MouseWheelGesture(MouseWheelAction mouseWheelAction) :
            base(MouseAction.WheelClick)
        {
            _mouseWheelAction = mouseWheelAction;
        }

        /// <summary>
        /// Creates an instance of the MouseWheelGesture class.
        /// </summary>
        /// <param name="mouseWheelAction">An action that must be performed relative to the mouse wheel for this gesture to apply.</param>
        public MouseWheelGesture(MouseWheelAction mouseWheelAction, ModifierKeys modifiers) :
            base(MouseAction.WheelClick, modifiers)
        {
            _mouseWheelAction = mouseWheelAction;
        }

        /// <summary>
        /// Returns true if the input matches this gesture.
        /// </summary>
        /// <param name="targetElement">The object that is reporting input.</param>
        /// <param name="inputEventArgs">The event arg that describes the input.</param>
        public override bool Matches(object targetElement, InputEventArgs inputEventArgs)
        {
            // WPF maps every wheel event to MouseAction.WheelClick, which each constructor passes
            // to the base; the base also checks modifier keys, so direction is tested only after
            // it accepts.
            if (base.Matches(targetElement, inputEventArgs))
            {
                // Only wheel events carry Delta; any other input returns false.
                var mouseWheelArgs = inputEventArgs as MouseWheelEventArgs;
                if (mouseWheelArgs != null)
                {
                    // A positive Delta means wheel up and a negative one wheel down; a zero Delta
                    // matches only AllMovement.
                    if (MouseWheelAction == MouseWheelAction.AllMovement ||
                        (MouseWheelAction == MouseWheelAction.WheelDown && mouseWheelArgs.Delta < 0) ||
                        (MouseWheelAction == MouseWheelAction.WheelUp && mouseWheelArgs.Delta > 0))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
