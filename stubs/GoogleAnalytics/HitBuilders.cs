// Stand-in for Google Analytics Plugin for Unity (EventHitBuilder, SocialHitBuilder): hit builders holding their fields.
public class EventHitBuilder
{
	string _category = string.Empty;
	string _action = string.Empty;
	string _label = string.Empty;
	long _value;

	public EventHitBuilder SetEventCategory(string eventCategory)
	{
		_category = eventCategory;
		return this;
	}

	public EventHitBuilder SetEventAction(string eventAction)
	{
		_action = eventAction;
		return this;
	}

	public EventHitBuilder SetEventLabel(string eventLabel)
	{
		_label = eventLabel;
		return this;
	}

	public EventHitBuilder SetEventValue(long eventValue)
	{
		_value = eventValue;
		return this;
	}

	public string GetEventCategory() { return _category; }
	public string GetEventAction() { return _action; }
	public string GetEventLabel() { return _label; }
	public long GetEventValue() { return _value; }
}

public class SocialHitBuilder
{
	string _network = string.Empty;
	string _action = string.Empty;
	string _target = string.Empty;

	public SocialHitBuilder SetSocialNetwork(string socialNetwork)
	{
		_network = socialNetwork;
		return this;
	}

	public SocialHitBuilder SetSocialAction(string socialAction)
	{
		_action = socialAction;
		return this;
	}

	public SocialHitBuilder SetSocialTarget(string socialTarget)
	{
		_target = socialTarget;
		return this;
	}

	public string GetSocialNetwork() { return _network; }
	public string GetSocialAction() { return _action; }
	public string GetSocialTarget() { return _target; }
}
