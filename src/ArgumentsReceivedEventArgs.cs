using System;
using System.Windows.Forms;

namespace DE
{
    /// <summary>
    /// Defines data for the <b>ArgumentsReceived</b> event.
    /// </summary>
    public class ArgumentsReceivedEventArgs : EventArgs
    {
        string[] _args;

        /// <summary>
        /// Construct the args.
        /// </summary>
        /// <param name="args"></param>
        public ArgumentsReceivedEventArgs(string[] args)
        {
            // The array is kept as given, not copied: a null array stays null, and the caller's
            // later edits show through Args.
            _args = args;
        }

        /// <summary>
        /// Gets the arguments of cmdline tool.
        /// </summary>
        public string[] Args
        {
            get
            {
                return _args;
            }
        }
    }
}
