/*
 * The three AI backends a chat client can be set up for.
 */
namespace VELTETOR.BaseDiff.ScriptGenerator.AiAssist.Shared;

public enum AiProvider
{
    OpenAi,
    Ollama,
    Kimi
}
