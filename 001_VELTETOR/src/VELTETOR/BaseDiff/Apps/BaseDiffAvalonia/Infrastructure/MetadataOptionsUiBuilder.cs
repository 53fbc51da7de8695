/*
 * Builds an options panel by reflecting over MetadataOptions. BuildInto selects the writable bool
 * properties, groups and sorts them, and calls BuildCheckBox for each one. BuildCheckBox resolves
 * label and tooltip keys through GetNameResourceKey, GetDescriptionResourceKey and the lookup
 * tables. Each control binds by property name against the options object placed in the panel's
 * DataContext, so edits flow back to that same instance.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Lang;
using VELTETOR.BaseDiff.MetadataExplorer.Model;

namespace VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Infrastructure;

public static class MetadataOptionsUiBuilder
{
    // Every MetadataOptions bool becomes a CheckBox bound to it, grouped into an Expander per
    // Category (via a [Category] attribute, falling back to "Other"), with a tooltip from
    // [Description].
    private static readonly Dictionary<string, string> CategoryResources = new()
    {
        ["Filter"] = nameof(Resources.MetadataOptionsCategory_Filter),
        ["General"] = nameof(Resources.MetadataOptionsCategory_General),
        ["Compare"] = nameof(Resources.MetadataOptionsCategory_Compare),
        ["Validate"] = nameof(Resources.MetadataOptionsCategory_Validate),
        ["Generation"] = nameof(Resources.MetadataOptionsCategory_Generation),
        ["Restore"] = nameof(Resources.MetadataOptionsCategory_Restore),
        ["Formatting"] = nameof(Resources.MetadataOptionsCategory_Formatting),
        ["ObfuscateData"] = nameof(Resources.MetadataOptionsCategory_ObfuscateData),
        ["Report"] = nameof(Resources.MetadataOptionsCategory_Report),
        ["CollectData"] = nameof(Resources.MetadataOptionsCategory_CollectData),
        ["SchemaEvolution"] = nameof(Resources.MetadataOptionsCategory_SchemaEvolution),
        ["TestData"] = nameof(Resources.MetadataOptionsCategory_TestData),
        ["Documentation"] = nameof(Resources.MetadataOptionsCategory_Documentation),
    };

    /// <summary>
    /// Overrides the default name key "MetadataOption_" plus property name; the three
    /// DestroyAndRecreate flags share one name key, so they show the same label.
    /// </summary>
    private static readonly Dictionary<string, string> PropertyResources = new()
    {
        ["IdentifyPeopleByKeyWords"] = nameof(Resources.MetadataOption_IdentifyPeopleByKeyWords_Name),
        ["Integer"] = nameof(Resources.MetadataOption_Integer_Name),
        ["DestroyAndRecreateFK"] = "MetadataOption_DestroyAndRecreate_Name",
        ["DestroyAndRecreateTriggers"] = "MetadataOption_DestroyAndRecreate_Name",
        ["DestroyAndRecreatePKAndUniqueConstraints"] = "MetadataOption_DestroyAndRecreate_Name",
        ["People"] = nameof(Resources.MetadataOption_People_Name),
        ["Date"] = nameof(Resources.MetadataOption_Date_Name),
        ["Money"] = nameof(Resources.MetadataOption_Money_Name),
        ["Float"] = nameof(Resources.MetadataOption_Float_Name),
        ["Percentage"] = nameof(Resources.MetadataOption_Percentage_Name),
        ["NationalNumber"] = nameof(Resources.MetadataOption_NationalNumber_Name),
        ["Passport"] = nameof(Resources.MetadataOption_Passport_Name),
        ["FiscalNumber"] = nameof(Resources.MetadataOption_FiscalNumber_Name),
        ["SqlFormatting"] = nameof(Resources.MetadataOption_SqlFormatting_Name),
        ["SaveHistoryOfChangesOnPeople"] = nameof(Resources.MetadataOption_SaveHistoryOfChangesOnPeople_Name),
        ["DestroyAndRecreateViews"] = nameof(Resources.MetadataOption_DestroyAndRecreateViews_Name),
        ["Text"] = "MetadataOption_Text_Name",
    };

    /// <summary>
    /// Consulted only for descriptions: for these flags the tooltip key is each one's own name
    /// resource, which tells apart checkboxes sharing a label. For DestroyAndRecreateFK the label
    /// key is MetadataOption_DestroyAndRecreate_Name and the tooltip key is
    /// MetadataOption_DestroyAndRecreateFK_Name.
    /// </summary>
    private static readonly Dictionary<string, string> NestedChildPropertyResources = new()
    {
        ["DestroyAndRecreateFK"] = nameof(Resources.MetadataOption_DestroyAndRecreateFK_Name),
        ["DestroyAndRecreateTriggers"] = nameof(Resources.MetadataOption_DestroyAndRecreateTriggers_Name),
        ["DestroyAndRecreatePKAndUniqueConstraints"] = nameof(Resources.MetadataOption_DestroyAndRecreatePKAndUniqueConstraints_Name),
    };

    public static void BuildInto(StackPanel target, MetadataOptions options)
    {
        ArgumentNullException.ThrowIfNull(target);
        ArgumentNullException.ThrowIfNull(options);

        // Clearing first lets a repeat call replace earlier controls instead of appending; setting
        // DataContext on the panel lets each child binding resolve its path against options by
        // inheritance.
        target.Children.Clear();
        target.DataContext = options;

        // Only public instance properties typed exactly bool with getter and setter qualify, so
        // bool? and read-only flags are skipped; a property without [Category] goes to "Other".
        var properties = typeof(MetadataOptions).GetProperties(BindingFlags.Public | BindingFlags.Instance)
            .Where(p => p.PropertyType == typeof(bool) && p is { CanRead: true, CanWrite: true })
            .Select(p => (Property: p, Category: p.GetCustomAttribute<CategoryAttribute>()?.Category ?? "Other"))
            .ToList();

        // Ordinal sorting is culture-independent and puts uppercase before lowercase; CollectData
        // precedes Compare because 'l' is below 'm'.
        foreach (var group in properties.GroupBy(p => p.Category, StringComparer.Ordinal).OrderBy(g => g.Key, StringComparer.Ordinal))
        {
            // Only the Filter group starts expanded.
            var expander = new Expander
            {
                HorizontalAlignment = Avalonia.Layout.HorizontalAlignment.Stretch,
                IsExpanded = group.Key == "Filter",
                Header = GetCategoryLabel(group.Key),
            };

            var content = new StackPanel { Spacing = 4, Margin = new Avalonia.Thickness(8, 4) };
            foreach (var item in group.OrderBy(p => p.Property.Name, StringComparer.Ordinal))
            {
                content.Children.Add(BuildCheckBox(item.Property));
            }

            expander.Content = content;
            target.Children.Add(expander);
        }
    }

    /// <summary>
    /// Returns the localized header only when the category is mapped and its resource is non-empty;
    /// otherwise the raw key, so "Other" shows as written.
    /// </summary>
    private static string GetCategoryLabel(string category)
    {
        return CategoryResources.TryGetValue(category, out var resourceName)
            && Resources.ResourceManager.GetString(resourceName, Resources.Culture) is { Length: > 0 } label
            ? label
            : category;
    }

    private static CheckBox BuildCheckBox(PropertyInfo property)
    {
        var nameResourceKey = GetNameResourceKey(property.Name);
        var descriptionResourceKey = GetDescriptionResourceKey(property.Name, nameResourceKey);

        // Falls back from resource to [DisplayName] to property name; only a missing (null)
        // resource falls through, so an empty resource string is shown as is.
        var displayName = Resources.ResourceManager.GetString(nameResourceKey, Resources.Culture)
            ?? property.GetCustomAttribute<DisplayNameAttribute>()?.DisplayName
            ?? property.Name;
        // No final fallback here, so description may be null.
        var description = Resources.ResourceManager.GetString(descriptionResourceKey, Resources.Culture)
            ?? property.GetCustomAttribute<DescriptionAttribute>()?.Description;

        var checkBox = new CheckBox
        {
            Content = displayName,
        };

        // No tooltip is attached when neither resource nor [Description] supplies text.
        if (!string.IsNullOrEmpty(description))
        {
            ToolTip.SetTip(checkBox, description);
        }

        // TwoWay so toggling writes back to the matching property on the DataContext options
        // object.
        checkBox.Bind(
            ToggleButton.IsCheckedProperty,
            new Avalonia.Data.Binding(property.Name) { Mode = Avalonia.Data.BindingMode.TwoWay });

        return checkBox;
    }

    /// <summary>
    /// Example: unmapped property Foo yields MetadataOption_Foo, and its description key becomes
    /// MetadataOption_Foo_Description.
    /// </summary>
    private static string GetNameResourceKey(string propertyName)
    {
        return PropertyResources.TryGetValue(propertyName, out var resourceKey)
            ? resourceKey
            : "MetadataOption_" + propertyName;
    }

    /// <summary>
    /// Ordinary flags append _Description to the name key; mapped nested flags return their own
    /// name resource, with no suffix.
    /// </summary>
    private static string GetDescriptionResourceKey(string propertyName, string defaultNameResourceKey)
    {
        if (NestedChildPropertyResources.TryGetValue(propertyName, out var resourceKey))
        {
            return resourceKey;
        }

        return defaultNameResourceKey + "_Description";
    }
}
