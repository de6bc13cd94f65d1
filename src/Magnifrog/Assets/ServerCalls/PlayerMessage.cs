using System;

[Serializable]
public class PlayerChatMessage
{
	public string uid;
	public string position;
	public string username;
	public string message;
}
