// Stand-in for the game server client's failure answer (SniperRemote.Client.FailResponse) and its experience callback type.
namespace SniperRemote.Client
{
	/// <summary>
	/// Handed to a request's failure callback: an HTTP-like status code and a message.
	/// </summary>
	public class FailResponse
	{
		public int code;
		public string message;

		public FailResponse(int code, string message)
		{
			this.code = code;
			this.message = message;
		}
	}

	public delegate void ModifiedExperienceCallback();
}
