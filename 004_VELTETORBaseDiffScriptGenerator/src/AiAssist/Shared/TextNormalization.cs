/*
 * Converts CRLF and lone CR to LF; CRLF is replaced first, or it would become two LFs.
 */
using System;

namespace VELTETOR.BaseDiff.ScriptGenerator.AiAssist.Shared;

public static class TextNormalization
{
    public static string NormalizeLineEndings(string text)
        => text.Replace("\r\n", "\n", StringComparison.Ordinal).Replace('\r', '\n');
}
