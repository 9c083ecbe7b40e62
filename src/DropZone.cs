/*
 * Lets a scroll view content object claim a dragged Draggable: hovering over it moves the
 * placeholder here, and dropping on it makes this the parent the item returns to when the drag
 * ends.
 */
using UnityEngine;
using UnityEngine.EventSystems;

//this script is meant to be used on each listItem scroll view content object.
public class Dropzone : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IDropHandler
{

    #region IPointerEnterHandler implementation

    public void OnPointerEnter(PointerEventData eventData)
    {
        // Plain hovers with nothing being dragged are ignored.
        if (eventData.pointerDrag == null)
        {
            return;
        }

        Draggable d = eventData.pointerDrag.GetComponent<Draggable>();

        if (d != null)
        {
            d.placeholderParent = this.transform;
        }
    }

    #endregion

    #region IPointerExitHandler implementation

    public void OnPointerExit(PointerEventData eventData)
    {        
        if (eventData.pointerDrag == null)
        {
            return;
        }

        Draggable d = eventData.pointerDrag.GetComponent<Draggable>();

        // Only a claim this zone made is undone, so leaving one zone after entering another keeps
        // the newer claim.
        if (d != null && d.placeholderParent == this.transform)
        {
            d.placeholderParent = d.parentToReturnTo;
        }    
    }

    #endregion

    #region IDropHandler implementation

    public void OnDrop(PointerEventData eventData)
    {        
        Debug.Log(eventData.pointerDrag.name + " was dropped on " + gameObject.name);
            
            Draggable d = eventData.pointerDrag.GetComponent<Draggable>();

            if (d != null)
            {
                // Draggable's OnEndDrag reparents the item to parentToReturnTo, so this decides
                // where the item lands.
                d.parentToReturnTo = this.transform;
            }
    }

    #endregion

}
