/*
 * Shows one timed skill effect as an icon with a fill that drains from full to empty over its
 * length, coloured for good or bad. The object destroys itself once the time has run out. Init
 * places it under a parent, sets the skill icon and records the start time. SetTimeLeft moves that
 * start time to match a remaining time, and Update redraws the fill every frame.
 */
using TelsaFen.MeldaVel.Client.Models;
using UnityEngine;
using UnityEngine.UI;

public class TimedEffectView : MonoBehaviour
{
    [SerializeField] private Image effectImage;
    [SerializeField] private Image effectProgress;

    [SerializeField] private Color goodColor;
    [SerializeField] private Color badColor;
    
    private float totalTime = 0;
    private float startTime = 0;

    /// <summary>
    /// Returns itself so the call can be chained after creating the object.
    /// </summary>
    public TimedEffectView Init(Transform parent, int skillId, float length, bool isGood) {
       (transform as RectTransform).SetParent(parent, false);
       effectImage.sprite = SkillRender.ForSkill(skillId).Icon;
       effectProgress.color = isGood ? goodColor : badColor;
       totalTime = length;
       startTime = Time.time;
       
       
       return this;
    }
    
    public void SetTimeLeft(float timeLeft) {
        // Shifts the start so the remaining time equals timeLeft; with length 10 and timeLeft 4,
        // start is placed 6 seconds before now.
        startTime = Time.time + (timeLeft - totalTime);
    }
    
    public void Update() {
        var passedTime = Time.time - startTime;
        // With length 10 and 2.5 seconds passed, the fill is 1 - 0.25 = 0.75; the clamp keeps the
        // fill between 0 and 1 before the start and after the end.
        effectProgress.fillAmount = 1 - Mathf.Clamp01(passedTime / totalTime);
        
        // The comparison is strict, so the object lasts until elapsed time goes past the length,
        // one frame after the fill reaches zero at the earliest.
        if (passedTime > totalTime) {
            Destroy(gameObject);
        }
    }
}
