/*
 * Extension that wraps a UILabel's text using Japanese line-breaking rules: characters in
 * BAN_TAILS may not end a line and characters in BAN_HEADS may not start one. Wrap lets the label
 * wrap the text first, then walks the lines. It pushes a trailing opener onto the next line and
 * rewraps the remaining original text. It also pulls the previous line's last character onto a
 * line that starts with a banned head. WrapLine re-fits each changed line and hands any overflow
 * forward through nextLine.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public static class UILabelTool {
	private static readonly string	BAN_HEADS	= "、。）」』！？ぁぃぅぇぉっゃゅょゎァィゥェォッャュョヮヵヶ";
	private static readonly string	BAN_TAILS	= "（「『";

	public static bool Wrap(this UILabel label) {
		string oldText = label.text;
		string wrapedText = string.Empty;
		if( ! label.Wrap( label.text, out wrapedText ) ) {
			wrapedText = label.text;
		}
		// Returns false, leaving the text untouched, when the label added no breaks.
		if( wrapedText.Equals( label.text ) ) {
			return false;
		}

		List<string>	lines	= new List<string>( wrapedText.Split( '\n' ) );

		string	nextLine		= string.Empty;
		bool	isChangedLine	= false;

		for( int i = 0; i < lines.Count; i++ ) {
			string	line	= lines[i];
			if( ! string.IsNullOrEmpty( line ) ) {
				string	lastWord	= line[line.Length-1].ToString();
				if( BAN_TAILS.IndexOf( lastWord ) >= 0 ) {
					if( i == lines.Count - 1 ) {
						lines.Add( line[line.Length-1].ToString() );
					}
					else {
						lines[i+1] = line[line.Length-1] + lines[i+1];
					}
					line	= line.Substring( 0, line.Length-1 );
					lines[i]	= line;
					if( i < lines.Count - 1 ) {
						string	rest		= oldText.Remove( 0, line.Length ).Trim();
						string	replaced	= string.Empty;
						if( label.Wrap( rest, out replaced ) ) {
							lines.RemoveRange( i + 1, lines.Count - i - 1 );
							lines.AddRange( replaced.Split( '\n' ) );
						}
					}
				}
				// oldText is shortened by each processed line's length, so it tracks the text
				// still to be placed when a later line needs rewrapping.
				if( oldText.Length > line.Length ) {
					oldText = oldText.Remove( 0, line.Length ).Trim();
				}
				if( i != 0 ) {
					if( ! string.IsNullOrEmpty( nextLine ) ) {
						line			= nextLine + line;
						isChangedLine	= true;
					}
					string	head	= line[0].ToString();
					if( BAN_HEADS.IndexOf( head ) >= 0 ) {
						string	prevLine	= lines[i-1];
						string	move		= prevLine.Substring( prevLine.Length-1, 1 );
						lines[i-1]	= prevLine.Substring( 0, prevLine.Length-1 );
						line		= move + line;
						isChangedLine	= true;
					}
					if( isChangedLine ) {
						lines[i]		= WrapLine( label, line, out nextLine );
						isChangedLine	= false;
					}
				}
			}
		}
		if( ! string.IsNullOrEmpty( nextLine ) ) {
			lines.Add( nextLine );
		}
		label.text = string.Join( "\n", lines.ToArray() );

		return true;
	}

	private static string WrapLine( UILabel label, string line, out string nextLine ) {
		nextLine = string.Empty;
		string	rewrap	= string.Empty;

		if( label.Wrap( line, out rewrap ) && rewrap.IndexOf( "\n" ) >= 0 ) {
			string[]	values	= rewrap.Split( '\n' );
			// Keeps the first wrapped line and returns the second as overflow, which the caller
			// prepends to the following line.
			nextLine	= values[1];
			return values[0];
		}
		return line;
	}
}
