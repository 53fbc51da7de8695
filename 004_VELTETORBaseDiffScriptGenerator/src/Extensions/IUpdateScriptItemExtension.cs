using System.Collections.Generic;
using System.Linq;

using VELTETOR.BaseDiff.ScriptGenerator.Model.ScriptItems;

namespace VELTETOR.BaseDiff.ScriptGenerator.Extensions
{
	public static class IUpdateScriptItemExtension
	{
		/// <summary>
		/// An item matches when schema, name and title agree; in that case only the generated
		/// script is replaced, and the existing hand edit stays.
		/// </summary>
		public static void AddOrUpdateGeneratedPart<T>(this List<T> list, T item) where T : IUpdateScriptItem
		{
			T nodeToChange = list.FirstOrDefault(b =>
				b.SchemaName == item.SchemaName &&
				b.ObjectFullname == item.ObjectFullname &&
				b.Title == item.Title);
				
			if(nodeToChange == null)
				list.Add(item);
			else
			{
				nodeToChange.UpdateScriptGenerated = item.UpdateScriptGenerated;
			}
		}
	}
}
