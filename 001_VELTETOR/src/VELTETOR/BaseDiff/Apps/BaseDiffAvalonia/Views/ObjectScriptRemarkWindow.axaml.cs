using System;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.Threading;
using VELTETOR.BaseDiff.ScriptGenerator.Model;

namespace VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Views;

public class ObjectScriptRemarkWindow : Window
{
	private ObjectScript? objectScript;

	[GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "12.0.4.0")]
	internal TextBlock ObjectNameBlock;

	[GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "12.0.4.0")]
	internal TextBox RemarkBox;

	[GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "12.0.4.0")]
	internal Button ClearButton;

	[GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "12.0.4.0")]
	internal Button CloseButton;

	[GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "12.0.4.0")]
	internal Button CancelButton;

	public ObjectScriptRemarkWindow()
	{
		InitializeComponent();

		global::App.WindowKeyBinding.BindEnterKey(this, null);

		// Set focus to textbox when window is opened
		Opened += OnWindowOpened;

		CloseButton.Click += OnCloseButtonClick;
		CancelButton.Click += OnCancelButtonClick;
		ClearButton.Click += OnClearButtonClick;
		RemarkBox.TextChanged += OnRemarkTextChanged;
	}

	private void UpdateClearButtonState()
	{
		// Enable clear only if there's text
		ClearButton.IsEnabled = !string.IsNullOrWhiteSpace(RemarkBox.Text);
	}

	public void SetData(ObjectScript objectScript)
	{
		this.objectScript = objectScript;
		this.Title = string.Format(VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Lang.Resources.ObjectScriptRemark_TitleForObject, objectScript.ObjectFullname);
		ObjectNameBlock.Text = objectScript.ObjectFullname;
		RemarkBox.Text = objectScript.Remark ?? string.Empty;
		UpdateClearButtonState();
	}

	[GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "12.0.4.0")]
	[ExcludeFromCodeCoverage]
	public void InitializeComponent(bool loadXaml = true)
	{
		if (loadXaml)
		{
			AvaloniaXamlLoader.Load(this);
		}
		INameScope nameScope = this.FindNameScope();
		ObjectNameBlock = nameScope?.Find<TextBlock>("lblObjectName");
		RemarkBox = nameScope?.Find<TextBox>("txtRemark");
		ClearButton = nameScope?.Find<Button>("btnClear");
		CloseButton = nameScope?.Find<Button>("btnClose");
		CancelButton = nameScope?.Find<Button>("btnCancel");
	}

	private void OnWindowOpened(object? sender, EventArgs e)
	{
		// Use UI thread dispatcher to ensure focus is set after window is fully rendered
		Dispatcher.UIThread.Post(() =>
		{
			RemarkBox.Focus();
		}, DispatcherPriority.Loaded);
	}

	private void OnCloseButtonClick(object? sender, RoutedEventArgs e)
	{
		// Save the remark to the ObjectScript
		if (objectScript != null)
		{
			objectScript.Remark = RemarkBox.Text ?? string.Empty;
		}
		this.Close();
	}

	private void OnCancelButtonClick(object? sender, RoutedEventArgs e)
	{
		this.Close();
	}

	private void OnClearButtonClick(object? sender, RoutedEventArgs e)
	{
		RemarkBox.Text = string.Empty;
	}

	private void OnRemarkTextChanged(object? sender, TextChangedEventArgs e)
	{
		UpdateClearButtonState();
	}
}
