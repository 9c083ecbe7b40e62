using Newtonsoft.Json;
using System;

//This class is the base class for all Profile classes that are serialized into JSON
//The purpose of this is to provide a singular reference point for events that will need to be implemented on all serialziable classes
public class BaseProfileItem
{
    //Triggered when a value has been changed within one of the child objects, and alerts to let its parent know it's been modified
    //Uses a delegate so the child doesn't need any reference to the parent objects that it doesn't already store
    [JsonIgnore]
    public Action ProfileModified;

    //Triggers an event on the parent that it's child's values have been modified
    protected virtual void OnProfileModified()
    {
        // Nothing happens when no parent has subscribed.
        if (ProfileModified != null)
        {
            ProfileModified();
        }
    }

    //ToString is overrided to dump the object out as JSON
    //This is basically just shorthand for serializing the object
    override public string ToString()
    {
        // Null members are left out of the JSON, so empty profile parts add no keys.
        return JsonConvert.SerializeObject(this, Formatting.None, new JsonSerializerSettings()
        {
            NullValueHandling = NullValueHandling.Ignore
        });
    }
}
