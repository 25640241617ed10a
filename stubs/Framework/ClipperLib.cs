// Stand-in written for this project: the polygon library's corner type (ClipperLib.JoinType) that the framework's ExpandShape takes.
namespace ClipperLib
{
	public enum JoinType
	{
		jtRound,
	}
}
