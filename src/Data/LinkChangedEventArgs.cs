using System;
using Kernel.Description.Templates;


namespace Kernel.Data
{
  public delegate void LinkChangedEventHandler(object sender, LinkChangedEventArgs e);
  public sealed class LinkChangedEventArgs : EventArgs
  {
    public LinkChangedEventArgs(DMLink aLink)
    {
      Link = aLink;
    }
    public DMLink Link { get; private set; }
  }
}
