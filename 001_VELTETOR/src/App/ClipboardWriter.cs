/*
 * Copies text to the clipboard by piping it as UTF-8 into an external command chosen per operating
 * system. Windows and unrecognized platforms get false without running anything.
 */
using System.Diagnostics;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using App.Text;

namespace App;

internal static class ClipboardWriter
{
	/// <summary>
	/// On Linux the || chain stops at the first command exiting 0. The first command runs only when
	/// its environment variable is non-empty, so otherwise the second is tried, then the third.
	/// </summary>
	public static async Task<bool> CopyToClipboardAsync(string text, CancellationToken cancellationToken = default) => System.OperatingSystem.IsWindows() ? false : (System.OperatingSystem.IsMacOS() ? await RunCommandAsync(StringTable.kj(), [], text, cancellationToken).ConfigureAwait(false) : (System.OperatingSystem.IsLinux() ? ((!string.IsNullOrEmpty(System.Environment.GetEnvironmentVariable(StringTable.kK())) && await RunCommandAsync(StringTable.kk(), [], text, cancellationToken).ConfigureAwait(false)) || await RunCommandAsync(StringTable.kL(), [StringTable.kl(), StringTable.kM()], text, cancellationToken).ConfigureAwait(false) || await RunCommandAsync(StringTable.km(), [StringTable.kN(), StringTable.kn()], text, cancellationToken).ConfigureAwait(false)) : false));

	/// <summary>
	/// Any exception, including cancellation, is caught and returned as false.
	/// </summary>
	private static async Task<bool> RunCommandAsync(string fileName, string[] arguments, string input, CancellationToken cancellationToken)
	{
		try
		{
			using var process = new Process
			{
				StartInfo = new ProcessStartInfo { FileName = fileName, RedirectStandardInput = true, RedirectStandardError = true, RedirectStandardOutput = true, UseShellExecute = false, CreateNoWindow = true }
			};
			foreach (var argument in arguments) process.StartInfo.ArgumentList.Add(argument);

			process.Start();
			var bytes = Encoding.UTF8.GetBytes(input);
			await process.StandardInput.BaseStream.WriteAsync(bytes, cancellationToken).ConfigureAwait(false);
			// Closing stdin sends end of input; a command reading until then would otherwise never
			// exit and the wait would hang.
			process.StandardInput.Close();
			await process.WaitForExitAsync(cancellationToken).ConfigureAwait(false);

			return process.ExitCode is 0;
		}
		catch { return false; }
	}
}
