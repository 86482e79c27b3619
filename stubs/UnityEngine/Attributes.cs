// Stand-in for UnityEngine's script attributes (Unity is not available here): the inspector and
// component attributes the game puts on its classes and fields. They carry their arguments only;
// the player reads SerializeField/HideInInspector by reflection when it fills serialized references.
using System;

namespace UnityEngine
{
	// Marks a non-public field as serialized. The game also puts it on a property, so it is not
	// limited to fields.
	[AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
	public sealed class SerializeField : Attribute
	{
	}

	// A serialized field that the inspector does not show.
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
	public sealed class HideInInspector : Attribute
	{
	}

	// An inspector heading above a field.
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public class HeaderAttribute : Attribute
	{
		public readonly string header;

		public HeaderAttribute(string header)
		{
			this.header = header;
		}
	}

	// An inspector slider limit for a numeric field.
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
	public sealed class RangeAttribute : Attribute
	{
		public readonly float min;
		public readonly float max;

		public RangeAttribute(float min, float max)
		{
			this.min = min;
			this.max = max;
		}
	}

	// The script also runs in the editor; nothing to do without an editor.
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
	public sealed class ExecuteInEditMode : Attribute
	{
	}

	// Components that must sit on the same GameObject as the marked one.
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;

		public RequireComponent(Type requiredComponent)
		{
			m_Type0 = requiredComponent;
		}
	}

	// The editor's "Add Component" menu path of a component.
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
	public sealed class AddComponentMenu : Attribute
	{
		public readonly string componentMenu;

		public AddComponentMenu(string menuName)
		{
			componentMenu = menuName;
		}
	}
}
