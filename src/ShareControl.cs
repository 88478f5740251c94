/*
 * Stores a service choice, an optional address, a title and a comment; OpenShare escapes them into
 * that service's share-page address and passes it to Application.OpenURL, returning nothing.
 */
using System;
using UnityEngine;

/// <summary>
/// Opens a service's share page with the title, comment and address escaped into it.
/// </summary>
public class ShareControl
{
	public enum SHARE_MODE
	{
		FACEBOOK,
		TWITTER,
		LINE
	}

	//各サービスが使えるか
	public static bool IsFacebook { get { return true; } }
	public static bool IsTwitter { get { return true; } }
	public static bool IsLine { get { return true; } }

	//ストアの詳細ページ
	public static string IsApplicationDetailURL {
		get { return "https://play.google.com/store/apps/details?id=com.example.treasurehunt2"; }
	}

	private SHARE_MODE mode;
	private string url;
	private string title;
	private string comment;

	public ShareControl(SHARE_MODE mode, string url, string title, string comment)
	{
		this.mode = mode;
		this.url = url;
		this.title = title;
		this.comment = comment;
	}

	//シェア画面を開く
	public void OpenShare()
	{
		// Joining before escaping turns the newline into %0A, so title "Hi" and comment "Go" give
		// "Hi%0AGo"; a null title or comment adds nothing.
		string text = Uri.EscapeDataString(title + "\n" + comment);
		bool hasUrl = !string.IsNullOrEmpty(url);
		// Checking first keeps a null url away from EscapeDataString, which throws on null, and
		// lets each branch leave its address part out.
		string link = hasUrl ? Uri.EscapeDataString(url) : string.Empty;
		string address;

		switch (mode) {
		case SHARE_MODE.FACEBOOK:
			address = "https://www.facebook.com/sharer/sharer.php?quote=" + text + (hasUrl ? "&u=" + link : "");
			break;
		case SHARE_MODE.TWITTER:
			address = "https://twitter.com/intent/tweet?text=" + text + (hasUrl ? "&url=" + link : "");
			break;
		default:
			// Any mode other than FACEBOOK or TWITTER lands here; the message is the whole query,
			// so the address follows the text after an escaped newline.
			address = "https://line.me/R/msg/text/?" + text + (hasUrl ? "%0A" + link : "");
			break;
		}

		Application.OpenURL(address);
	}
}
