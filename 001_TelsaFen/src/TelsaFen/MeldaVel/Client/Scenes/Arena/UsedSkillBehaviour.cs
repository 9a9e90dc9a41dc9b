/*
 * Shows a used skill's cast countdown. EnableCastEffect records the duration and start time.
 * FixedUpdate drains the cast icon's fill and writes the whole seconds left into the view, and
 * when time runs out it stops coroutines and makes the view slide. CastIcon and View must be
 * assigned before a cast starts. Interrupt cancels the cast, refills the icon and hides the
 * object.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TelsaFen.MeldaVel.Client.Scenes.Arena
{
    public class UsedSkillBehaviour : MonoBehaviour
    {
        public Image CastIcon
        {
            set { castIcon = value; }
        }

        public UsedSkillView View
        {
            set
            {
                view = value;
            }
        }

        private bool isCast;
        
        private Image castIcon;
        private float castTime;
        private float usedTime;
        private UsedSkillView view;

        private Transform target;
        private float moveSpeed; 
        
        public void StartBehaviour(Transform targetTransform, float speed, float destScale)
        {
            target = targetTransform;
            moveSpeed = speed;
        }

        public void Interrupt()
        {
            isCast = false;
            
            castIcon.fillAmount = 1;
            gameObject.SetActive(false);
        }

        public void EnableCastEffect(float casttime)
        {
            castTime = casttime;
            usedTime = Time.time;
            isCast = true;
        }

        private void FixedUpdate()
        {
            if (isCast)
            {
                // For example, a 3 s cast after 1.2 s leaves 1.8: the fill is 0.6 and the text
                // shows "2", because left + 1 is truncated.
                var left = castTime - (Time.time - usedTime);
                var iAmount = 0f;

                if (left > 0)
                {
                    iAmount = left / castTime;
                    view.CastTimeValue = ((int) (left + 1)).ToString();
                }

                else
                {
                    isCast = false;
                    usedTime = 0f;
                    
                    Release();
                    
                    // The slide runs only while the object is active; inactive objects slide later
                    // in OnEnable.
                    if (gameObject.activeSelf)
                    {
                        view.Slide();
                    }
                }
                
                if (castIcon != null)
                {
                    castIcon.fillAmount = iAmount;
                }                
            }
        }

        /// <summary>
        /// Slides only when no cast is running and a view is assigned; the Unity object check
        /// treats a destroyed view as missing.
        /// </summary>
        private void OnEnable()
        {
            if (!isCast && gameObject.activeSelf && view)
            {
                view.Slide();
            }
        }

        public void Release()
        {
            StopAllCoroutines();
        }
    }
}
