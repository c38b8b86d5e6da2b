// Stand-in for Syncfusion.UI.Xaml.TreeView.Engine.TreeViewNode: one item of the stand-in tree, with its children and open state.
namespace Syncfusion.UI.Xaml.TreeView.Engine;

using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;

/// <summary>
/// An item of a tree view: its data, its children and whether it is open.
/// </summary>
public class TreeViewNode
{
    private readonly ItemsControl _owner;
    private readonly object _data;

    internal TreeViewNode(ItemsControl owner, object data)
    {
        _owner = owner;
        _data = data;
    }

    internal static TreeViewNode FromItem(TreeViewItem item)
    {
        var owner = ItemsControl.ItemsControlFromItemContainer(item);
        return new TreeViewNode(owner, owner?.ItemContainerGenerator.ItemFromContainer(item) ?? item);
    }

    /// <summary>
    /// The nodes of the item's children.
    /// </summary>
    public IList<TreeViewNode> ChildNodes
    {
        get
        {
            var container = Container;
            return container == null
                ? new List<TreeViewNode>()
                : container.Items.Cast<object>().Select(child => new TreeViewNode(container, child)).ToList();
        }
    }

    /// <summary>
    /// Whether the item shows its children; an item not shown yet stays closed.
    /// </summary>
    public bool IsExpanded
    {
        get => Container?.IsExpanded ?? false;
        set
        {
            if (Container is TreeViewItem container)
            {
                container.IsExpanded = value;
            }
        }
    }

    private TreeViewItem Container =>
        _data as TreeViewItem ?? _owner?.ItemContainerGenerator.ContainerFromItem(_data) as TreeViewItem;
}
