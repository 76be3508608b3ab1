/*
 * Lets a vertex type supply its Direct3D 9 vertex element layout through SlimDX.
 */
using SlimDX.Direct3D9;

namespace ObnoTec.Controls
{
	public interface IVertexType
	{
		VertexElement[] VertexDeclaration { get; }
	}
}
