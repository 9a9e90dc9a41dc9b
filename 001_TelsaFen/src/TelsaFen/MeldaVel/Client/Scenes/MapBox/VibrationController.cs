/*
 * Repeats device vibration while enabled. EnableVibration vibrates once and starts the repeats
 * only if the stored setting is on. Update, called each frame, vibrates again once more than two
 * seconds have passed, and DisableVibration stops the repeats.
 */
using TelsaFen.MeldaVel.Client.Settings;
using UnityEngine;

namespace TelsaFen.MeldaVel.Client.Scenes.MapBox {
 class VibrationController {
  readonly IStorage storage;
  public VibrationController (IStorage storage)
   {
    this.storage = storage;
   }
  bool vibrationEnabled;
  float lastVibrateTime;
  const float VibrationRate = 2f;

  public void DisableVibration()
   {
    vibrationEnabled = false;
   }

  public void EnableVibration () {
   if (storage.VibrationIsOn)
    {
     Devices.VibrateCompat();
     lastVibrateTime = Time.time;
     vibrationEnabled = true;
    }
   }

  public void Update()
   {
    if (vibrationEnabled && Time.time - lastVibrateTime > VibrationRate)
     {
      lastVibrateTime = Time.time;
      Devices.VibrateCompat();
     }
   }
  }
 }
