/*
 * Serializable Facebook user record of id, display name and avatar image URL, each defaulting to
 * empty.
 */
using System;

[Serializable]
public class FBUser
{
	public string ID = string.Empty;
	public string Name = string.Empty;
	public string UserImage = string.Empty;

	public FBUser(string id, string name, string userImage)
	{
		ID = id;
		Name = name;
		UserImage = userImage;
	}
}
