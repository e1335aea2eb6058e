using System.Collections.Generic;
using System.Reflection;

namespace MsgPack
{
	/// <summary>
	/// Caches type fields and their names to improve reflection performance.
	/// </summary>
	public class ReflectionCacheEntry
	{
		public IDictionary<string, FieldInfo> FieldMap { get; private set; }

		private const BindingFlags FieldBindingFlags =
				BindingFlags.Public |
				BindingFlags.NonPublic |
				BindingFlags.Instance |
				BindingFlags.GetField |
				BindingFlags.SetField;

		public ReflectionCacheEntry( System.Type t )
		{
			var fields = t.GetFields( FieldBindingFlags );
			var fieldMap = new Dictionary<string, FieldInfo>( fields.Length );
			
			for( int i = 0; i < fields.Length; i++ )
			{
				var field = fields[i];
				var fieldName = field.Name;

				// Auto-property backing fields are named like "<Name>k__BackingField"; this keeps
				// just "Name" so they match by property name.
				if( fieldName[0] == '<' )
				{
					// This is a backing field; extract only the name.
					int ix;
					// "> 1" requires at least one character between the brackets; otherwise the
					// raw name is kept.
					if( ( ix = fieldName.IndexOf( '>' ) ) > 1 )
						fieldName = fieldName.Substring( 1, ix - 1 );
				}

				// Duplicate names overwrite, so the later field in GetFields order wins.
				fieldMap[fieldName] = field;
			}

			FieldMap = fieldMap;
		}
	}
}
