/*
 * Holds one database table's metadata (its columns, indexes, constraints and triggers) loaded
 * through an IMetadataExplorer, and decides whether two tables match. The explorer constructor
 * always fetches columns, and fetches the other three lists unless the explorer's options skip
 * them. Equals reads its comparison options from this instance's explorer, then compares name
 * fields, list counts and list contents. SetExplorer replaces the explorer and passes it to every
 * child object.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;

using VELTETOR.BaseDiff.MetadataExplorer.Model.MetadataObjects.Base;
using VELTETOR.BaseDiff.MetadataExplorer.MetadataExplorers.Base;
using VELTETOR.BaseDiff.MetadataExplorer.Utils;

namespace VELTETOR.BaseDiff.MetadataExplorer.Model.MetadataObjects
{
    public class TableMetadata : BaseMetadata
    {
        private IReadOnlyList<ColumnMetadata> _columns;
        private IReadOnlyList<IndexMetadata> _indexes;
        private IReadOnlyList<ConstraintMetadata> _constraints;
        private IReadOnlyList<TriggerMetadata> _triggers;

        public IReadOnlyList<ColumnMetadata> Columns
        {
            get => _columns;
            set => _columns = value;
        }
        public IReadOnlyList<IndexMetadata> Indexes
        {
            get => _indexes;
            set => _indexes = value;
        }
        public IReadOnlyList<ConstraintMetadata> Constraints
        {
            get => _constraints;
            set => _constraints = value;
        }
        public IReadOnlyList<TriggerMetadata> Triggers
        {
            get => _triggers;
            set => _triggers = value;
        }

        /// <summary>
        /// Leaves all four lists null; Equals and SetExplorer read their Count or enumerate them,
        /// so they must be assigned first.
        /// </summary>
        public TableMetadata() : base() 
        { 

        }

        public TableMetadata(IMetadataExplorer explorer, string schemaName, string tableName) : base(explorer, schemaName, tableName)
        {
            Columns = explorer.GetColumns(schemaName, tableName);
            // A skipped list becomes empty rather than null, so its count compares as 0 and its
            // loops in Equals do nothing.
            Indexes = (!explorer.MetadataOptions.SkipTableIndexes) ? explorer.GetIndexes(schemaName, tableName) : [];
            Constraints = (!explorer.MetadataOptions.SkipTableConstraints) ? explorer.GetConstraints(schemaName, tableName) : [];
            Triggers = (!explorer.MetadataOptions.SkipTableTriggers) ? explorer.GetTriggers(schemaName, tableName) : [];
        }

        public override bool Equals(object obj)
        {
            // Exact type match, so an instance of a derived class never equals a plain
            // TableMetadata.
            if (obj is null || GetType() != obj?.GetType())
            {
                return false;
            }

            var compareObj = (TableMetadata)obj;

            // Options come from this instance's explorer only, so a.Equals(b) and b.Equals(a) can
            // differ when the two hold explorers with different options.
            var metadataOptions = Explorer.MetadataOptions;

            // The schema name is not compared when SkipSchemaName is set, and
            // IgnoreCaseSensitivity decides how table names compare. The count checks reject
            // mismatched lists before any element-by-element search.
            var sameAttributes =
                StringComparisonHelper.EqualsUnlessSkipped(metadataOptions.SkipSchemaName, SchemaName, compareObj.SchemaName) &&
                StringComparisonHelper.EqualsString(metadataOptions.IgnoreCaseSensitivity, TableName, compareObj.TableName) &&
                Columns.Count == compareObj.Columns.Count
                && Constraints.Count == compareObj.Constraints.Count 
                && Indexes.Count == compareObj.Indexes.Count 
                && Triggers.Count == compareObj.Triggers.Count
            ;

            if (sameAttributes)
            {
                // Each list is checked for containment in both directions, so order is ignored.
                // With equal counts, duplicates can still pass: columns [A, A, B] against [A, B,
                // B] match, because every element finds some equal partner on the other side.
                foreach (var col in Columns)
                {
                    if (!compareObj.Columns.Any(c => c.Equals(col)))
                    {
                        return false;
                    }
                }

                foreach (var col in compareObj.Columns)
                {
                    if (!Columns.Any(c => c.Equals(col)))
                    {
                        return false;
                    }
                }

                foreach (var cons in Constraints)
                {
                    if (!compareObj.Constraints.Any(c => c.Equals(cons)))
                    {
                        return false;
                    }
                }

                foreach (var cons in compareObj.Constraints)
                {
                    if (!Constraints.Any(c => c.Equals(cons)))
                    {
                        return false;
                    }
                }

                foreach (var ind in Indexes)
                {
                    if (!compareObj.Indexes.Any(c => c.Equals(ind)))
                    {
                        return false;
                    }
                }

                foreach (var ind in compareObj.Indexes)
                {
                    if (!Indexes.Any(c => c.Equals(ind)))
                    {
                        return false;
                    }
                }

                foreach (var trigger in Triggers)
                {
                    if (!compareObj.Triggers.Any(c => c.Equals(trigger)))
                    {
                        return false;
                    }
                }

                foreach (var trigger in compareObj.Triggers)
                {
                    if (!Triggers.Any(c => c.Equals(trigger)))
                    {
                        return false;
                    }
                }

            }

            // True here means the names matched, the counts matched and all eight containment
            // loops found a match for every element.
            return sameAttributes;
        }

        public override void SetExplorer(IMetadataExplorer explorer)
        {
            // Throws before anything is assigned, so on null input neither this table nor its
            // children change.
            if (explorer == null)
            {
                throw new ArgumentNullException(nameof(explorer));
            }

            // The same explorer instance is passed to every column, constraint, index and trigger
            // below.
            Explorer = explorer;
            foreach (var column in Columns)
            {
                column.SetExplorer(Explorer);
            }
            foreach (var constraint in Constraints)
            {
                constraint.SetExplorer(Explorer);
            }
            foreach (var index in Indexes)
            {
                index.SetExplorer(Explorer);
            }
            foreach (var trigger in Triggers)
            {
                trigger.SetExplorer(Explorer);
            }
        }
    }
}
