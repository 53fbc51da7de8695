using System;
using System.Linq;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Styling;
using Avalonia.Threading;
using Avalonia.VisualTree;
using VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Models;

namespace VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Views.Controls;

/// <summary>
/// A tree over <see cref="DatabaseStructureTreeNode"/>: each row shows the node's title, and its
/// expansion follows the node's IsExpanded.
/// </summary>
public class DatabaseStructureTreeView : TreeView
{
    protected override Type StyleKeyOverride => typeof(TreeView);

    public DatabaseStructureTreeView()
    {
        ItemTemplate = new FuncTreeDataTemplate<DatabaseStructureTreeNode>(
            (node, _) => new TextBlock { Text = node.Title },
            node => node.Children);

        Styles.Add(new Style(x => x.OfType<TreeViewItem>())
        {
            Setters = { new Setter(TreeViewItem.IsExpandedProperty, new Binding(nameof(DatabaseStructureTreeNode.IsExpanded)) { Mode = BindingMode.TwoWay }) },
        });
    }

    /// <summary>
    /// Brings the row of the selected node into view once its expanded ancestors have their rows.
    /// </summary>
    public void ScrollSelectedItemIntoView()
    {
        Dispatcher.UIThread.Post(() =>
        {
            var selected = SelectedItem;
            if (selected == null)
                return;

            this.GetVisualDescendants().OfType<TreeViewItem>()
                .FirstOrDefault(item => ReferenceEquals(item.DataContext, selected))
                ?.BringIntoView();
        }, DispatcherPriority.Loaded);
    }
}
