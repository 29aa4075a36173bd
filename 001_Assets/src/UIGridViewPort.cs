/*
 * Each frame, for every grid child that has a child named innerObjectName, activates that inner
 * object only while the child's local y lies strictly between the top and bottom edges. With
 * clipOffset.y 0, offsetHeight 50, view height 400 and addHeight 100, the edges are 50 and -450.
 * Grid children without the inner object are left untouched.
 */
using UnityEngine;

public class UIGridViewPort : MonoBehaviour
{
    public UIPanel uiPanel;

    public UIGrid uiGrid;

    public int offsetHeight;

    public int addHeight;

    public string innerObjectName = "List";

    // Update is called once per frame    
    public void Update()
    {
        float topEdge = uiPanel.clipOffset.y + offsetHeight;

        float bottomEdge = topEdge - (uiPanel.GetViewSize().y + addHeight);

        for (int i = 0; i < uiGrid.transform.childCount; i++)
        {
            var ob = uiGrid.transform.GetChild(i);
            var obPos = ob.localPosition;

            Transform listTransform = ob.Find(innerObjectName);
            if (listTransform != null)
            {
                bool isActive = (obPos.y < topEdge) && (bottomEdge < obPos.y);
                listTransform.gameObject.SetActive(isActive);
            }
        }
    }
}
