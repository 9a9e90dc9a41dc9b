/*
 * Switches between the battle camera and the win or loss layout. RefreshEpicScreen hides both
 * layouts and shows the camera holder. ShowEpicScreen hides the camera and shows the self layout
 * on a win or the enemy layout on a loss.
 */
using TelsaFen.MeldaVel.Client.Util;
using UnityEngine;
using UnityEngine.UI;


public class EpicEndBehaviour : MonoBehaviour
{
    [SerializeField] private GameObject selfLayout;
    [SerializeField] private GameObject enemyLayout;
    [SerializeField] private GameObject cameraHolder;
    
    
    /// <summary>
    /// Assigned in Start, so it is null before the first instance has started.
    /// </summary>
    public static EpicEndBehaviour Instance { get; private set; }

    private void Start()
    {
        Instance = this;
    }

    public void RefreshEpicScreen()
    {
        enemyLayout.SetActive(false);
        selfLayout.SetActive(false);
        cameraHolder.SetActive(true);
    }

    public void ShowEpicScreen(bool isWin)
    {
        cameraHolder.SetActive(false);
        if (isWin)
        {
            selfLayout.SetActive(true);
        }
        else
        {
            enemyLayout.SetActive(true);
        }
    }
}
