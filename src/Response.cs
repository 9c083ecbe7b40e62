/// <summary>
/// One server reply as NetworkEngine hands it to a response handler: the raw body, or an error
/// with the key of the message to show.
/// </summary>
public class Response
{
	public bool Error;
	public string Body;
	public string MessageKey;
}
