/*
 * Event data holding one TextUnit, set by the constructor and read-only to handlers because the
 * setter is private.
 */
using System;
using System.Windows;
using System.Windows.Automation.Provider;
using System.Windows.Automation;
using System.Windows.Automation.Text;
using System.Windows.Controls;

namespace DE.View.Events
{
    public class PageHeadReachedEventArgs : EventArgs
    {
        public PageHeadReachedEventArgs(TextUnit endUnit)
        {
            EndUnit = endUnit;
        }

        public TextUnit EndUnit { get; private set; }
    }
}
