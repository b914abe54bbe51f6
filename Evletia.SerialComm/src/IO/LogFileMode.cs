/*
 * Chooses whether logging appends to the log file or overwrites it.
 */
namespace Evletia.SerialComm.IO
{
	public enum LogFileMode
	{
		Append,
		Overwrite
	}
}
