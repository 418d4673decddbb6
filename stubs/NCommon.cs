// Stand-in for the lab's NCommon library (outside code): the player's event calls, written from
// InterpretingControl's calls.
namespace NCommon
{
	/// <summary>
	/// Status of a player call.
	/// </summary>
	public class TError
	{
	}

	/// <summary>
	/// Calls the player takes.
	/// </summary>
	public enum TEventCall
	{
		Monitor,
		Unmonitor
	}
}
