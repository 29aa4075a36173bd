/*
 * Defines an exception that carries a server ErrorResponse, a set of fixed error dialog templates
 * (title, message text, dialog type), and an Error holder that keeps a template next to its own
 * title, message, type and response fields. The exception takes its own message from the
 * response's Message.
 */
using System;

namespace API {
  public class ErrorResponseException : Exception {
    public ErrorResponse Response { get; protected set; }
    /// <summary>
    /// base(response.Message) reads the response before the body runs, so a null response throws
    /// here and Response is never set.
    /// </summary>
    public ErrorResponseException(ErrorResponse response) : base(response.Message) {
      Response = response;
    }
  }

  public class ErrorTemplate {
    public string Title { get; set; }
    public string Message { get; set; }
    public MessageType MessageType { get; set; }

    public static readonly ErrorTemplate Unauthorized = new ErrorTemplate() {
      Title = "認証エラー",
      Message = "認証に失敗しました。\nタイトル画面に戻ります。",
      MessageType = MessageType.Alert,
    };

    /// <summary>
    /// Same title and type as Unauthorized, but the message tells the user the application will
    /// exit instead of returning to the title screen.
    /// </summary>
    public static readonly ErrorTemplate UnauthorizedQuiet = new ErrorTemplate() {
      Title = "認証エラー",
      Message = "認証に失敗しました。\nアプリケーションを終了します。",
      MessageType = MessageType.Alert,
    };

    public static readonly ErrorTemplate Banned = new ErrorTemplate() {
      Title = "アカウントエラー",
      Message = "停止されたアカウントです。",
      MessageType = MessageType.Alert,
    };

    /// <summary>
    /// Timeout and Fatal use MessageType.Message, while the authentication and ban templates use
    /// Alert.
    /// </summary>
    public static readonly ErrorTemplate Timeout = new ErrorTemplate() {
      Title = "通信失敗",
      Message = "読み込みに失敗しました。通信状態のよいところでもう一度お試しください。",
      MessageType = MessageType.Message,
    };

    public static readonly ErrorTemplate Fatal = new ErrorTemplate() {
      Title = "通信失敗",
      Message = "通信中に問題が発生しました。お手数ですがもう一度お試しください。",
      MessageType = MessageType.Message,
    };
  };

  public class Error {
    public string Title { get; set; }
    public string Message { get; set; }
    public MessageType MessageType { get; set; }
    public ErrorResponse Response { get; set; }

    protected ErrorTemplate template;
    /// <summary>
    /// Only the template is stored; Title, Message, MessageType and Response keep their defaults
    /// until assigned.
    /// </summary>
    public Error(ErrorTemplate template) {
      this.template = template;
    }
  }
}
