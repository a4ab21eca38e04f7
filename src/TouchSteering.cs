using UnityEngine;

//The on-screen steering wheel: a touch on it turns the front wheels by its offset from the centre.
[System.Serializable]
public class TouchSteering : MonoBehaviour
{
  public float radius = 100;
  public float maxSteerAngle = 30;
  public WheelCollider[] wheels;

  public bool checkTouch(Vector2 position)
  {
    float x = position.x - transform.position.x;
    float y = position.y - transform.position.y;
    return x * x + y * y <= radius * radius;
  }

  void Update()
  {
    foreach (Touch touch in Input.touches)
    {
      if (checkTouch(touch.position))
      {
        // The angle stays when the finger lifts.
        float angle = maxSteerAngle * Mathf.Clamp((touch.position.x - transform.position.x) / radius, -1, 1);
        foreach (WheelCollider wheel in wheels) wheel.steerAngle = angle;
      }
    }
  }
}
