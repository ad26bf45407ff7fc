/*
 * Callback type that passes the newly chosen ViewType to its handlers.
 */
using Evravel.ViewUtils;

namespace Evravel
{
    public delegate void ViewBaseTypeChange(ViewType type);
}
