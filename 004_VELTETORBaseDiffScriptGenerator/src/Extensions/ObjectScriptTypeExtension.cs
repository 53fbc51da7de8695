/*
 * Maps each of four ObjectScriptType values (table, function, stored procedure, view) to its own
 * ChatStrings text. Any other value throws NotSupportedException, with the enum value's name as
 * the message.
 */
using System;

using VELTETOR.BaseDiff.ScriptGenerator.Model.Types;

namespace VELTETOR.BaseDiff.ScriptGenerator.Extensions
{
	public static class ObjectScriptTypeExtension
	{
		public static string GetFriendlyName(this ObjectScriptType objectScriptType)
		{
			switch (objectScriptType)
			{
				case ObjectScriptType.TABLE:
					return ChatStrings.T();
				case ObjectScriptType.FUNCTION:
					return ChatStrings.t();
				case ObjectScriptType.STORED_PROCEDURE:
					return ChatStrings.U();
				case ObjectScriptType.VIEW:
					return ChatStrings.u();
				default:
					throw new NotSupportedException(objectScriptType.ToString());
			}
		}

	}
}
