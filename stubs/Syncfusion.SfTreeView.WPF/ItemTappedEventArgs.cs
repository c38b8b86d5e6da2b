// Stand-in for Syncfusion.UI.Xaml.TreeView.ItemTappedEventArgs: the node the user tapped.
namespace Syncfusion.UI.Xaml.TreeView;

using System;
using Syncfusion.UI.Xaml.TreeView.Engine;

public class ItemTappedEventArgs : EventArgs
{
    public ItemTappedEventArgs(TreeViewNode node)
    {
        Node = node;
    }

    /// <summary>
    /// The node of the item tapped.
    /// </summary>
    public TreeViewNode Node { get; }
}
