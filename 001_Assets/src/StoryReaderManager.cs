/*
 * Keeps a cursor into a list of story paragraphs, steps it backwards or forwards, and marks each
 * paragraph it returns as first or last.
 */
using System.Collections.Generic;
using UnityEngine;

public class StoryReaderManager : MonoBehaviour {

	public List<Story.StoryParagraph> Paragraphs { get; private set; }

	int indexOfParagraph;

	public bool HasPrevious { get { return Paragraphs.Count >= 0 && indexOfParagraph > 0; } }

	/// <summary>
	/// For example, with three paragraphs, index 1 gives 2 &lt; 3, which is true, and index 2 gives
	/// 3 &lt; 3, which is false.
	/// </summary>
	public bool HasNext { get { return indexOfParagraph + 1 < Paragraphs.Count; } }

	/// <summary>
	/// Paragraph 0 gets no IsFirst or IsLast flags here; only paragraphs returned by stepping are
	/// flagged.
	/// </summary>
	public void Prepare(List<Story.StoryParagraph> paragraphs) {
		this.Paragraphs = paragraphs;
		this.indexOfParagraph = 0; // 最初は 0 番目の段落を表示する。
	}

	public Story.StoryParagraph PreviousParagraph() {
		if (HasPrevious == false) {
			return null;
		}
		indexOfParagraph--;
		var paragraph = Paragraphs[indexOfParagraph];
		SetPreviousNext(paragraph);
		return paragraph;
	}

	public Story.StoryParagraph NextParagraph() {
		if (HasNext == false) {
			return null;
		}
		indexOfParagraph++;
		var paragraph = Paragraphs[indexOfParagraph];
		SetPreviousNext(paragraph);
		return paragraph;
	}

	/// <summary>
	/// Called after the index moves, so the flags describe the new position.
	/// </summary>
	void SetPreviousNext(Story.StoryParagraph paragraph) {
		paragraph.IsFirst = !HasPrevious;
		paragraph.IsLast = !HasNext;
	}
}
