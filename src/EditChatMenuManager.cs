/*
 * Overlay that lists the profile's chat items for editing. On close, it writes each row's current
 * position back to its item, then sorts the list.
 */
using UnityEngine;

public class EditChatMenuManager : BasicOverlayManager
{
    public GameObject ChatItemPrefab;
    public Transform Container;

    public override void PageActive()
    {
        base.PageActive();

        foreach (ChatItemDetail details in SingletonMonoBehaviour<UserProfile>.Instance.ChatItems.chat_items)
        {
            ChatItem item = Instantiate(ChatItemPrefab).GetComponent<ChatItem>();
            item.transform.SetParent(Container, false);
            item.Config(details);
        }
    }

    public void CloseChat_OnClick()
    {
        // Children without a ChatItem are skipped and don't advance the index, so indices run 0,
        // 1, 2 over the chat rows in their on-screen order.
        int index = 0;
        foreach (Transform t in Container.transform)
        {
            ChatItem item = t.GetComponent<ChatItem>();
            if (item != null)
            {
                item.UpdateIndex(index);
                index++;
            }
        }

        SingletonMonoBehaviour<UserProfile>.Instance.ChatItems.Sort();

        CloseOverlay();
    }
}
