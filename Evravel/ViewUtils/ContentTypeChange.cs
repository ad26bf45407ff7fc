/*
 * Declares a handler type taking a sender and EventArgs, and a callback carrying a ContentType.
 */
using System;
using Evravel.ViewUtils;

namespace Evravel.ViewUtils
{
    public delegate void DMREventHandler(object sender, EventArgs e);
}

namespace Evravel
{
    public delegate void ContentTypeChange(ContentType type);
}
