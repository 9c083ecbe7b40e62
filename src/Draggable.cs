using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

//attach this script to the thumbnail (root).  this is where you can drag the list items around
public class Draggable : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    /// <summary>
    /// Defaults to this object when left empty. The item must carry a LayoutElement and a
    /// CanvasGroup, or the drag handlers throw.
    /// </summary>
    public Transform itemToMove;
    public Transform parentToReturnTo = null;
    public Transform placeholderParent = null;
    GameObject placeholder = null;

    RectTransform _parentRect;
    RectTransform _cachedTransform;

    // Use this for initialization
    void Start()
    {
        if (itemToMove != null)
        {
            // Captured once here, so the pointer maps into the original list's space even after
            // the item is reparented mid-drag.
            _parentRect = itemToMove.parent.GetComponent<RectTransform>();
            _cachedTransform = itemToMove.GetComponent<RectTransform>();
        }
        else
        {
            _parentRect = transform.parent.GetComponent<RectTransform>();
            _cachedTransform = GetComponent<RectTransform>();
            itemToMove = transform;
        }
    }

    #region IBeginDragHandler implementation

    public void OnBeginDrag(PointerEventData eventData)
    {
        placeholder = new GameObject();
        placeholder.transform.SetParent(itemToMove.transform.parent);
        LayoutElement pLE = placeholder.AddComponent<LayoutElement>();
        pLE.preferredWidth = itemToMove.GetComponent<LayoutElement>().preferredWidth;
        pLE.preferredHeight = itemToMove.GetComponent<LayoutElement>().preferredHeight;
        pLE.flexibleWidth = 0;
        pLE.flexibleHeight = 0;

        placeholder.transform.SetSiblingIndex(itemToMove.transform.GetSiblingIndex());

        // Both start at the current list. A Dropzone may later redirect either one.
        parentToReturnTo = itemToMove.transform.parent;
        placeholderParent = parentToReturnTo;

        //you set the item's new parent to be the canvas so that it can overlap the other UI elements.
        //.parent.parent is canvas (item's parent -> background object's parent -> canvas)//
        //NOTE2:  The way I did my demo, the canvas has a graphicalrycaster component while background does not.
        //        This means that when you start dragging the item and it is no longer a child of the viewport,
        //        the mouse raycaster can actually SEE the image item and thus can't send OnPointerEnter and OnPointerExit
        //        events to the dropZone below.  THEREFORE, YOU MUST SET THE ITEM'S BLOCKRAYCASTS = FALSE.  In OnEndDrag,
        //        you are able to reset it's parent, and it's blockraycast = true.
        itemToMove.transform.SetParent(itemToMove.transform.parent.parent);

        // Without this, the dragged item sits under the pointer and hides the drop zones from
        // raycasts.
        itemToMove.GetComponent<CanvasGroup>().blocksRaycasts = false;
    }

    #endregion

    #region IDragHandler implementation

    public void OnDrag(PointerEventData eventData)
    {
        Vector2 localPos = Vector2.zero;

        RectTransformUtility.ScreenPointToLocalPointInRectangle(_parentRect, eventData.position, eventData.pressEventCamera, out localPos);
        // Only the vertical position follows the pointer. The item stays in its column.
        _cachedTransform.anchoredPosition = new Vector2(_cachedTransform.anchoredPosition.x, localPos.y);


        if (placeholder.transform.parent != placeholderParent)
            placeholder.transform.SetParent(placeholderParent);

        // If no child is lower than the dragged item, the placeholder goes to the end.
        int newSiblingIndex = placeholderParent.childCount;
        

        for (int i = 0; i < placeholderParent.childCount; i++)
        {
            // Picks the first child that sits below the dragged item on screen.
            if (itemToMove.transform.position.y > placeholderParent.GetChild(i).position.y)
            {
                newSiblingIndex = i;

                // The placeholder is itself a child. When it sits before the target, moving it
                // shifts later children up by one, so the index drops by one. For example,
                // placeholder at 1 and target 4 gives 3.
                if (placeholder.transform.GetSiblingIndex() < newSiblingIndex)
                    newSiblingIndex--;

                break;
            }
        }

        placeholder.transform.SetSiblingIndex(newSiblingIndex);
    }

    #endregion

    #region IEndDragHandler implementation

    public void OnEndDrag(PointerEventData eventData)
    {
        //if you don't set this here, the item will be at the end of the list, making it look
        //like it just jumped from wherever you dropped it to the end of the list
        //this puts it back to where the placeholder is
        itemToMove.transform.SetParent(parentToReturnTo);
        // Reparent first, then take the placeholder's index while it still occupies the slot. It
        // is destroyed only after that.
        itemToMove.transform.SetSiblingIndex(placeholder.transform.GetSiblingIndex());
        //if you don't set the item's BR = true, you will never be able to raycast onto the item
        itemToMove.GetComponent<CanvasGroup>().blocksRaycasts = true;

        Destroy(placeholder);
    }

    #endregion

}
