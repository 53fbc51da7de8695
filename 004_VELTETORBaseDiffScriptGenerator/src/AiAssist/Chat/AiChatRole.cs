/*
 * Marks who wrote a chat message: the user or the AI.
 */
namespace VELTETOR.BaseDiff.ScriptGenerator.AiAssist.Chat;

public enum AiChatRole
{
    You,
    Ai
}
