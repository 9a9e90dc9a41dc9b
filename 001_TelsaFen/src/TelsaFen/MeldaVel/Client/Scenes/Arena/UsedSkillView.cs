/*
 * Holds the images of one used-skill item and writes its cast time and rank labels. Slide fires
 * the "Slide" animator trigger when an animator is assigned. OnDisable stores the animator time
 * and OnEnable restores it, so an item that SkillsHistory deactivates and later shows again
 * resumes its animation at the stored point.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TelsaFen.MeldaVel.Client.Scenes.Arena
{
    public class UsedSkillView : MonoBehaviour
    {
        private const string SlideAnimationTrigger = "Slide"; 
        
        [SerializeField]
        private Image backgroundImage;
        [SerializeField]
        private Image skillImage;
        [SerializeField]
        private Image castImage;
        [SerializeField]
        private Text castTimeText;
        [SerializeField]
        private Text currentRankText;
        [SerializeField] private Animator animator;
        
        /// <summary>
        /// Animator time saved in OnDisable and written back in OnEnable.
        /// </summary>
        private double animationTimeOnDisable;

        public Image BackgroundImage { get { return backgroundImage; } }
        public Image SkillImage { get { return skillImage; } }
        public Image CastImage { get { return castImage; } }
        
        /// <summary>
        /// Rank text is written without a null check, unlike the cast time text below.
        /// </summary>
        public int CurrentRank { set { currentRankText.text = value.ToString(); } }
        
        public string CastTimeValue { set {
            if (null != castTimeText)
                castTimeText.text = value;
        } }
        
        public void Slide () {
            if (animator) {
                animator.SetTrigger(SlideAnimationTrigger);
            }
        }
        
        public void OnDisable () {
            this.animationTimeOnDisable = animator.GetTime();
        }
        
        public void OnEnable () {
            animator.SetTime(animationTimeOnDisable);
        }
    }
}
