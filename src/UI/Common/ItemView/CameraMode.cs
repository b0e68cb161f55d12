/*
 * Item view camera modes: orbit on X, or custom.
 */
namespace JALNERO.UI.Common.ItemView
{
	public enum CameraMode
	{
		OrbitX,
		Custom
	}
}
