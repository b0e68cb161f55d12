/*
 * Gives access to an object's ParameterData.
 */
namespace JALNERO.Data
{
	public interface IHasParameters
	{
		ParameterData getParameterData();
	}
}
