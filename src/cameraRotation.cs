using System;
using UnityEngine;
using UnityEngine.EventSystems;

// Place the script in the Camera-Control group in the component menu
[System.Serializable]
[AddComponentMenu("Camera-Control/Mouse Orbit")]
public class cameraRotation : MonoBehaviour
{
    public Transform target;
    public float distance = 6.0f;
    public float xSpeed = 20f;
    public float ySpeed = 20f;
    public int yMinLimit = 30;
    public int yMaxLimit = 90;
    private float x = 0.0f;
    private float y = 0.0f;
    public int min = 6;
    public int max = 8;
    int xsign = 1;
    public TouchSteering steeringWheel;

    Touch mobileTouch;

    public void Start ()
    {
      var angles = transform.eulerAngles;
      x = angles.y;
      y = angles.x;

      Quaternion rotation = Quaternion.Euler(y, x, 0);
      Vector3 position = rotation * new Vector3(0.0f, 0.0f, -distance) + target.position;

      transform.rotation = rotation;
      transform.position = position;
    }

    public void Update()
    {
      Vector3 cabUp = transform.TransformDirection (Vector3.up);
      Vector3 wheelUp = target.transform.TransformDirection (Vector3.up);
      // When the camera is upside down relative to the target, horizontal swipes are inverted so
      // the orbit still follows the finger.
      if (Vector3.Dot (cabUp, wheelUp) < 0) {
	xsign = -1;
      } else {
	xsign = 1;
      }

      foreach (Touch touch in Input.touches)
      {
        // single screen swipe intiates camera panning
        mobileTouch = touch;
        // Only moved touches steer the camera, never ones over UI or the steering wheel, and never
        // while time is scaled, such as when paused.
        if (touch.phase == TouchPhase.Moved && !guiHit() && Time.timeScale == 1)
        {
          Vector2 deltaPosition = FixedTouchDelta(touch);
          // With xSpeed 20, a 10 pixel swipe turns the camera by 4 degrees.
          x += xsign * deltaPosition.x * xSpeed * 0.02f;
          y -= deltaPosition.y * ySpeed * 0.02f;
          // Pitch stays between yMinLimit and yMaxLimit, 30 to 90 degrees by default.
          y = Mathf.Clamp(y, yMinLimit, yMaxLimit);
          Quaternion rotation = Quaternion.Euler(y, x, 0);
          Vector3 position = rotation * new Vector3(0.0f, 0.0f, -distance) + target.position;
          transform.rotation = rotation;
          transform.position = position;
        }
      }

      // Moves 0.1 per frame toward min at low pitch and toward max above 60 degrees; the new
      // distance is used on the next swipe.
      if(y <= 60)
      {
        distance -=0.1f;
      }
      else
      {
        distance +=0.1f;
      }

      if (distance <= min) {
	distance = min;
      }
      else if (distance >= max) {
	distance = max;
      }
    }

    public Vector2 FixedTouchDelta (Touch aTouch)
    {
        // Scales the touch delta by frame time over touch time so swipe speed does not depend on
        // frame rate; a zero, NaN or infinite ratio falls back to 1.
        float coef = Time.deltaTime / aTouch.deltaTime;
        if (coef == 0 || Single.IsNaN (coef) || Single.IsInfinity (coef))
            coef = 1.0f;

        return aTouch.deltaPosition * coef;
    }

    public bool guiHit()
    {
      //Returns true if the current touch is over a ugui object or the steering wheel.
      //If this is in an update, while the game is running it will drag the camera around anywhere it's touch depending on guiHit(), we don't want it to do that when the players touches an ugui objejct.
        return !(!EventSystem.current.IsPointerOverGameObject(mobileTouch.fingerId) && !steeringWheel.checkTouch(mobileTouch.position));
    }
}
