/*
 * Holds chosen rotation axes at the angles the object had in Awake; each DOUpdate call writes
 * those saved angles back.
 */
using DG.Tweening;
using UnityEngine;

public class LockDOTweenPathRotation : MonoBehaviour
{
  public bool lockX;
  public bool lockY;
  public bool lockZ;

  private float x;
  private float y;
  private float z;

  private DOTweenPath path;

  public void Awake()
  {
    x = transform.eulerAngles.x;
    y = transform.eulerAngles.y;
    z = transform.eulerAngles.z;
  }

  private void Reset()
  {
    if (!path)
        path = this.gameObject.GetComponent<DOTweenPath>();
    if (!path)
        return;
  }

  public void DOUpdate()
  {
    // Unlocked axes keep their current angle, whatever rotated them since Awake.
    transform.eulerAngles = new Vector3(lockX ? x : transform.eulerAngles.x, lockY ? y : transform.eulerAngles.y, lockZ ? z : transform.eulerAngles.z);
  }
}
