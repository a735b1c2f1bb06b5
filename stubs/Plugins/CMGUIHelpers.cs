// Stand-in for CMGUIHelpers: the editor attribute that names a custom field renderer (no effect at run time).
using System;

namespace CMGUIHelpers
{
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class CustomRenderFieldAttribute : Attribute
	{
		public CustomRenderFieldAttribute(string typeName, string callbackName) { }
	}
}
