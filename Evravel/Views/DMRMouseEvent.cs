/*
 * Callback type that passes a single Boolean state to its handlers.
 */
using System;

namespace Evravel.Views
{
    public delegate void DMRItemMouseEvent(Boolean state);
}
