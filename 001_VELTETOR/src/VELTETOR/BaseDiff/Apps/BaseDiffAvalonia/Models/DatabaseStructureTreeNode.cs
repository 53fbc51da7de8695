/*
 * Builds and navigates a tree of display nodes that mirrors database metadata. The tree covers
 * either a whole set of schemas with their tables, functions, stored procedures and views, or a
 * single table, function, stored procedure or view. The two static builders create nodes and link
 * them through AddNodeToParent, which keeps each child's Parent in step with the parent's
 * Children, and both finish with a VisitAll pass that sets expansion state. Each node can carry an
 * IMetadata object: group nodes under a table reuse the table's metadata, and label-only nodes
 * carry none. The instance methods walk this structure downward (search by guid or by text) or
 * upward (selection bubbling, path expansion), and the computed properties derive row styling from
 * the node's metadata and title.
 */
using App.Text;
using VELTETOR.BaseDiff.MetadataExplorer.Model.MetadataObjects;
using VELTETOR.BaseDiff.MetadataExplorer.Model.MetadataObjects.Base;
using VELTETOR.BaseDiff.MetadataExplorer.Model.Types;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Models;

public class DatabaseStructureTreeNode
{
    public const string ColumnsGroupNodeName = "Columns";
    public const string ConstraintsGroupNodeName = "Constraints";
    public const string IndexesGroupNodeName = "Indexes";
    public const string TriggersGroupNodeName = "Triggers";
    public const string TableGroupNodeName = "Table";
    public const string FunctionGroupNodeName = "Function";
    public const string StoredProcedureGroupNodeName = "Stored procedure";
    public const string ViewGroupNodeName = "View";

    /// <summary>
    /// These are plain auto-properties that raise no change notification of their own, so a new
    /// value only shows when whatever displays the node reads it again.
    /// </summary>
    public string Title { get; set; } = string.Empty;
    public bool IsExpanded { get; set; }
    /// <summary>
    /// In this class, children are added only through AddNodeToParent. Adding to the collection
    /// directly leaves the child's Parent null, which stops GetSelectableMetadata and
    /// ExpandPathToRoot from climbing past that child.
    /// </summary>
    public ObservableCollection<DatabaseStructureTreeNode> Children { get; } = new();
    public DatabaseStructureTreeNode? Parent { get; set; }

    /// <summary>
    /// Metadata behorende bij deze boomregel, indien van toepassing.
    /// </summary>
    public IMetadata? Metadata { get; set; }

    /// <summary>
    /// Computed on every read from the current Metadata and Title, so it reflects later changes to
    /// either without being stored.
    /// </summary>
    public string? RowForegroundResourceKey => GetRowForeground();

    /// <summary>
    /// The bold rows match the builders' sort order, which lists primary-key and foreign-key
    /// columns and primary-key indexes first.
    /// </summary>
    public bool IsRowBold
    {
        get
        {
            // Alleen PK/FK kolommen en PK-indexen vetgedrukt.
            if (Metadata is ColumnMetadata columnMetadata && (columnMetadata.IsForeignKey || columnMetadata.IsPrimaryKey))
            {
                return true;
            }
            else if (Metadata is IndexMetadata indexMetadata && indexMetadata.IsPrimaryKey)
            {
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Returns a resource key for the row colour, or null to keep the default. Nodes without
    /// metadata, and nodes whose title starts with any of four StringTable prefixes, get null. All
    /// other nodes are coloured by the QueryType of their metadata: Insert, Alter and Drop each map
    /// to their own key, and every other value maps to null.
    /// </summary>
    private string? GetRowForeground()
    {
        if (Metadata == null)
        {
            return null;
        }

        // This is an ordinal prefix match, so case and culture are not folded: a title that
        // differs from a prefix only in letter case still gets a colour.
        if (Title.StartsWith(StringTable.GetString421(), StringComparison.Ordinal) ||
            Title.StartsWith(StringTable.GetString422(), StringComparison.Ordinal) ||
            Title.StartsWith(StringTable.GetString423(), StringComparison.Ordinal) ||
            Title.StartsWith(StringTable.GetString424(), StringComparison.Ordinal))
        {
            return null;
        }

        // The cast needs the node's metadata to implement IRootMetadata. Group nodes carry their
        // table's metadata, so they take the table's colour unless their title matches one of the
        // prefixes above.
        return ((IRootMetadata)Metadata).QueryType switch
        {
            QueryType.Insert => StringTable.GetString99(),
            QueryType.Alter => StringTable.GetString100(),
            QueryType.Drop => StringTable.GetString101(),
            _ => null
        };
    }

    /// <summary>
    /// Geeft het echte metadata-object achter deze (eventueel samengestelde) boomregel. Als de
    /// huidige node zelf geen metadata heeft, dan bubbelt de aanroep omhoog naar de ouder.
    /// </summary>
    public IMetadata? GetSelectableMetadata()
    {
        // Non-null metadata is returned as is, except for four runtime type names read from
        // StringTable, for which the parent's metadata is preferred.
        if (Metadata != null)
        {
            // Only the short type name (no namespace) is compared, so any class with a matching
            // simple name takes this route.
            var typeName = Metadata.GetType().Name;

            if (typeName == StringTable.GetString425() ||
                typeName == StringTable.GetString426() ||
                typeName == StringTable.GetString427() ||
                typeName == StringTable.GetString428())
            {
                // Falls back to the node's own metadata when there is no parent or the parent
                // carries none. Unlike the null case below, this looks only at the direct parent
                // and goes no further up.
                return Parent?.Metadata ?? Metadata;
            }

            return Metadata;
        }

        // A node without metadata recurses upward until some node with metadata answers. A value
        // node under a function's argument-types label resolves to the function's metadata two
        // levels up. A category node such as the tables group in BuildFromSchemas climbs to the
        // root, which has no metadata, and yields null.
        return Parent?.GetSelectableMetadata();
    }

    /// <summary>
    /// Depth-first, pre-order search that returns the first node whose metadata Guid equals guid,
    /// using ordinal string equality. A table node is visited before its columns, constraints,
    /// indexes and triggers groups, which share its metadata, so the table node itself is the one
    /// returned.
    /// </summary>
    public DatabaseStructureTreeNode? FindByMetadataGuid(string guid)
    {
        // The nullable cast lets nodes without metadata fall through as null. Any non-null
        // metadata has to implement IRootMetadata for the cast to succeed.
        if (((IRootMetadata?)Metadata)?.Guid == guid)
        {
            return this;
        }

        foreach (var subNode in Children)
        {
            var found = subNode.FindByMetadataGuid(guid);
            if (found != null)
            {
                return found;
            }
        }

        return null;
    }

    /// <summary>
    /// Zoek eerste tabel-node waarvan de titel de zoektekst bevat en die gekoppelde
    /// <see cref="TableMetadata"/> heeft.
    /// </summary>
    public DatabaseStructureTreeNode? FindFirstTableNodeByText(string searchText)
    {
        // Null, empty or whitespace-only text finds nothing, rather than matching every title.
        if (string.IsNullOrWhiteSpace(searchText))
        {
            return null;
        }

        // The text is normalised once here so the recursive core does not repeat the work. For
        // example, "  orders " becomes "ORDERS" and matches a title "dbo.Orders" once that title
        // is upper-cased as well.
        var search = searchText.Trim().ToUpperInvariant();
        return FindFirstTableNodeByTextCore(search);
    }

    private DatabaseStructureTreeNode? FindFirstTableNodeByTextCore(string search)
    {
        // Group nodes under a table also carry TableMetadata, so a columns or indexes group whose
        // title contains the text qualifies too; in pre-order, though, the table node is checked
        // first. An ordinal Contains on two invariant upper-cased strings gives a case-insensitive
        // match.
        if (Metadata != null
            && Title.ToUpperInvariant().Contains(search, StringComparison.Ordinal)
            && Metadata is TableMetadata)
        {
            return this;
        }

        foreach (var child in Children)
        {
            var n = child.FindFirstTableNodeByTextCore(search);
            if (n != null)
            {
                return n;
            }
        }

        return null;
    }

    /// <summary>
    /// Expandeer het pad van deze node naar de hoogste ouder (root). Alle tussenliggende nodes worden
    /// op <see cref="IsExpanded"/> = true gezet, zodat deze node zichtbaar is in de TreeView.
    /// </summary>
    public void ExpandPathToRoot()
    {
        // The walk starts at Parent, so this node's own IsExpanded is left untouched, and a node
        // with no parent changes nothing.
        for (DatabaseStructureTreeNode? walker = Parent; walker != null; walker = walker.Parent)
        {
            walker.IsExpanded = true;
        }
    }

    /// <summary>
    /// Roep <paramref name="visit"/> aan op deze node en al zijn kinderen (pre-order).
    /// De bezoek-delegaat krijgt ook de node's diepte binnen de boom mee (eigen node = 0,
    /// direct subnode = 1, enz.). Na het bezoek wordt een node op diepte 2 of minder
    /// op <see cref="IsExpanded"/> = true gezet.
    /// </summary>
    public void VisitAll(Action<DatabaseStructureTreeNode, int> visit, int depth = 0)
    {
        // The delegate runs before this node's own expansion step and before any child is visited.
        visit(this, depth);

        // This runs after the delegate, so at depths 0 to 2 it overrides whatever the delegate
        // set. In BuildFromSchemas this means the root, the schema nodes and the category groups
        // always end up expanded, whatever the expand rule returns.
        if (depth <= 2)
        {
            IsExpanded = true;
        }

        foreach (var child in Children)
        {
            // Recursion depth grows with tree height; the trees built in this class are at most
            // six levels deep.
            child.VisitAll(visit, depth + 1);
        }
    }

    /// <summary>
    /// Builds a standalone tree for one metadata object, and returns null for any type other than
    /// the four handled below. Each type check is a separate if, so an object matching several of
    /// them ends up with the tree built by the last match.
    /// </summary>
    public static DatabaseStructureTreeNode? BuildFromMetadata(IMetadata? metadataObject)
    {
        if (metadataObject is null)
        {
            return null;
        }

        DatabaseStructureTreeNode? rootNode = null;

        /// <summary>
        /// Tabel informatie
        /// </summary>
        if (metadataObject is TableMetadata tableMetadata)
        {
            // The title falls back from the explorer's full name to the bare TableName, and then
            // to a StringTable placeholder.
            rootNode = new DatabaseStructureTreeNode
            {
                Title = $"{StringTable.GetString429()}{tableMetadata.Explorer?.GetTableFullname(tableMetadata, true) ?? tableMetadata.TableName ?? StringTable.GetString231()}",
                Metadata = tableMetadata,
                IsExpanded = true,
            };

            // Kolommen
            if (tableMetadata.Columns?.Count > 0)
            {
                // Using Count > 0 with ?. is false for a null collection, so an absent or empty
                // list adds no group node. The group node carries the table's metadata, so
                // selecting it acts on the table.
                var columnsNode = new DatabaseStructureTreeNode
                {
                    Title = $"{StringTable.GetString430()}{StringTable.GetString431()}{tableMetadata.Columns.Count}{StringTable.GetString122()}",
                    Metadata = tableMetadata,
                    IsExpanded = true,
                };

                AddNodeToParent(rootNode, columnsNode);

                // Sorting bools in descending order puts true first: primary keys, then foreign
                // keys, then the rest, with each block sorted by name. For example, Name, Id (PK)
                // and CustomerId (FK) appear as Id, CustomerId, Name.
                foreach (var column in tableMetadata.Columns
                    .OrderByDescending(c => c.IsPrimaryKey)
                    .ThenByDescending(c => c.IsForeignKey)
                    .ThenBy(c => c.ColumnName))
                {
                    string columnLine = ColumnToOneLine(column);
                    var columnNode = new DatabaseStructureTreeNode { Title = columnLine, Metadata = column };
                    AddNodeToParent(columnsNode, columnNode);
                }
            }

            // Constraints
            if (tableMetadata.Constraints?.Count > 0)
            {
                var constraintsNode = new DatabaseStructureTreeNode
                {
                    Title = $"{StringTable.GetString432()}{StringTable.GetString431()}{tableMetadata.Constraints.Count}{StringTable.GetString122()}",
                    Metadata = tableMetadata,
                    IsExpanded = true,
                };

                AddNodeToParent(rootNode, constraintsNode);

                // Sorted by name. Under the default comparer a null ConstraintName sorts first,
                // and it is shown with the placeholder title.
                foreach (var constraint in tableMetadata.Constraints.OrderBy(c => c.ConstraintName))
                {
                    var constraintNode = new DatabaseStructureTreeNode
                    {
                        Title = constraint.ConstraintName ?? StringTable.GetString231(),
                        Metadata = constraint
                    };
                    AddNodeToParent(constraintsNode, constraintNode);
                }
            }

            // Indexen
            if (tableMetadata.Indexes?.Count > 0)
            {
                var indexesNode = new DatabaseStructureTreeNode
                {
                    Title = $"{StringTable.GetString433()}{StringTable.GetString431()}{tableMetadata.Indexes.Count}{StringTable.GetString122()}",
                    Metadata = tableMetadata,
                    IsExpanded = true,
                };

                AddNodeToParent(rootNode, indexesNode);

                // The primary-key index comes first, then the rest by name.
                foreach (var index in tableMetadata.Indexes
                    .OrderByDescending(i => i.IsPrimaryKey)
                    .ThenBy(i => i.IndexName))
                {
                    // Concatenating null adds nothing, so a plain index shows just its name, while
                    // a unique primary-key index gets both suffixes with the primary-key one
                    // first. A null IndexName gets no placeholder here, unlike constraints and
                    // triggers.
                    var indexNode = new DatabaseStructureTreeNode
                    {
                        Title = index.IndexName
                            + (index.IsPrimaryKey ? StringTable.GetString434() : null)
                            + (index.IsUnique ? StringTable.GetString435() : null),
                        Metadata = index
                    };
                    
                    AddNodeToParent(indexesNode, indexNode);
                }
            }

            // Triggers
            if (tableMetadata.Triggers?.Count > 0)
            {
                var triggersNode = new DatabaseStructureTreeNode
                {
                    Title = $"{StringTable.GetString436()}{StringTable.GetString431()}{tableMetadata.Triggers.Count}{StringTable.GetString122()}",
                    Metadata = tableMetadata,
                    IsExpanded = true,
                };

                AddNodeToParent(rootNode, triggersNode);

                foreach (var trigger in tableMetadata.Triggers.OrderBy(t => t.TriggerName))
                {
                    var triggerNode = new DatabaseStructureTreeNode
                    {
                        Title = trigger.TriggerName ?? StringTable.GetString231(),
                        Metadata = trigger
                    };
                    
                    AddNodeToParent(triggersNode, triggerNode);
                }
            }
        }

        /// <summary>
        /// Functie informatie
        /// </summary>
        if (metadataObject is FunctionMetadata functionMetadata)
        {
            // In a function tree, the root has two label nodes, one for argument types and one for
            // the return type. Each holds a single value node with no metadata, and selecting such
            // a value node climbs to the root's metadata through GetSelectableMetadata.
            rootNode = new DatabaseStructureTreeNode
            {
                Title = $"{StringTable.GetString437()}{functionMetadata.Explorer?.GetTableFullname(functionMetadata, true) ?? functionMetadata.TableName ?? StringTable.GetString231()}",
                Metadata = functionMetadata,
                IsExpanded = true,
            };
            
            DatabaseStructureTreeNode argumentTypesTitleNode = new DatabaseStructureTreeNode
            {
                Title = StringTable.GetString438(),
                IsExpanded = true,
            };
            AddNodeToParent(rootNode, argumentTypesTitleNode);
            // The whole ArgumentTypes string becomes a single node; it is not split per argument.
            AddNodeToParent(argumentTypesTitleNode, new DatabaseStructureTreeNode { Title = functionMetadata.ArgumentTypes ?? StringTable.GetString231() });
            
            DatabaseStructureTreeNode returnTypesTitleNode = new DatabaseStructureTreeNode
            {
                Title = StringTable.GetString439(),
                IsExpanded = true,
            };
            AddNodeToParent(rootNode, returnTypesTitleNode);
            AddNodeToParent(returnTypesTitleNode, new DatabaseStructureTreeNode { Title = functionMetadata.FunctionType ?? StringTable.GetString231() });
        }

        /// <summary>
        /// Stored Procedure informatie
        /// </summary>
        if (metadataObject is StoredProcedureMetadata storedProcedureMetadata)
        {
            // Stored procedures get the argument-types branch only, with no return-type branch.
            rootNode = new DatabaseStructureTreeNode
            {
                Title = $"{StringTable.GetString440()}{storedProcedureMetadata.Explorer?.GetTableFullname(storedProcedureMetadata, true) ?? storedProcedureMetadata.TableName ?? StringTable.GetString231()}",
                Metadata = storedProcedureMetadata,
                IsExpanded = true,
            };
            
            DatabaseStructureTreeNode argumentTypesTitleNode = new DatabaseStructureTreeNode
            {
                Title = StringTable.GetString438(),
                IsExpanded = true,
            };
            AddNodeToParent(rootNode, argumentTypesTitleNode);
            AddNodeToParent(argumentTypesTitleNode, new DatabaseStructureTreeNode { Title = storedProcedureMetadata.ArgumentTypes ?? StringTable.GetString231() });
        }

        /// <summary>
        /// View informatie
        /// </summary>
        if (metadataObject is ViewMetadata viewMetadata)
        {
            // A view gets a root node only, with no children.
            rootNode = new DatabaseStructureTreeNode
            {
                Title = $"{StringTable.GetString441()}{viewMetadata.Explorer?.GetTableFullname(viewMetadata, true) ?? viewMetadata.TableName ?? StringTable.GetString231()}",
                Metadata = viewMetadata,
                IsExpanded = true,
            };
        }

        // Alle nodes worden standaard uitgeklapt.
        rootNode?.VisitAll((node, depth) => node.IsExpanded = true, 0);

        // The preceding VisitAll lambda sets every node expanded, so, unlike BuildFromSchemas,
        // every level of this tree opens. For unhandled types the null root is returned as is.
        return rootNode;
    }

    /// <summary>
    /// Builds the full database tree: a root, then one node per schema sorted by SchemaName. Each
    /// schema has category groups for tables, functions, stored procedures and views, and a group
    /// is left out when empty. Table nodes get the same column, constraint, index and trigger
    /// groups as in BuildFromMetadata, but IsExpanded is not set while building. expandRule
    /// receives each node and its depth; without it, the default opens only depth 0.
    /// </summary>
    public static DatabaseStructureTreeNode BuildFromSchemas(IEnumerable<SchemaMetadata>? databaseStructure, Func<DatabaseStructureTreeNode, int, bool>? expandRule = null)
    {
        // A null or empty schema list yields this root with its placeholder title and no children.
        var rootNode = new DatabaseStructureTreeNode { Title = StringTable.GetString442() };
        if (databaseStructure is null)
        {
            return rootNode;
        }

        var schemasOrdered = databaseStructure.OrderBy(s => s.SchemaName).ToList();
        if (schemasOrdered.Count == 0)
        {
            return rootNode;
        }

        // The database name and type come from the first schema's explorer, and the cast needs
        // that schema to derive from BaseRootMetadata. A null explorer leaves both parts empty in
        // the title.
        var firstMetadata = (BaseRootMetadata)schemasOrdered[0];
        var metadataExplorer = firstMetadata.Explorer;
        rootNode.Title = $"{metadataExplorer?.DatabaseName}{StringTable.GetString431()}{metadataExplorer?.DatabaseType}{StringTable.GetString122()}";

        foreach (var schemaMetadata in schemasOrdered)
        {
            var schemaNode = new DatabaseStructureTreeNode { Title = schemaMetadata.SchemaName ?? StringTable.GetString231() };
            AddNodeToParent(rootNode, schemaNode);

            // A null Tables collection becomes an empty list, so the tables group is skipped.
            var tables = schemaMetadata.Tables?.OrderBy(t => t.TableName).ToList() ?? [];

            // Tabellen
            if (tables.Count > 0)
            {
                // Category groups carry no metadata, unlike the groups under a table, so selecting
                // one yields null through GetSelectableMetadata.
                var tablesNode = new DatabaseStructureTreeNode { Title = $"{StringTable.GetString443()}{tables.Count}{StringTable.GetString122()}" };
                AddNodeToParent(schemaNode, tablesNode);

                foreach (var table in tables)
                {
                    // Uses the same naming fallback as BuildFromMetadata, so table titles match
                    // between the two trees, and this is the text that FindFirstTableNodeByText
                    // searches.
                    var tableName = table.Explorer?.GetTableFullname(table, true) ?? table.TableName ?? StringTable.GetString231();
                    var tableNode = new DatabaseStructureTreeNode { Title = tableName, Metadata = table };
                    AddNodeToParent(tablesNode, tableNode);

                    // Kolommen
                    if (table.Columns?.Count > 0)
                    {
                        var columnsNode = new DatabaseStructureTreeNode
                        {
                            Title = $"{StringTable.GetString430()}{StringTable.GetString431()}{table.Columns.Count}{StringTable.GetString122()}",
                            Metadata = table,
                        };
                        AddNodeToParent(tableNode, columnsNode);

                        foreach (var column in table.Columns
                            .OrderByDescending(c => c.IsPrimaryKey)
                            .ThenByDescending(c => c.IsForeignKey)
                            .ThenBy(c => c.ColumnName))
                        {
                            string columnLine = ColumnToOneLine(column);
                            var columnNode = new DatabaseStructureTreeNode { Title = columnLine, Metadata = column };
                            
                            AddNodeToParent(columnsNode, columnNode);
                        }
                    }

                    // Constraints
                    if (table.Constraints?.Count > 0)
                    {
                        var constraintsNode = new DatabaseStructureTreeNode
                        {
                            Title = $"{StringTable.GetString432()}{StringTable.GetString431()}{table.Constraints.Count}{StringTable.GetString122()}",
                            Metadata = table,
                        };
                        AddNodeToParent(tableNode, constraintsNode);

                        foreach (var constraint in table.Constraints.OrderBy(c => c.ConstraintName))
                        {
                            var constraintNode = new DatabaseStructureTreeNode
                            {
                                Title = constraint.ConstraintName ?? StringTable.GetString231(),
                                Metadata = constraint
                            };
                            AddNodeToParent(constraintsNode, constraintNode);
                        }
                    }

                    // Indexen
                    if (table.Indexes?.Count > 0)
                    {
                        var indexesNode = new DatabaseStructureTreeNode
                        {
                            Title = $"{StringTable.GetString433()}{StringTable.GetString431()}{table.Indexes.Count}{StringTable.GetString122()}",
                            Metadata = table,
                        };
                        AddNodeToParent(tableNode, indexesNode);

                        foreach (var index in table.Indexes
                            .OrderByDescending(i => i.IsPrimaryKey)
                            .ThenBy(i => i.IndexName))
                        {
                            var indexNode = new DatabaseStructureTreeNode
                            {
                                Title = index.IndexName
                                    + (index.IsPrimaryKey ? StringTable.GetString434() : null)
                                    + (index.IsUnique ? StringTable.GetString435() : null),
                                Metadata = index
                            };
                            
                            AddNodeToParent(indexesNode, indexNode);
                        }
                    }

                    // Triggers
                    if (table.Triggers?.Count > 0)
                    {
                        var triggersNode = new DatabaseStructureTreeNode
                        {
                            Title = $"{StringTable.GetString436()}{StringTable.GetString431()}{table.Triggers.Count}{StringTable.GetString122()}",
                            Metadata = table,
                        };
                        AddNodeToParent(tableNode, triggersNode);

                        foreach (var trigger in table.Triggers.OrderBy(t => t.TriggerName))
                        {
                            var triggerNode = new DatabaseStructureTreeNode
                            {
                                Title = trigger.TriggerName ?? StringTable.GetString231(),
                                Metadata = trigger
                            };
                            AddNodeToParent(triggersNode, triggerNode);
                        }
                    }
                }
            }

            // Functies
            var functionsList = schemaMetadata.Functions?.OrderBy(v => v.TableName).ToList() ?? [];
            // Functions, stored procedures and views are sorted by TableName and listed flat under
            // their group, with no child nodes of their own.
            if (functionsList.Count > 0)
            {
                var functionsNode = new DatabaseStructureTreeNode { Title = $"{StringTable.GetString444()}{functionsList.Count}{StringTable.GetString122()}" };
                AddNodeToParent(schemaNode, functionsNode);
                foreach (var functionMetadata in functionsList)
                {
                    // An alias for the group node; each item is added directly under it.
                    DatabaseStructureTreeNode functionMetadataNode = functionsNode;
                    DatabaseStructureTreeNode valueToSet = new DatabaseStructureTreeNode
                    {
                        Title = functionMetadata.Explorer?.GetTableFullname(functionMetadata, true) ?? functionMetadata.TableName ?? StringTable.GetString231(),
                        Metadata = functionMetadata
                    };

                    AddNodeToParent(functionMetadataNode, valueToSet);
                }
            }

            // Stored procedures
            var storedProceduresList = schemaMetadata.StoredProcedures?.OrderBy(s => s.TableName).ToList() ?? [];
            if (storedProceduresList.Count > 0)
            {
                var spNode = new DatabaseStructureTreeNode { Title = $"{StringTable.GetString445()}{storedProceduresList.Count}{StringTable.GetString122()}" };
                AddNodeToParent(schemaNode, spNode);
                foreach (var sp in storedProceduresList)
                {
                    DatabaseStructureTreeNode spMetadataNode = spNode;
                    DatabaseStructureTreeNode valueToSet = new DatabaseStructureTreeNode
                    {
                        Title = sp.Explorer?.GetTableFullname(sp, true) ?? sp.TableName ?? StringTable.GetString231(),
                        Metadata = sp
                    };

                    AddNodeToParent(spMetadataNode, valueToSet);
                }
            }

            // Views
            var viewsList = schemaMetadata.Views?.OrderBy(v => v.TableName).ToList() ?? [];
            if (viewsList.Count > 0)
            {
                var viewsNode = new DatabaseStructureTreeNode { Title = $"{StringTable.GetString446()}{viewsList.Count}{StringTable.GetString122()}" };
                AddNodeToParent(schemaNode, viewsNode);
                foreach (var view in viewsList)
                {
                    DatabaseStructureTreeNode viewMetadataNode = viewsNode;
                    DatabaseStructureTreeNode valueToSet = new DatabaseStructureTreeNode
                    {
                        Title = view.Explorer?.GetTableFullname(view, true) ?? view.TableName ?? StringTable.GetString231(),
                        Metadata = view
                    };

                    AddNodeToParent(viewMetadataNode, valueToSet);
                }
            }
        }

        // Depths here are: root 0, schema 1, category group 2, table 3, table group 4, column 5.
        // With the default rule (depth < 1) only the root would open, but VisitAll then forces
        // depths 0 to 2 open, so tables and everything below start collapsed. For example, an
        // expandRule returning depth < 4 opens the tables as well, showing their groups.
        rootNode.VisitAll((node, depth) => node.IsExpanded = expandRule?.Invoke(node, depth) ?? depth < 1);

        return rootNode;
    }


    /// <summary>
    /// Parent is set before Add, so any CollectionChanged handler on Children already sees the
    /// child's Parent.
    /// </summary>
    private static void AddNodeToParent(DatabaseStructureTreeNode parent, DatabaseStructureTreeNode child)
    {
        child.Parent = parent;
        parent.Children.Add(child);
    }

    /// <summary>
    /// Builds a column's one-line title: its name, a StringTable prefix, the detail parts joined by
    /// a StringTable separator, and a trailing StringTable string.
    /// </summary>
    private static string ColumnToOneLine(ColumnMetadata column)
    {
        // The parts appear in this order: primary-key marker, foreign-key marker, data type,
        // nullability string, collation, ordinal position, identity definition, default. For
        // example, a primary-key int column that is not nullable, at position 1, gives the PK
        // marker, int, the not-nullable string and 1.
        var detailParts = new List<string>();

        if (column.IsPrimaryKey)
        {
            detailParts.Add(StringTable.GetString447());
        }
        if (column.IsForeignKey)
        {
            detailParts.Add(StringTable.GetString448());
        }

        // DataType is added even when it is null or blank; string.Join writes a null element as
        // empty, which leaves two separators side by side.
        detailParts.Add(column.DataType);
        detailParts.Add(column.IsNullable ? StringTable.GetString450() : StringTable.GetString449());

        if (!string.IsNullOrWhiteSpace(column.Collation))
        {
            detailParts.Add(column.Collation);
        }
        // A position of 0 or below is left out.
        if (column.OrdinalPosition > 0)
        {
            detailParts.Add(column.OrdinalPosition.ToString());
        }
        if (!string.IsNullOrWhiteSpace(column.IdentityDefinition))
        {
            detailParts.Add(column.IdentityDefinition.Trim());
        }

        // The default value is shown only for primary-key columns; other columns never show their
        // default here.
        if (column.IsPrimaryKey && !string.IsNullOrWhiteSpace(column.ColumnDefault))
        {
            detailParts.Add(column.ColumnDefault.Trim());
        }

        return $"{column.ColumnName}{StringTable.GetString451()}{string.Join(StringTable.GetString452(), detailParts)}{StringTable.GetString309()}";
    }
}
