/*
 * Declares a callback type that hands a single string value to its handlers.
 */
using System;

namespace Evravel.Models
{
    public delegate void StringEventArgs(String value);
}
