// Stand-in for SlimDX's Direct3D 9 VertexElement: SlimDX is not served by any registry and
// Direct3D does not run here. It only lets IVertexType compile; no member of it is called.
namespace SlimDX.Direct3D9
{
	public struct VertexElement
	{
	}
}
