/*
 * Carries an error key as the exception message, together with an optional HTTP status code, an
 * optional response body and an optional inner exception.
 */
namespace VELTETOR.BaseDiff.ScriptGenerator.AiAssist.Shared;

public sealed class AiClientException(
	string errorKey,
	int? httpStatusCode = null,
	string? httpResponseBody = null,
	Exception? innerException = null)
	: Exception(errorKey, innerException)
{
	#region Public properties

	public string ErrorKey { get; } = errorKey;

	public int? HttpStatusCode { get; } = httpStatusCode;

	public string? HttpResponseBody { get; } = httpResponseBody;

	#endregion
}
