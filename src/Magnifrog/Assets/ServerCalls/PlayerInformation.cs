using System;

[Serializable]
public class PlayerInfo
{
	public string username;
	public string position;
}
