namespace Zenmetor.AsyncNetworking.GarvaNix
{
	/// <summary>
	/// Class manages the execution of child requests. This class provides a basic functionality to plan execution sequence of request
	/// and handle each request progress and completion.
	/// Children should term sequence of request execution in overriden method StartRequestSequence() using WrapChildRequestExecution() method to wrap child 
	/// request with finish event handlers.
	/// </summary>
	public abstract class CompositeRequest : IRequest
	{
		private string _failureCode = string.Empty;
		private string _failureDetails = string.Empty;
		private RequestStatus _status;
		private Request _currentRequest = null;
		private Request.FinishRequestEventHandler _currentFinishRequestHandler = null;

		public abstract void StartRequestSequence();

		public RequestStatus status {
			get {
				return _status;
			}

			protected set {
				_status = value;
			}
		}

		public string failureCode {
			get {
				return _failureCode;
			}

			protected set {
				_failureCode = value;
			}
		}

		public string failureDetails {
			get {
				return _failureDetails;
			}

			protected set {
				_failureDetails = value;
			}
		}

		/// <summary>
		/// Detaches the finish handler before cancelling, so the cancelled child cannot advance the
		/// sequence.
		/// </summary>
		public void Cancel() 
		{
			_status = RequestStatus.NotStarted;
			if (_currentRequest != null)
			{
				_currentRequest.FinishRequest = null;
				_currentRequest.Cancel();
			}
		}

		public void Reset() 
		{
			Cancel();
		}

		public void Execute() 
		{
			// Failure info from a previous run is cleared before the sequence restarts, while
			// status is left as it is.
			ResetFailureInfo();
			StartRequestSequence();
		}

		/// <summary>
		/// In overrining method this method is used to wrap execution of the child request with event handler which is called after
		/// the child request finishes. Event handler event must signal that child requests has finished successfully.
		/// </summary>
		/// <param name="request"></param>
		/// <param name="onFinish"></param>
		protected void WrapChildRequestExecution(Request request, Request.FinishRequestEventHandler onFinish)
		{
			// Each child replaces the current one. Status stays Pending until a child fails or a
			// handler sets it.
			_status = RequestStatus.Pending;
			_currentFinishRequestHandler = onFinish;
			_currentRequest = request;
			// Appends with += on each wrap; a request object reused across wraps collects multiple
			// handlers.
			_currentRequest.FinishRequest += FinishCurrentRequestEventHandler;
			_currentRequest.Execute();
		}

		/// <summary>
		/// Method copies result of the child request and signals child succesfull durring execution or when termination is needed - 
		/// by setting _status cached value.
		/// </summary>
		private void FinishCurrentRequestEventHandler()
		{			
			// Success moves on to the subclass handler. NotStarted or Failure copies the child's
			// failure onto this request and ends the sequence, and other states are ignored.
			switch (_currentRequest.status) {
				case RequestStatus.Success:
					if (_currentFinishRequestHandler != null) _currentFinishRequestHandler();
					break;
				case RequestStatus.NotStarted:
				case RequestStatus.Failure:
					this._failureCode = _currentRequest.failureCode;
					this._failureDetails = _currentRequest.failureDetails;
					this._status = _currentRequest.status;
					break;
				default: 
					break;
			}
		}

		private void ResetFailureInfo()
		{
			_failureCode = string.Empty;
			_failureDetails = string.Empty;
		}
	}
}
