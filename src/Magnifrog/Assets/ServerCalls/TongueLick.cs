using System;

[Serializable]
public class TongueLick
{
	public string uid;
}
