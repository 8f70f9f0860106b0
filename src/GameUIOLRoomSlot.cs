/*
 * One seat in the online room. Wait hides the avatar and name, and SetupWithUser shows both, sets
 * the name and hands the avatar URL to the ImageCacher.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class GameUIOLRoomSlot : MonoBehaviour
{
    public ImageCacher Avatar;
    public Text Name;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void Wait()
    {
        Avatar.gameObject.SetActive(false);
        Name.gameObject.SetActive(false);
    }

    public void SetupWithUser(OLUser user)
    {
        Avatar.gameObject.SetActive(true);
        Name.gameObject.SetActive(true);
        Name.text = user.OLName;
        Avatar.SetURL(user.OLAvatarURL, true);
    }
}
