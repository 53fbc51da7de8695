/*
 * Equality helpers for comparisons that can be switched off. Each EqualsUnlessSkipped overload
 * returns true at once when skipComparison is set, and otherwise compares the two values.
 * EqualsString chooses between an ordinal case-insensitive comparison and an exact one.
 */
using System;

namespace VELTETOR.BaseDiff.MetadataExplorer.Utils
{
    public static class StringComparisonHelper
    {
        // ============================================================
        // STRING / LAMBDA
        // ============================================================
        public static bool EqualsUnlessSkipped(
            bool skipComparison,
            Func<bool> areEqual)
        {
            // The || short-circuits, so when skipping, areEqual is never invoked and its cost or
            // exceptions are avoided.
            return skipComparison || areEqual();
        }

        // ============================================================
        // STRING
        // ============================================================
        public static bool EqualsUnlessSkipped(
            bool skipComparison,
            string? left,
            string? right)
        {
            // String == compares the contents ordinally and case-sensitively. Two nulls are equal,
            // but null and "" are not.
            return skipComparison || left == right;
        }

        // ============================================================
        // INT
        // ============================================================
        public static bool EqualsUnlessSkipped(
            bool skipComparison,
            int left,
            int right)
        {
            return skipComparison || left == right;
        }

        // ============================================================
        // BOOL
        // ============================================================
        public static bool EqualsUnlessSkipped(
            bool skipComparison,
            bool left,
            bool right)
        {
            return skipComparison || left == right;
        }

        public static bool EqualsString(
            bool ignoreCaseSensitivity,
            string? left,
            string? right)
        {
            if (ignoreCaseSensitivity)
            {
                // OrdinalIgnoreCase makes "Id" and "ID" equal. A null equals only another null.
                return string.Equals(
                    left,
                    right,
                    StringComparison.OrdinalIgnoreCase);
            }

            // Without the flag, the comparison is exact, so "Id" and "ID" differ.
            return left == right;
        }
    }
}
