/*
 * Displays an energy meter. SetNoData hides the view, while SetValue shows it again, writes the
 * clamped energy as "n/max" text and as a slider fraction, and switches between a full marker and
 * a localized countdown with a charging marker.
 */
using System;
using TelsaFen.MeldaVel.Client.Util;
using NGettext;
using UnityEngine;
using UnityEngine.UI;

public class EnergyView : MonoBehaviour 
{
		[SerializeField]
		 private Slider energySlider;
		[SerializeField]
		 private Text energyText;
		[SerializeField]
		 private Text energyTimeText;
		[SerializeField]
		 private GameObject energyFullObject;
		[SerializeField]
		 private GameObject energyChargingObject;

		private ICatalog localization => Messages.UnsafeInstance(null).Catalog;

		public void SetNoData()
		{
			GameObjects.NotActive (gameObject);
		}

		public void SetValue(int energy, int maxEnergy, TimeSpan timeTillFull) 
		{
			GameObjects.Active (gameObject);

			// Clamping keeps the text and slider in range, so energy 12 with max 10 shows 10/10
			// and counts as full.
			energy = Mathf.Clamp(energy, 0, maxEnergy);
			energyText.text = $"{energy}/{maxEnergy}";
			energySlider.value = (float) energy/maxEnergy;

			if (energy == maxEnergy)
			{ 
				GameObjects.NotActive (energyTimeText.gameObject, energyChargingObject.gameObject); 
				GameObjects.Active (energyFullObject.gameObject);
			}
			else
			{
				string format =localization.GetString("{0:D2}h:{1:D2}m:{2:D2}s");
				// Only the hour, minute and second components are used, so 26 hours remaining
				// shows as 02h.
				string time = string.Format(format, timeTillFull.Hours, timeTillFull.Minutes, timeTillFull.Seconds);

				energyTimeText.text = time;

				GameObjects.Active (energyTimeText.gameObject, energyChargingObject.gameObject); 
				GameObjects.NotActive (energyFullObject.gameObject);
			}
		}
	}
