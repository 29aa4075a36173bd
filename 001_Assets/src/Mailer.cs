using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 問い合わせメールを作ってメールアプリで開く
/// </summary>
public class Mailer {
	private class Template {
		public string Subject;
		public string Body;
	}

	private static readonly Dictionary<string, Template> TEMPLATES = new Dictionary<string, Template> {
		{ "LoginFailed", new Template {
			Subject = "ログインできません",
			Body    = "名前：{名前}\n機種：{機種}\nバージョン：{バージョン}\n\nお問い合わせ内容をご記入ください。\n"
		} },
	};

	private readonly Dictionary<string, string> parts = new Dictionary<string, string>();

	public Mailer(string templateName) {
		Template template;
		if (!TEMPLATES.TryGetValue(templateName, out template)) {
			template = new Template { Subject = string.Empty, Body = string.Empty };
		}
		parts["subject"] = template.Subject;
		parts["body"]    = template.Body;
	}

	/// <summary>
	/// part (subject / body) の tag を value で置き換える
	/// </summary>
	public void ReplaceTag(string part, string tag, string value) {
		string text;
		if (parts.TryGetValue(part, out text)) {
			parts[part] = text.Replace(tag, value ?? string.Empty);
		}
	}

	public void Send(string address) {
		var url = string.Format("mailto:{0}?subject={1}&body={2}",
			address,
			Uri.EscapeDataString(parts["subject"]),
			Uri.EscapeDataString(parts["body"]));
		Application.OpenURL(url);
	}
}
