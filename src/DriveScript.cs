using UnityEngine;

//The truck's own script: drives and brakes its wheel colliders from the pedals.
[System.Serializable]
public class DriveScript : MonoBehaviour
{
  public WheelCollider[] wheels;
  public float motorTorque = 800;
  public float brakeTorque = 2000;
  // -1 back, 0 none, 1 forward, set by the gas pedal.
  public float gasInput;
  public bool brakeInput;
  // Set once the truck is parked, for the unloading.
  public bool stopForLoading;

  void FixedUpdate()
  {
    foreach (WheelCollider wheel in wheels)
    {
      wheel.motorTorque = stopForLoading ? 0 : gasInput * motorTorque;
      wheel.brakeTorque = (brakeInput || stopForLoading) ? brakeTorque : 0;
    }
  }
}
