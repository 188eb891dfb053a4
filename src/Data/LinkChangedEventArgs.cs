/*
 * Passes the DMLink whose target changed to event handlers.
 */
using System;


namespace Kernel.Data
{
  public sealed class LinkChangedEventArgs : EventArgs
  {
    public LinkChangedEventArgs(DMLink aLink)
    {
      Link = aLink;
    }
    public DMLink Link { get; private set; }
  }
}
