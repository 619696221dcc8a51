/*
 * Declares two enums with explicit hexadecimal values. ResourceScope has no member for zero, so an
 * unset value matches none of its names.
 */
namespace Kassa
{
	public enum ResourceScope
	{
		Connected = 0x00000001,
		GlobalNetwork = 0x00000002,
		Remembered = 0x00000003,
		Recent = 0x00000004,
		Context = 0x00000005
	}

	public enum ResourceType
	{
		Any = 0x00000000,
		Disk = 0x00000001,
		Print = 0x00000002,
		Reserved = 0x00000008,
	}
}
