/*
 * Holds a list of named chat items, each with a hidden flag and an index. A server copy is merged
 * into it by name, and the list is then re-sorted by index.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

[Serializable]
public class ChatItemObject : BaseProfileItem
{
    [JsonProperty("ci")]
    [UnityEngine.SerializeField]
    public List<ChatItemDetail> chat_items;

    public ChatItemObject()
    {

    }

    public void Sort()
    {
        chat_items.Sort();
    }

    public void Combine(string chatitems)
    {
        if (string.IsNullOrEmpty(chatitems))
        {
            return;
        }
        
        ChatItemObject serverItems = JsonConvert.DeserializeObject<ChatItemObject>(chatitems);

        foreach (ChatItemDetail item in serverItems.chat_items)
        {
            // Items are matched by name. A known name takes the server's index and hidden flag, a
            // new name is appended, and local items the server lacks are kept.
            if (chat_items.Any(c => c.name == item.name))
            {
                ChatItemDetail localItem = chat_items.Find(c => c.name == item.name);

                localItem.index = item.index;
                localItem.hidden = item.hidden;
            }
            else
            {
                chat_items.Add(item);
            }
        }

        Sort();
    }
}

[Serializable]
public class ChatItemDetail : IComparable<ChatItemDetail>
{
    [JsonProperty("n")]
    public string name;

    [JsonProperty("h")]
    public bool hidden;

    [JsonProperty("i")]
    public int index;

    /// <summary>
    /// Orders by index with -1 last, so indexes 2, -1 and 0 sort as 0, 2, -1. A null other sorts
    /// before this item.
    /// </summary>
    public int CompareTo(ChatItemDetail other)
    {
        if (other == null)
        {
            return 1;
        }

        if (index == -1)
        {
            return 1;
        }

        if (other.index == -1)
        {
            return -1;
        }

        if (index > other.index)
        {
            return 1;
        }

        if (index < other.index)
        {
            return -1;
        }

        return 0;
    }
}
