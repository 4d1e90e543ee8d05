namespace Zenmetor.AsyncNetworking
{
	/// <summary>
	/// NotStarted before Execute and after Cancel; Pending while the request talks to the server.
	/// </summary>
	public enum RequestStatus
	{
		NotStarted,
		Pending,
		Success,
		Failure
	}
}
