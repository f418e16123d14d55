/*
 * Compares the running version with another and reports its own.
 */
namespace Common.Update.Interfaces
{
	public interface IVersionHelper
	{
		bool IsVersionActual(string version);

		string GetApplicationVersion();
	}
}
