using System.Collections;
using TelsaFen.MeldaVel.Client.Util;
using UnityEngine;

namespace TelsaFen.MeldaVel.Client.Scenes.Arena
{
    /// <summary>
    /// Создает эффект сферы + столкновение
    /// </summary>
    public class MagicBoltDriver : MonoBehaviour
    {
        /// <summary>
        /// Тип цели, в сторону которой отправились эффекты: либо игрок, либо противник
        /// </summary>
        public enum Target
        {
            Self,
            Villain
        }

        public enum TargetType
        {
            Damage,
            Cast,
            Position,
            Ultimate,
            ComboCast
        }

        [SerializeField] private bool isTotem = false;
        [SerializeField] private MagicalFX.FX_MoverRandom mover;

        [SerializeField]
        private bool useForceDelay;

        [SerializeField] private float forceEffectHitTime;
        [SerializeField] private EffectSettings effectSettings;
        [SerializeField] private GameObject hitEffect;
        [SerializeField] private bool useZeroTransform;
        [SerializeField] private bool forceTargetPosition;

        [SerializeField]
        private bool traectory;

        [SerializeField] private GameObject traectoryObject;

        /// <summary>
        /// Это объект-сиблинг нашего эффекта, который отвечает за конвертации траекторных данных
        /// </summary>
        private GameObject traectoryDriver;

        private bool isHitDone;
        private float instanceTime;
        private float traectoryStep = 10f;
        private Vector3 lastpos = Vector3.zero;

        public bool overrideScale = true;
        private Transform _target;

        /// <summary>
        /// Per-second movement used by Update; it is zeroed when an external effect system drives
        /// the motion.
        /// </summary>
        public float speed = 1f; // moving speed
        private float angularSpeed;
        public float autodestroyTime;
        public TargetType instanceTargetType;
        public Target instanceTarget;
        public TargetType destinationTargetType;
        public Target destinationTarget;
        Vector3 startPosition = Vector3.zero;

        public bool UseZeroTransform
        {
            get { return useZeroTransform; }
        }

        /// <summary>
        /// Задает текущую цель эффекта и высчитывает направление, обычно вызывается внешним менеджером эффектов
        /// </summary>
        public Transform target
        {
            // Setting the target records the start point for the arc and configures any
            // effect-settings movement.
            get { return _target; }
            set
            {
                _target = value;
                startPosition = this.transform.position;

                if (traectory)
                {
                    // The arc helper is a sibling under the same parent, so its localPosition is
                    // in the same space as this driver.
                    traectoryDriver = new GameObject("TraectoryDriver");
                    traectoryDriver.transform.SetParent(this.transform.parent);
                    traectoryDriver.transform.localEulerAngles = Vector3.zero;
                    traectoryDriver.transform.position = traectoryObject.transform.position;
                }

                // The component on this object and the serialized reference are configured
                // independently; when both exist, both are set.
                if (GetComponent<EffectSettings>() != null)
                {
                    // scripts/effectsettings
                    GetComponent<EffectSettings>().Target = _target.gameObject;
                    GetComponent<EffectSettings>().MoveDistance =
                        Vector3.Distance(this.transform.position, _target.position);
                    this.gameObject.SetActive(true);
                }

                if (effectSettings)
                {
                    effectSettings.Target = _target.gameObject;
                    effectSettings.MoveDistance =
                        Vector3.Distance(effectSettings.transform.position, _target.position);
                    this.gameObject.SetActive(true);
                }
            }
        }

        /// <summary>
        /// Позволяет выставить, за какое количество секунд частица должна достигнуть цели
        /// </summary>
        public float TimeToHit
        {
            // Must be set after target, since the distance to _target is read here. For example, 6
            // units over 2 seconds gives a speed of 3.
            set
            {
                float time = value;
                float distance = Vector3.Distance(this.transform.position, _target.transform.position);
                // A time of zero gives an infinite speed, so the bolt reaches the target on the
                // next frame.
                speed = distance / time;
                // count parabolic step
                traectoryStep = distance / time;

                if (GetComponent<EffectSettings>() != null)
                {
                    // используем это поле для манипуляций эффектами из Global Fire (префаб и скрипты)
                    GetComponent<EffectSettings>().MoveSpeed = speed;
                    // Movement is handed over to EffectSettings, so Update no longer moves this
                    // transform itself.
                    speed = 0;
                }
                else if (effectSettings)
                {
                    distance = Vector3.Distance(effectSettings.transform.position, _target.transform.position);
                    speed = distance / time;

                    effectSettings.MoveSpeed = speed;
                    effectSettings.MoveDistance = distance;
                    if (useForceDelay)
                    {
                        // The coroutine is started by name so OnDestroy can stop it by the same
                        // name.
                        StartCoroutine("EnabeForceDelay", time);
                    }
                }

                if (mover)
                {
                    // используем это поле для манипуляций эффектами из префаба MagicalFX
                    mover.Init(time, _target);
                    speed = 0;
                }
            }
        }

        private OverHeadText overHeadText;

        public bool IsTotem
        {
            get { return isTotem; }
        }

        public void Init()
        {
        }

        /// <summary>
        /// Вызывается при создании инстанса
        /// </summary>
        void Start()
        {
            instanceTime = Time.time;

            if (autodestroyTime > 0)
            {
                // Автоуничтожение эффекта по таймеру
                Destroy(this.gameObject, autodestroyTime);
            }
        }

        void OnDestroy()
        {
            StopCoroutine("EnabeForceDelay");
        }

        /// <summary>
        /// Ожидает, когда наша частица будет полностью готова для отображения в зоне боя
        /// </summary>
        /// <param name="seconds">количество секунд</param>
        /// <returns>IEnumerator</returns>
        private IEnumerator EnabeForceDelay(float seconds)
        {
            // The effect is shown forceEffectHitTime seconds before impact; for example, 2 s
            // travel and 0.5 s gives a 1.5 s wait, never negative.
            float delay = seconds - forceEffectHitTime;
            if (delay < 0)
            {
                delay = 0;
            }

            // Uses unscaled time, so the delay is not affected by Time.timeScale changes.
            yield return new WaitForSecondsRealtime(delay);
            effectSettings.gameObject.SetActive(true);
        }

        void Update()
        {
            // Update does nothing until the target has been set.
            if (target == null)
            {
                return;
            }

            var step = speed * Time.deltaTime; // calculate distance to move

            this.transform.position = Vector3.MoveTowards(this.transform.position, target.position, step);

            if (traectory)
            {
                // Since we are here (anywhere, main driver) make a parabolic movement of our
                // additional object - external trajectory
                float distance = Vector3.Distance(startPosition, this.transform.position);
                float all = Vector3.Distance(startPosition, target.position);

                // The height goes 0, then 1 at midway, then 0 at arrival; for example, halfway
                // along, the object is raised 1 unit.
                float parabola = Mathf.Sin((distance / all) * Mathf.PI); // +- PI relation

                traectoryDriver.transform.localPosition =
                    new Vector3(this.transform.localPosition.x, this.transform.localPosition.y + parabola,
                        this.transform.localPosition.z);
                traectoryObject.transform.position = traectoryDriver.transform.position;

                // Set our object infront of our direction
                if (lastpos != Vector3.zero)
                {
                    traectoryObject.transform.forward = (traectoryObject.transform.position - lastpos);
                }

                lastpos = traectoryObject.transform.position;
            }

            // Snaps onto the target, so the proximity check below succeeds within the same frame.
            if (forceTargetPosition)
            {
                this.transform.position = target.position;
            }

            // check if the distance is very small
            if (Vector3.Distance(this.transform.position, target.position) < 0.1f)
            {
                if (!isHitDone) // this Hit effect is done only once
                {
                    isHitDone = true;

                    HitEffect();
                }

                // Without an autodestroy time the bolt is removed on arrival; otherwise it lives
                // until the timer set in Start.
                if (RichNumber.IsEqualsFloat(autodestroyTime, 0)) // no autodestroy is set
                {
                    Destroy(this.gameObject);
                }
            }
        }

        /// <summary>
        /// Создает эффект столкновения, описываемый в префабе
        /// </summary>
        private void HitEffect()
        {
            if (hitEffect != null)
            {
                GameObject hit = Instantiate(hitEffect, this.transform.position, Quaternion.identity);
                // wait, this is instanced object, which can may use ALREADY disabled driver transform,
                hit.transform.SetParent(this.transform.parent);
                hit.transform.localEulerAngles =
                    Vector3.zero; // need to set, because it is still attached to driver transform
            }
        }
    }
}
