using System;
using UnityEngine;

//A script to represent the position and rotation of the wheels in the truck using the wheelcolliders.
[System.Serializable]
public class  WheelAlignmentScript : MonoBehaviour
{
  //The corresponding wheel collider to represent
  public WheelCollider CorrespondingCollider;
  //Storing the accumulated spin angle of the wheel
  private float RotationValue = 0.0f;
  //Storing the rotation to apply to the wheels as some wheels are rotated 180 degrees.
  private int wheelRotation = 0;

  //Initialising the rotation applied to the wheels
  public void  Start ()
  {
    // Wheels on these named colliders are mounted mirrored and need a 180 degree roll to face
    // outward.
    if (CorrespondingCollider.name == "Frc" || CorrespondingCollider.name == "Rrc" || CorrespondingCollider.name == "Rr2c")
    {
      wheelRotation = 180;
    }
  }

  public void FixedUpdate ()
  {
    //apply rotation to the mesh with steering angle, wheel rotation, and the correction for some 180 degrees rotated wheels
    transform.rotation = CorrespondingCollider.transform.rotation *  Quaternion.Euler(RotationValue, CorrespondingCollider.steerAngle, wheelRotation);
    //rotate the wheels!
    RotationValue += CorrespondingCollider.rpm * 6 * Time.deltaTime;
  }
}
