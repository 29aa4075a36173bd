/*
 * Toggles the left and right paging arrows each time the list view draws a page.
 */
using UnityEngine;

public class ListArrowManager : MonoBehaviour
{
    [SerializeField] private PagingListViewBase pagingListView;

    [SerializeField] private UIEventTrigger listArrowR;

    [SerializeField] private UIEventTrigger listArrowL;

    void Awake()
    {
        pagingListView.OnDrawPage += () =>
        {
            // With 3 pages, page 1 shows only the right arrow and page 3 only the left; a single
            // page hides both.
            listArrowL.gameObject.SetActive(pagingListView.CurrentPageNum != 1);
            listArrowR.gameObject.SetActive(pagingListView.CurrentPageNum != pagingListView.PageCount);
        };
    }
}
