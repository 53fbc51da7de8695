/*
 * Translates the SQL of the update script currently shown in the editor into another dialect
 * through an LLM, then writes the result back as the custom script. The constructor wires two
 * buttons and the owner window's Closing event once. The host supplies delegates that read the
 * project, the item and the editor text, and that apply the result. A click runs
 * RunTranslateAsync, which checks the input, confirms any overwrite and loads the AI settings
 * before calling the translator under a cancellation token. Closing the window cancels that token.
 * While the call runs, busy state disables both buttons and drives the host's overlay.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using App;
using Avalonia.Controls;
using Avalonia.Input;
using VELTETOR.BaseDiff.ScriptGenerator;
using VELTETOR.BaseDiff.ScriptGenerator.AiAssist.Dialect;
using VELTETOR.BaseDiff.ScriptGenerator.AiAssist.Shared;
using VELTETOR.BaseDiff.ScriptGenerator.Model.ScriptItems;
using VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Infrastructure.Settings;
using VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Lang;
using VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Views;

namespace VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Infrastructure;

/// <summary>Перевод SQL во вкладке «Обновления» через LLM (Postgres / MSSQL).</summary>
public sealed class UpdateScriptEditorAiTranslationController
{
   private readonly Window owner;
   private readonly Button btnToPostgres;
   private readonly Button btnToMssql;
   private readonly Func<ICompareProject?> getCompareProject;
   private readonly Func<IUpdateScriptItem?> getItem;
   private readonly Func<string> getCustomEditorText;
   private readonly Action syncCustomEditorToItem;
   private readonly Action<string> applyCustomScript;
   private readonly Action afterCustomScriptApplied;
   private readonly Action<bool, string?> setBusyOverlay;

   /// <summary>
   /// One source per translation run. It is replaced at the start of each run and cancelled and
   /// cleared when the window closes.
   /// </summary>
   private CancellationTokenSource? cts;
   /// <summary>
   /// Changed only through SetBusy, so the overlay and button state always follow it.
   /// </summary>
   private bool isBusy;

   public UpdateScriptEditorAiTranslationController(
      Window owner,
      Button btnToPostgres,
      Button btnToMssql,
      Func<ICompareProject?> getCompareProject,
      Func<IUpdateScriptItem?> getItem,
      Func<string> getCustomEditorText,
      Action syncCustomEditorToItem,
      Action<string> applyCustomScript,
      Action afterCustomScriptApplied,
      Action<bool, string?> setBusyOverlay)
   {
      this.owner = owner;
      this.btnToPostgres = btnToPostgres;
      this.btnToMssql = btnToMssql;
      this.getCompareProject = getCompareProject;
      this.getItem = getItem;
      this.getCustomEditorText = getCustomEditorText;
      this.syncCustomEditorToItem = syncCustomEditorToItem;
      this.applyCustomScript = applyCustomScript;
      this.afterCustomScriptApplied = afterCustomScriptApplied;
      this.setBusyOverlay = setBusyOverlay;

      btnToPostgres.Click += OnTranslatePostgresClick;
      btnToMssql.Click += OnTranslateMssqlClick;
      owner.Closing += OnOwnerClosing;
   }

   /// <summary>
   /// Visibility depends only on a compare project being available. Enabling also needs an idle
   /// controller and non-blank source, for example a blank editor over an item with no resolvable
   /// script disables both buttons. Within this class, only SetBusy calls this method.
   /// </summary>
   public void RefreshButtonsState()
   {
      ICompareProject? project = getCompareProject();
      IUpdateScriptItem? item = getItem();
      bool hasSource = !string.IsNullOrWhiteSpace(ResolveSource(item));
      bool canTranslate = SqlDialectTranslationUi.HasCompareProject(project);

      btnToPostgres.IsVisible = canTranslate;
      btnToMssql.IsVisible = canTranslate;
      btnToPostgres.IsEnabled = !isBusy && hasSource;
      btnToMssql.IsEnabled = !isBusy && hasSource;
   }

   private async Task RunTranslateAsync(SqlDialectTranslation translation)
   {
      // Guards against a second click that arrives before the buttons become disabled.
      if (isBusy)
         return;

      ICompareProject? project = getCompareProject();
      IUpdateScriptItem? item = getItem();
      if (project == null || item == null || !SqlDialectTranslationUi.HasCompareProject(project))
         return;

      // Pushes the editor text into the item first, so the item-based source fallback sees the
      // latest edits.
      syncCustomEditorToItem();
      string source = ResolveSource(item);
      if (string.IsNullOrWhiteSpace(source))
      {
         await MessageDialog.ShowWarning(
               owner,
               Resources.UpdateScriptsEditor_Translate_EmptySource,
               Resources.AiChat_Title)
            .ConfigureAwait(true);
         return;
      }

      // Non-blank editor text is also what ResolveSource returned as the source. Applying the
      // translation replaces it, so the user must agree first.
      if (!string.IsNullOrWhiteSpace(getCustomEditorText()))
      {
         bool overwrite = await MessageDialog.ShowYesNo(
               owner,
               Resources.UpdateScriptsEditor_Translate_ConfirmOverwrite,
               Resources.UpdateScriptsEditor_Translate_Title,
               MessageDialogKind.Information)
            .ConfigureAwait(true);
         if (!overwrite)
            return;
      }

      AiChatOptions? options = await LoadOptionsAsync().ConfigureAwait(true);
      if (options == null)
         return;

      // Drops the source left over from an earlier finished run before creating a fresh one.
      cts?.Cancel();
      cts?.Dispose();
      cts = new CancellationTokenSource();
      CancellationToken cancellationToken = cts.Token;

      SetBusy(true);
      try
      {
         string translated = await UpdateScriptAiTranslator.TranslateAsync(
               source,
               SqlDialectTranslationTargets.GetTargetDialect(translation),
               options,
               cancellationToken)
            .ConfigureAwait(true);

         applyCustomScript(translated);
         afterCustomScriptApplied();
      }
      catch (OperationCanceledException)
      {
         // окно закрыто — перевод отменён
      }
      catch (Exception ex)
      {
         await MessageDialog.ShowWarning(owner, AiErrorMessages.GetErrorMessage(ex), Resources.AiChat_Title)
            .ConfigureAwait(true);
      }
      finally
      {
         // Runs on success, error and cancellation alike, so the buttons and overlay always return
         // to idle.
         SetBusy(false);
      }
   }

   private void SetBusy(bool busy)
   {
      isBusy = busy;
      // The label is passed only while busy. Null accompanies the overlay being cleared.
      setBusyOverlay(busy, busy ? Resources.UpdateScriptsEditor_Translate_Busy_Label : null);
      RefreshButtonsState();
   }

   private async Task<AiChatOptions?> LoadOptionsAsync()
   {
      AiChatOptions? settings = AiChatSettings.Load();
      // A null result and an unconfigured result both fall through to the warning. The message
      // builder receives the settings even when they are null.
      if (settings is { } configured && configured.IsConfigured())
         return configured;

      await MessageDialog.ShowWarning(
            owner,
            AiErrorMessages.GetConfigurationMessage(settings),
            Resources.AiChat_Title)
         .ConfigureAwait(true);
      return null;
   }

   /// <summary>
   /// Trimmed editor text takes priority. For example, an editor holding only spaces and newlines
   /// trims to empty, so the item's own script is used instead. A null item yields an empty string.
   /// </summary>
   private string ResolveSource(IUpdateScriptItem? item)
   {
      string custom = getCustomEditorText()?.Trim() ?? string.Empty;
      if (!string.IsNullOrEmpty(custom))
         return custom;

      return item == null
         ? string.Empty
         : UpdateScriptAiTranslator.ResolveSourceFromItem(item);
   }

   /// <summary>
   /// The task is discarded, so the handler returns at once. ConfigureAwait(true) keeps the later
   /// steps on the UI context.
   /// </summary>
   private void OnTranslatePostgresClick(object? sender, Avalonia.Interactivity.RoutedEventArgs e)
      => _ = RunTranslateAsync(SqlDialectTranslation.ToPostgreSql);

   private void OnTranslateMssqlClick(object? sender, Avalonia.Interactivity.RoutedEventArgs e)
      => _ = RunTranslateAsync(SqlDialectTranslation.ToMssql);

   /// <summary>
   /// Cancels any running request. Nulling the field means later calls never touch the disposed
   /// source.
   /// </summary>
   private void OnOwnerClosing(object? sender, WindowClosingEventArgs e)
   {
      cts?.Cancel();
      cts?.Dispose();
      cts = null;
   }
}
