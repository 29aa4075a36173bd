/*
 * Represents an error that is either built locally from a code or parsed from a server hash with
 * "error", "message" and "title" keys. Built errors carry fixed client-side message and title
 * texts. Parsed errors keep those texts unless the hash supplies its own.
 */
using System;
using System.Collections.Generic;

namespace API
{
	public class ErrorResponse : Response
	{
		static readonly string CLIENT_ERROR_MESSAGE = "問題が発生しました。お手数ですがサポートまでお問い合わせください。";

		static readonly string CLIENT_ERROR_TITLE = "失敗";

		public int Code { get; protected set; }

		public string Message { get; protected set; }

		public string Title { get; protected set; }

		public ErrorResponse(int errorCode, string message)
		{
			this.Code = errorCode;
			message = ErrorResponse.CLIENT_ERROR_MESSAGE;

			this.Message = message;
			this.Title = ErrorResponse.CLIENT_ERROR_TITLE;
		}

		public ErrorResponse(int errorCode)
			: this(errorCode, string.Empty)
		{
		}

		public ErrorResponse()
			: this(500, "Unknown Error")
		{
		}

		public override void FromHash(Dictionary<string, object> hash)
		{
			// Unlike the other responses, this does not call base.FromHash. "error" is required,
			// while a missing message or title keeps the constructor's fixed text.
			this.Code = (int)hash["error"];
			if (hash.ContainsKey("message"))
			{
				this.Message = (string)hash["message"];
			}
			if (hash.ContainsKey("title"))
			{
				this.Title = (string)hash["title"];
			}
		}

		public static ErrorResponse CreateFromHash(Dictionary<string, object> hash)
		{
			ErrorResponse errorResponse = new ErrorResponse();
			errorResponse.FromHash(hash);
			return errorResponse;
		}

		public static ErrorResponse WWWError(Exception e)
		{
			return new ErrorResponse(400, e.Message);
		}

		public static ErrorResponse ClientError(Exception e)
		{
			return new ErrorResponse(400, e.Message);
		}

		/// <summary>
		/// Created once by the static initializer and shared by every caller that reads it.
		/// </summary>
		public static ErrorResponse Timeout = new ErrorResponse(408);

		public static ErrorResponse BadRequest = new ErrorResponse(400);
	}
}
