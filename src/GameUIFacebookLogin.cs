/*
 * Component whose Start and Update are both empty, so it does nothing.
 */
using UnityEngine;

public class GameUIFacebookLogin : MonoBehaviour
{
	void Start ()
    {
    }

    void Update ()
    {
	
	}
}
