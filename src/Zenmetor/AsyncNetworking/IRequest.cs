/*
 * The lifecycle and outcome that every request exposes, whatever its operation.
 */
namespace Zenmetor.AsyncNetworking
{
	public interface IRequest
	{
		RequestStatus status { get; }
		string failureCode { get; }
		string failureDetails { get; }

		void Execute();
		void Cancel();
		void Reset();
	}
}
