/*
 * A screen that stores, as Parent, the screen it is stacked on.
 */
namespace ObnoTec.Framework
{
	public interface IStackableScreen : IScreen
	{
		IScreen Parent { get; set; }
	}
}
