/*
 * Turns a metadata object known only as IMetadata into SQL text by testing its runtime type and
 * passing it to the explorer's overload for that concrete kind. Create, alter, drop and select
 * each repeat the same chain of type tests, and the first test that matches decides the call. An
 * object of any kind a chain does not list, or a null one, ends in NotSupportedException. The
 * class holds no state, so the four methods can be called in any order.
 */
using System;
using VELTETOR.BaseDiff.MetadataExplorer.MetadataExplorers.Base;
using VELTETOR.BaseDiff.MetadataExplorer.Model.MetadataObjects;
using VELTETOR.BaseDiff.MetadataExplorer.Model.MetadataObjects.Base;

namespace VELTETOR.BaseDiff.MetadataExplorer.Extensions
{
   public static class IMetadataExplorerExtension
   {
      /// <summary>
      /// Handles eight kinds: table, column, constraint, index, trigger, function, stored procedure
      /// and view. The pattern variable gives the branch the object already cast to its concrete
      /// type, so each call binds to the typed overload and not back to this method.
      /// </summary>
      public static string GenerateCreateScript(this IMetadataExplorer explorer, IMetadata metadataObject)
      {
         if (metadataObject is TableMetadata t)
            return explorer.GenerateCreateScript(t);
         if (metadataObject is ColumnMetadata c)
            return explorer.GenerateCreateScript(c);
         if (metadataObject is ConstraintMetadata con)
            return explorer.GenerateCreateScript(con);
         if (metadataObject is IndexMetadata i)
            return explorer.GenerateCreateScript(i);
         if (metadataObject is TriggerMetadata tr)
            return explorer.GenerateCreateScript(tr);
         if (metadataObject is FunctionMetadata f)
            return explorer.GenerateCreateScript(f);
         if (metadataObject is StoredProcedureMetadata p)
            return explorer.GenerateCreateScript(p);
         if (metadataObject is ViewMetadata v)
            return explorer.GenerateCreateScript(v);

         // A null argument fails every is-test and ends here; the null-conditional then makes the
         // exception message null instead of raising NullReferenceException.
         throw new NotSupportedException(metadataObject?.GetType().FullName);
      }

      /// <summary>
      /// Same dispatch as the create script; any new metadata kind has to be added to all four
      /// methods, or it throws here. A table has no alter script of its own (its columns,
      /// constraints, indexes and triggers are altered one by one), so it throws too.
      /// </summary>
      public static string GenerateAlterScript(this IMetadataExplorer explorer, IMetadata metadataObject)
      {
         if (metadataObject is TableMetadata t)
            throw new NotSupportedException(t.GetType().FullName);
         if (metadataObject is ColumnMetadata c)
            return explorer.GenerateAlterScript(c);
         if (metadataObject is ConstraintMetadata con)
            return explorer.GenerateAlterScript(con);
         if (metadataObject is IndexMetadata i)
            return explorer.GenerateAlterScript(i);
         if (metadataObject is TriggerMetadata tr)
            return explorer.GenerateAlterScript(tr);
         if (metadataObject is FunctionMetadata f)
            return explorer.GenerateAlterScript(f);
         if (metadataObject is StoredProcedureMetadata p)
            return explorer.GenerateAlterScript(p);
         if (metadataObject is ViewMetadata v)
            return explorer.GenerateAlterScript(v);

         throw new NotSupportedException(metadataObject?.GetType().FullName);
      }

      /// <summary>
      /// Dispatches to the typed drop overloads. Unlike the alter chain, a table gets a drop script
      /// here.
      /// </summary>
      public static string GenerateDropScript(this IMetadataExplorer explorer, IMetadata metadataObject)
      {
         if (metadataObject is TableMetadata t)
            return explorer.GenerateDropScript(t);
         if (metadataObject is ColumnMetadata c)
            return explorer.GenerateDropScript(c);
         if (metadataObject is ConstraintMetadata con)
            return explorer.GenerateDropScript(con);
         if (metadataObject is IndexMetadata i)
            return explorer.GenerateDropScript(i);
         if (metadataObject is TriggerMetadata tr)
            return explorer.GenerateDropScript(tr);
         if (metadataObject is FunctionMetadata f)
            return explorer.GenerateDropScript(f);
         if (metadataObject is StoredProcedureMetadata p)
            return explorer.GenerateDropScript(p);
         if (metadataObject is ViewMetadata v)
            return explorer.GenerateDropScript(v);

         throw new NotSupportedException(metadataObject?.GetType().FullName);
      }

      /// <summary>
      /// Only tables, functions, stored procedures and views are queryable here. Columns,
      /// constraints, indexes and triggers fall through to the exception.
      /// </summary>
      public static string SelectQuery(this IMetadataExplorer explorer, IMetadata metadataObject)
      {
         // Tables are the only branch that passes a row count, fixed at 1000. The other overloads
         // take just the object.
         if (metadataObject is TableMetadata t)
            return explorer.SelectQuery(t, 1000);
         if (metadataObject is FunctionMetadata f)
            return explorer.SelectQuery(f);
         if (metadataObject is StoredProcedureMetadata p)
            return explorer.SelectQuery(p);
         if (metadataObject is ViewMetadata v)
            return explorer.SelectQuery(v);

         throw new NotSupportedException(metadataObject?.GetType().FullName);
      }
   }
}
