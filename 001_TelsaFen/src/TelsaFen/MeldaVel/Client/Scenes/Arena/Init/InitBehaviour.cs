/*
 * On Awake it initializes the base behaviour and the message catalog for the current culture. One
 * second after start it loads the story scene if the main story has not been watched, and
 * otherwise the loading scene.
 */
using System.Collections;
using JetBrains.Annotations;
using TelsaFen.MeldaVel.Client.Scenes.Arena.Story;
using TelsaFen.MeldaVel.Client.Scenes.Loading;
using TelsaFen.MeldaVel.Client.Util;
using UnityEngine;

namespace TelsaFen.MeldaVel.Client.Scenes.Arena.Init
{
    public class InitBehaviour : BaseBehaviour
    {
        private void Awake()
        {
            Initialize();
            Messages.Initialize(Locale.CurrentCultureInfo());
        }

        private IEnumerator Start()
        {
            yield return new WaitForSeconds(1);

            var sceneToLoad = Storage.IsMainStoryWatched ? typeof(LoadingBehaviour) : typeof(StoryBehaviour);
            HudStateController.LoadScene(sceneToLoad);
        }
    }
}
