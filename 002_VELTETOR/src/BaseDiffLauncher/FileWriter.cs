/*
 * Writes text to a file, creating the file's parent folder first when the path names one.
 */
using System.Text;

namespace BaseDiffLauncher;

static class FileWriter
{
    public static async Task WriteTextAsync(string path, string content, Encoding encoding)
    {
        // Blank and whitespace-only paths are also rejected with ArgumentNullException, not just
        // null.
        if (string.IsNullOrWhiteSpace(path))
        {
            throw new ArgumentNullException(nameof(path));
        }

        // A bare file name has no directory part, so folder creation is skipped and the path is
        // resolved against the current directory.
        var directoryNameFromPathFile = Path.GetDirectoryName(path);
        if (!string.IsNullOrWhiteSpace(directoryNameFromPathFile))
        {
            if (!Directory.Exists(directoryNameFromPathFile))
            {
                Directory.CreateDirectory(directoryNameFromPathFile);
            }
        }

        await File.WriteAllTextAsync(path, content, encoding);
    }
}
