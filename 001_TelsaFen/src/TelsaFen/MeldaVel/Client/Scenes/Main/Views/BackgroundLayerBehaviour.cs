/*
 * Shows the background image that matches the last league rank stored in StorageImpl. Ids 1 to 6
 * each have their own RawImage, and any other value falls back to the default image. Refresh runs
 * on every enable and can be called again after the stored rank changes.
 */
using JetBrains.Annotations;
using TelsaFen.MeldaVel.Client.Settings;
using TelsaFen.MeldaVel.Client.Util;
using UnityEngine;
using UnityEngine.UI;

namespace TelsaFen.MeldaVel.Client.Scenes.Main.Views
{
	public class BackgroundLayerBehaviour : MonoBehaviour
	{
		[SerializeField]
		private RawImage defaultRawImage;

		[SerializeField]
		private RawImage id1RawImage;

		[SerializeField]
		private RawImage id2RawImage;

		[SerializeField]
		private RawImage id3RawImage;

		[SerializeField]
		private RawImage id4RawImage;

		[SerializeField]
		private RawImage id5RawImage;

		[SerializeField]
		private RawImage id6RawImage;

		[UsedImplicitly]
		private void OnEnable()
		{
			Refresh();
		}

		public void Refresh()
		{
			StorageImpl storage = StorageImpl.Instance;

			int leagueId = storage.LastLeagueRankId;

			GameObject[] rawImages =
			{
				defaultRawImage.gameObject,
				id1RawImage.gameObject,
				id2RawImage.gameObject,
				id3RawImage.gameObject,
				id4RawImage.gameObject,
				id5RawImage.gameObject,
				id6RawImage.gameObject
			};
			// Turning every image off first means that only the chosen one is left on, even when
			// the rank has changed since the previous refresh.
			GameObjects.NotActive(rawImages);

			switch (leagueId)
			{
				case 1: 
					GameObjects.Active(id1RawImage.gameObject);
					break;

				case 2:
					GameObjects.Active(id2RawImage.gameObject);
					break;

				case 3: 
					GameObjects.Active(id3RawImage.gameObject);
					break;
				
				case 4:
					GameObjects.Active(id4RawImage.gameObject);
					break;

				case 5:
					GameObjects.Active(id5RawImage.gameObject);
					break;

				case 6:
					GameObjects.Active(id6RawImage.gameObject);
					break;
				// Covers 0, negative ids and ids above 6.
				default: 
					GameObjects.Active(defaultRawImage.gameObject);
					break;
			}
		}
	}
}
