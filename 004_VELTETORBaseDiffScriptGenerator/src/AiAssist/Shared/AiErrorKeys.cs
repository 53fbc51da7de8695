/*
 * Fixed string keys for AI error conditions, so callers compare and look up errors through shared
 * constants instead of literals.
 */
namespace VELTETOR.BaseDiff.ScriptGenerator.AiAssist.Shared;

public static class AiErrorKeys
{
    public const string MissingApiKey = "missingApiKey";
    public const string MissingModel = "missingModel";
    public const string HttpError = "httpError";
    public const string UnsupportedProvider = "unsupportedProvider";
    public const string EmptyResponse = "emptyResponse";
}
