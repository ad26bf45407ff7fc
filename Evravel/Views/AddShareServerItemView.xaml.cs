/*
 * Declares a parameterless refresh callback and a context-menu handler type taking a sender and
 * EventArgs.
 */
using System;

namespace Evravel.Views
{
    public delegate void FastRefreshArgs();
    public delegate void AfterContextMenuEventHandler(Object sender, EventArgs e);
}
