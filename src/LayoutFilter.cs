/*
 * Declares LayoutFilter, the parameter type of IStamm.Section; global is its zero default.
 */
namespace Kassa
{
	public enum LayoutFilter { global, local, mobile, layout };
}
