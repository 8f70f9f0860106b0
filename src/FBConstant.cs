/*
 * Holds avatar pixel sizes and count caps shared by the Graph calls; the user avatar size and
 * invitable-friend cap go into request URLs.
 */
using UnityEngine;

public class FBConstant
{
	public static int FB_USER_AVATAR_WIDTH = 256;
	public static int FB_USER_AVATAR_HEIGHT = 256;

	public static int FB_FRIEND_AVATAR_SMALL_WIDTH = 32;
	public static int FB_FRIEND_AVATAR_SMALL_HEIGHT = 32;

	public static int FB_FRIEND_AVATAR_BIG_WIDTH = 128;
	public static int FB_FRIEND_AVATAR_BIG_HEIGHT = 128;

	public static int FB_INVITABLE_FRIEND_MAX = 500;
	public static int FB_LEADERBOARD_MAX = 19;
	public static int FB_AVATAR_MAX = 25;
	public static int FB_INVITING_MAX = 50;
}
