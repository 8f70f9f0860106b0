/*
 * Builds OLUser entries. The local player takes FBManager's cached info or a translated fallback
 * name. Other users are either picked from the built-in list or generated with a random numeric
 * ID, and RandomUser chooses between these two kinds using Constant.OL_REAL_USER_PERCENT. Each
 * call returns a new OLUser whose Score and CurrentState stay at their defaults.
 */
using UnityEngine;

public class OLUser {
	public string OLName;
	public string OLAvatarURL;
	public int Score;
	public bool IsMe;
	public OLUserState CurrentState = OLUserState.Unknown;

	public static OLUser ParseFromStringData(string data) {
		var user = new OLUser();
		// The data must contain at least one '|': the first part becomes the name, the second the
		// avatar URL, and anything after a second '|' is ignored.
		var components = data.Split('|');
		user.OLName = components[0];
		user.OLAvatarURL = components[1];
		user.IsMe = false;
		return user;
	}
}

public class OLUserManager : Singleton<OLUserManager> {

	public static string[] OLUserRealData = {
		"Arlo Penfield|https://avatars.example/avar_01.jpg",
		"Bryn Castell|https://avatars.example/avar_02.jpg",
		"Corin Dale|https://avatars.example/avar_03.jpg",
		"Della Frost|https://avatars.example/avar_04.jpg",
		"Emrys Vane|https://avatars.example/avar_05.jpg",
		"Faye Lindqvist|https://avatars.example/avar_06.jpg",
		"Gideon Holt|https://avatars.example/avar_07.jpg",
		"Hana Brightwater|https://avatars.example/avar_08.jpg",
		"Ivo Marsh|https://avatars.example/avar_09.jpg",
		"Juno Kestrel|https://avatars.example/avar_10.jpg",
		"Kai Thornbury|https://avatars.example/avar_11.jpg",
		"Lena Sorrell|https://avatars.example/avar_12.jpg",
		"Milo Quade|https://avatars.example/avar_13.jpg",
		"Nora Ashby|https://avatars.example/avar_14.jpg",
		"Orin Fairley|https://avatars.example/avar_15.jpg",
		"Pia Winslow|https://avatars.example/avar_16.jpg",
		"Quinn Harlow|https://avatars.example/avar_17.jpg",
		"Rhea Caldwell|https://avatars.example/avar_18.jpg",
		"Silas Moreau|https://avatars.example/avar_19.jpg",
		"Tess Oakridge|https://avatars.example/avar_20.jpg",
		"Ulric Stone|https://avatars.example/avar_21.jpg",
		"Vera Pembrook|https://avatars.example/avar_22.jpg",
		"Wren Halloway|https://avatars.example/avar_23.jpg",
		"Xena Colbert|https://avatars.example/avar_24.jpg",
		"Yara Whitlock|https://avatars.example/avar_25.jpg",
		"Zane Ellery|https://avatars.example/avar_26.jpg",
		"Alma Crestwood|https://avatars.example/avar_27.jpg",
		"Bram Fenwick|https://avatars.example/avar_28.jpg",
		"Cleo Radcliffe|https://avatars.example/avar_29.jpg",
		"Dorian Blythe|https://avatars.example/avar_30.jpg",
		"Elsa Northcott|https://avatars.example/avar_31.jpg",
		"Felix Tamsworth|https://avatars.example/avar_32.jpg"
	};

	public static string RandomID() {
		// The int overload of Random.Range excludes the max, so id falls in 1000..999989999; the
		// format pads to nine digits, so 1000 becomes "000001000".
		int id = Random.Range(1000, 999990000);
		return id.ToString("000000000");
	}

	public OLUser RandomRealUser()
	{
		// The upper bound is exclusive, so rId is always a valid index from 0 to Length - 1.
		int rId = Random.Range(0, OLUserRealData.Length);
		return OLUser.ParseFromStringData(OLUserRealData[rId]);
	}

	public OLUser RandomFUser ()
	{
		var user = new OLUser();
		user.OLName = "UID - " + RandomID();
		user.OLAvatarURL = string.Empty;
		user.IsMe = false;
		return user;
	}

	public OLUser RandomUser() {
		int rd = Random.Range(0, 100);
		// With the value 20, rd from 0 to 19 picks a listed user and rd from 20 to 99 a generated
		// one.
		if (rd < Constant.OL_REAL_USER_PERCENT)
			return RandomRealUser();
		return RandomFUser();
	}

	public OLUser UserOfMe() {
		var user = new OLUser();
		user.IsMe = true;

		// Without cached info, the name is the translated "You" string, which is empty if that key
		// is missing from the language data.
		var fbUser = FBManager.GetCachedMeInfo();
		if (fbUser != null) {
			user.OLName = fbUser.Name;
			user.OLAvatarURL = fbUser.UserImage;
		}
		else {
			user.OLName = Singleton<NLANG>.Instance.GetString("You");
			user.OLAvatarURL = null;
		}
		return user;
	}

	void Start () {
		
	}
	
	void Update () {
		
	}

	public void Init ()
	{
		
	}

}
