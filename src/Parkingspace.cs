/*
 * Counts the ParkingTrigger colliders inside this trigger and runs the unload sequence once four
 * are inside. The next Update stops the vehicle and switches to the unload camera. Meanwhile the
 * coroutine hides the trailer, shows the unloaded cargo, and calls fireDone about two seconds
 * later.
 */
using UnityEngine;
using System;
using System.Collections;

[System.Serializable]
public class Parkingspace : MonoBehaviour
{
  int parkingTriggerCount = 0;
  public string nextLevelName;
  public controlScript controllerGui;
  public bool unloadNow = false;
  bool setCamSettings = false;
  public DriveScript vehicleHandler;
  public GameObject unloadCam;
  public GameObject cargoTrailer;
  public GameObject cargoUnloaded;

  void OnTriggerEnter(Collider coll)
  {
    if(coll.tag == "ParkingTrigger")
    {
      parkingTriggerCount++;
      // The unload only starts on the step from 3 to 4, so leaving and re-entering starts it
      // again.
      if(parkingTriggerCount == 4)
      {
        unloadNow = true;
        StartCoroutine(handleUnload());
      }
    }
  }

  void OnTriggerExit(Collider coll)
  {
      if(coll.tag == "ParkingTrigger")
      parkingTriggerCount--;
  }

  void Update()
  {
    if(unloadNow)
    {
      vehicleHandler.stopForLoading = true;
      // setCamSettings keeps the camera swap to a single time.
      if(!setCamSettings)
      {
        controllerGui.mainCamera.gameObject.SetActive(false);
        unloadCam.SetActive(true);
        setCamSettings = true;
      }
      unloadNow = false;
    }
  }

  public IEnumerator handleUnload()
  {
    yield return new WaitForSeconds(0.5f);
    cargoTrailer.SetActive(false);
    yield return new WaitForSeconds(0.5f);
    cargoUnloaded.SetActive(true);
    yield return new WaitForSeconds(1);
    controllerGui.fireDone();
  }
}
