using System;
using System.Windows.Input;

namespace DE.Model.Events
{
    /// <summary>
    /// The mouse event of a drop, whose position tells where it landed, and the dragged content.
    /// </summary>
    public class DragDropEventArgs : EventArgs
    {
        public DragDropEventArgs(MouseEventArgs mouseEvtArgs, Object content)
        {
            this.MouseEvtArgs = mouseEvtArgs;
            this.Content = content;
        }

        #region Properties
        public MouseEventArgs MouseEvtArgs { get; private set; }
        public Object Content { get; private set; }
        #endregion
    }
}
