using System;
using Avalonia.Controls;
using Avalonia.Interactivity;
using VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Infrastructure.Settings;
using VELTETOR.BaseDiff.ScriptGenerator.AiAssist.Chat;
using VELTETOR.BaseDiff.ScriptGenerator.AiAssist.Shared;

namespace VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Views;

/// <summary>
/// The AI settings dialog: provider, API key, base URL, model, temperature, timeout, system prompt
/// and translation rules. OK saves them through <see cref="AiChatSettings.Save"/> once
/// <see cref="AiChatOptions"/> finds them usable; ShowDialog&lt;bool&gt; gives true when they were
/// saved.
/// </summary>
public partial class AiChatSettingsWindow : Window
{
    public AiChatSettingsWindow()
    {
        InitializeComponent();
        global::App.WindowKeyBinding.BindEnterKey(this, null);

        // Nothing saved yet shows the default provider's settings.
        var options = AiChatSettings.Load() ?? AiChatClientFactory.CreateDefaultOptions();
        if (string.IsNullOrWhiteSpace(options.SystemPrompt))
            options.SetDefaultSystemPrompt();
        if (string.IsNullOrWhiteSpace(options.SqlDialectTranslationRules))
            options.SetDefaultSqlDialectTranslationRules();
        Show(options);

        ResetSystemPromptButton.Click += (_, _) => SystemPromptBox.Text = Defaults().SystemPrompt;
        ResetTranslationRulesButton.Click += (_, _) => TranslationRulesBox.Text = Defaults().SqlDialectTranslationRules;
        OkButton.Click += OnOkClick;
        CancelButton.Click += (_, _) => Close(false);
    }

    private void Show(AiChatOptions options)
    {
        ProviderCombo.SelectedIndex = (int)options.Provider;
        ApiKeyBox.Text = options.ApiKey;
        BaseUrlBox.Text = options.BaseUrl;
        ModelBox.Text = options.Model;
        TemperatureBox.Value = (decimal)options.Temperature;
        TimeoutBox.Value = options.TimeoutSeconds;
        SystemPromptBox.Text = options.SystemPrompt;
        TranslationRulesBox.Text = options.SqlDialectTranslationRules;
    }

    /// <summary>
    /// The options as the dialog's fields give them; blank texts become null.
    /// </summary>
    internal AiChatOptions ReadOptions() => new()
    {
        Provider = (AiProvider)Math.Max(ProviderCombo.SelectedIndex, 0),
        ApiKey = Blank(ApiKeyBox.Text),
        BaseUrl = Blank(BaseUrlBox.Text),
        Model = Blank(ModelBox.Text),
        Temperature = (double)(TemperatureBox.Value ?? 0),
        TimeoutSeconds = (int)(TimeoutBox.Value ?? 0),
        SystemPrompt = Blank(SystemPromptBox.Text),
        SqlDialectTranslationRules = Blank(TranslationRulesBox.Text),
    };

    private static string? Blank(string? text) => string.IsNullOrWhiteSpace(text) ? null : text.Trim();

    private static AiChatOptions Defaults()
    {
        var defaults = new AiChatOptions();
        defaults.SetDefaultSystemPrompt();
        defaults.SetDefaultSqlDialectTranslationRules();
        return defaults;
    }

    /// <summary>
    /// Settings that AiChatOptions does not find usable are not saved; the dialog stays open and
    /// says so.
    /// </summary>
    private void OnOkClick(object? sender, RoutedEventArgs e)
    {
        var options = ReadOptions();
        var error = options.GetConfigurationError();
        if (error != null)
        {
            ValidationText.Text = $"{Lang.Resources.AiChat_Settings_Validation_General} {error}".Trim();
            ValidationText.IsVisible = true;
            return;
        }

        AiChatSettings.Save(options);
        Close(true);
    }
}
