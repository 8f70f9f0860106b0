/*
 * Spins its object forever about local Z, one full turn every 360/Speed seconds; the default of 90
 * gives four seconds per turn.
 */
using UnityEngine;
using DG.Tweening;

public class GameUIRotatingObj : MonoBehaviour
{
    public float Speed = 90.0f;
    // Use this for initialization
    void Start()
    {
        transform.localRotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, 0.0f));
        transform.DORotate(new Vector3(0, 0, -360.0f), 360.0f / Speed, RotateMode.LocalAxisAdd).SetEase(Ease.Linear).SetLoops(-1);
    }
}
