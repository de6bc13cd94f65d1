using System;

[Serializable]
public class OnlinePlayerInfo
{
	public string uid;
	public string username;
	public string position;
}
[Serializable]
public class OnlinePlayerArray
{
	public OnlinePlayerInfo[] list;
}
