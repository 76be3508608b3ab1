/*
 * Names the indicator regions that can be hit: none, drag, delete or comment.
 */
namespace ObnoTec.Controls
{
	public enum IndicatorHitArea
	{
		None,
		Drag,
		Delete,
		Comment,
	}
}
