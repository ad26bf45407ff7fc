/*
 * Two handler types that receive the ShareServerItemView raising the event, plus EventArgs.
 */
using System;

namespace Evravel.Views
{
    public delegate void ShareServerItemPropertiesChanged(ShareServerItemView sender, EventArgs e);

    public delegate void ShareServerItemEnableChanged(ShareServerItemView sender, EventArgs e);
}
