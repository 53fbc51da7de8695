using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace VELTETOR.BaseDiff.Tools.BaseDiffConsole.Utils;

/// <summary>
/// Support methods for working with files.
/// </summary>
internal static class FileUtils
{
    /// <summary>
    /// Asynchronously writes the entire content of a file.
    /// </summary>
    /// <param name="filePath">The file to write to.</param>
    /// <param name="content">The content to write to the file.</param>
    /// <param name="encoding">The encoding to use.</param>
    /// <exception cref="ArgumentNullException">Thrown when <paramref name="filePath"/> is <c>null</c>.</exception>
    public static async Task WriteAllContentAsync(String filePath, String content, Encoding encoding)
    {
        // Whitespace-only paths are also rejected with ArgumentNullException.
        if (String.IsNullOrWhiteSpace(filePath))
        {
            throw new ArgumentNullException(nameof(filePath));
        }

        // For a bare file name the directory is empty, so nothing is created and the file goes to
        // the current directory.
        var directory = Path.GetDirectoryName(filePath);
        if (!String.IsNullOrWhiteSpace(directory) && !Directory.Exists(directory))
        {
            Directory.CreateDirectory(directory);
        }

        // An existing file is overwritten.
        await File.WriteAllTextAsync(filePath, content, encoding);
    }
}
