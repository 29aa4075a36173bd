/*
 * Splits an album content list into pages of 20. Prepare must run first, since it sets the count,
 * page count and current page, and FindCurrentPageContents then returns the slice for currentPage.
 */
using System.Collections.Generic;
using UnityEngine;

public class AlbumPaginator
{
	private static readonly int DEFAULT_PER_PAGE = 20;

	private int totalCount;

	private int perPage;

	private List<Album.AlbumContent> contents;

	public int numberOfPages;

	public int currentPage = 1;

	public bool IsFirstPage
	{
		get
		{
			return currentPage == 1;
		}
	}

	public bool IsLastPage
	{
		get
		{
			return currentPage == numberOfPages;
		}
	}

	public void Prepare(List<Album.AlbumContent> contents, int page)
	{
		this.contents = contents;
		totalCount = this.contents.Count;
		perPage = DEFAULT_PER_PAGE;
		numberOfPages = ComputeNumberOfPages();
		currentPage = page;
	}

	public List<Album.AlbumContent> FindCurrentPageContents()
	{
		return FindContents(currentPage);
	}

	private int ComputeNumberOfPages()
	{
		// For example, 45 items give ceil(2.25) = 3 pages, while 0 items still give one page.
		int value = Mathf.CeilToInt((float)totalCount / (float)perPage);
		return Mathf.Max(value, 1);
	}

	private List<Album.AlbumContent> FindContents(int targetPage)
	{
		// Pages past the end give an empty list.
		if (targetPage > numberOfPages)
		{
			return new List<Album.AlbumContent>();
		}
		int listIndex = (targetPage - 1) * perPage;
		int showContentsCount = GetShowContentsCount(listIndex, perPage);
		return contents.GetRange(listIndex, showContentsCount);
	}

	private int GetShowContentsCount(int listIndex, int perPage)
	{
		if (IsLastPage)
		{
			// The last page takes the remainder: with 45 items, page 3 starts at index 40 and
			// holds 5, and an empty list gives 0 - 0 = 0 items.
			return totalCount - listIndex;
		}
		return perPage;
	}
}
