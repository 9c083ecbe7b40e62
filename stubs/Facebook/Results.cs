// Stand-in for the Facebook SDK for Unity (Facebook.Unity result types): plain results of log-in, share and app request.
using System.Collections.Generic;

namespace Facebook.Unity
{
	public interface IResult
	{
		string Error { get; }
		bool Cancelled { get; }
		string RawResult { get; }
	}

	public interface ILoginResult : IResult
	{
		AccessToken AccessToken { get; }
	}

	public interface IShareResult : IResult
	{
		string PostId { get; }
	}

	public interface IAppRequestResult : IResult
	{
		string RequestID { get; }
		IEnumerable<string> To { get; }
	}

	class LoginResult : ILoginResult
	{
		public LoginResult(AccessToken token, string error)
		{
			AccessToken = token;
			Error = error;
			RawResult = token != null ? "{\"access_token\":\"" + token.TokenString + "\",\"user_id\":\"" + token.UserId + "\"}" : string.Empty;
		}

		public AccessToken AccessToken { get; private set; }
		public string Error { get; private set; }
		/// <summary>
		/// Always false in this stub; in the SDK it is true when the user closes the dialog.
		/// </summary>
		public bool Cancelled { get { return false; } }
		public string RawResult { get; private set; }
	}

	class ShareResult : IShareResult
	{
		public ShareResult(string postId)
		{
			PostId = postId;
			RawResult = "{\"id\":\"" + postId + "\"}";
		}

		public string PostId { get; private set; }
		public string Error { get { return null; } }
		public bool Cancelled { get { return false; } }
		public string RawResult { get; private set; }
	}

	class AppRequestResult : IAppRequestResult
	{
		public AppRequestResult(string requestId, IEnumerable<string> to)
		{
			RequestID = requestId;
			To = to;
			RawResult = "{\"request\":\"" + requestId + "\"}";
		}

		public string RequestID { get; private set; }
		public IEnumerable<string> To { get; private set; }
		public string Error { get { return null; } }
		public bool Cancelled { get { return false; } }
		public string RawResult { get; private set; }
	}
}
