/*
 * Generic scroll list that instantiates items of type T under a vertical layout and keeps them in
 * spawn order for lookup by index. HideAllItems deactivates items without removing them, so
 * indices stay stable. ScrollToItem shifts the content by one item height when the item lies more
 * than half the rect's height above or below the scroll rect's local origin.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// Bare Bones instanced Scroll box
// Should be enough for a CRPG type menu
// Could be expanded to make into a more generic scroll container
public class EHScrollBox<T> : MonoBehaviour where T : MonoBehaviour
{
    [SerializeField]
    ScrollRect AssociatedScrollRect;

    [SerializeField]
    VerticalLayoutGroup ContentTransform;

    List<T> Items = new List<T>();

    public T AddItem(T ItemPrefab)
    {
        T SpawnedItem = Instantiate(ItemPrefab, ContentTransform.transform);
        Items.Add(SpawnedItem);

        return SpawnedItem;
    }

    public void HideAllItems()
    {
        foreach(var Item in Items)
        {
            Item.gameObject.SetActive(false);
        }
    }

    public T GetItemAtIndex(int Index)
    {
        if(Index < 0 || Index >= Items.Count)
        {
            // An out-of-range index returns null instead of throwing.
            return default(T);
        }

        return Items[Index];
    }

    public void ScrollToItem(T Item)
    {
        // The item's position in the scroll rect's local space, compared below against half the
        // rect's height.
        Vector2 PointInScroll = AssociatedScrollRect.transform.InverseTransformPoint(Item.transform.position);

        float ScrollRectHeight = AssociatedScrollRect.GetComponent<RectTransform>().rect.height;
        float ItemHeight = Item.GetComponent<RectTransform>().rect.height;

        if (PointInScroll.y > ScrollRectHeight /2)
        {
            // Example: rect height 400, item y 230, item height 50 and top padding 10 lower the
            // content by 60.
            ContentTransform.transform.localPosition = new Vector2(ContentTransform.transform.localPosition.x, ContentTransform.transform.localPosition.y - ItemHeight - ContentTransform.padding.top);
        }
        // Moves at most one step per call, so an item farther away needs repeated calls.
        if(PointInScroll.y < -ScrollRectHeight /2)
        {
            ContentTransform.transform.localPosition = new Vector2(ContentTransform.transform.localPosition.x, ContentTransform.transform.localPosition.y + ItemHeight + ContentTransform.padding.bottom);
        }
    }
}
