/*
 * Drives the avatar's visuals from gameplay events. Projectile move, step, impact and aim events,
 * together with the avatar's overlap and death events, set animator triggers, swap between the
 * empty-hand and full-hand objects, turn the rig and spawn step effects. Update runs a damped
 * spring that squashes and stretches root1 according to how far the object moved that frame.
 * Handlers are subscribed in OnEnable and removed in OnDisable. FaceDirection is shared by the
 * handlers to rotate the roots, mirror the transform and optionally turn the aim bone.
 */
using BeastBreaker.Effects;
using BeastBreaker.Records;
using UnityEngine;
using Vo;

namespace BeastBreaker.Player
{
    [RequireComponent(typeof(Avatar))]
    [RequireComponent(typeof(Projectile))]
    [RequireComponent(typeof(Animator))]
    public class AvatarView : MonoBehaviour
    {
        public Transform root1;
        public Transform root2;
        public Transform lookBone;
        public Transform aimBone;

        public GameObject emptyHandGameObject;
        public GameObject fullHandGameObject;

        public float stretchMod = 1;
        public float stretchMax = 0.8f;
        public float stretchSpring = 10;
        public float stretchDamp = 10;

        public Transform stepPlacement1;
        public Transform stepPlacement2;

        public StepEffect stepEffectPrefab;

        /// <summary>
        /// `stretch` is kept within ±stretchMax, and `stretchVel` is the spring's velocity.
        /// </summary>
        float stretch;
        float stretchVel;
        Vector2 lastPos;
        /// <summary>
        /// Alternates between 0 and 1 to place footprints on stepPlacement1 and stepPlacement2 in
        /// turn.
        /// </summary>
        int stepIndex;
        float crawlTimeStart;

        public Avatar avatar { get; private set; }
        public Animator animator { get; private set; }
        public Projectile projectile { get; private set; }

        private void Awake()
        {
            avatar = GetComponent<Avatar>();
            animator = GetComponent<Animator>();
            projectile = GetComponent<Projectile>();
        }

        void OnEnable()
        {
            // Resetting here keeps the first Update from counting a jump from an old position as
            // travel.
            lastPos = transform.position;
            projectile.onStartMove += OnStartMove;
            projectile.onTakeStep += OnTakeStep;
            projectile.onImpact += OnImpact;
            projectile.onEndMove += OnEndMove;
            projectile.onAim += OnAim;
            projectile.onStopAiming += OnStopAiming;
            avatar.onLeaveOverlapStart += OnLeaveOverlapStart;
            avatar.onLeaveOverlapStop += OnLeaveOverlapStop;
            avatar.entity.onDie += OnDie;
        }

        void OnDisable()
        {
            projectile.onStartMove -= OnStartMove;
            projectile.onTakeStep -= OnTakeStep;
            projectile.onImpact -= OnImpact;
            projectile.onEndMove -= OnEndMove;
            projectile.onAim -= OnAim;
            projectile.onStopAiming -= OnStopAiming;
            avatar.onLeaveOverlapStart -= OnLeaveOverlapStart;
            avatar.onLeaveOverlapStop -= OnLeaveOverlapStop;
            avatar.entity.onDie -= OnDie;
        }

        private void Update()
        {
            Vector2 newPos = transform.position;
            float travel = (lastPos - newPos).magnitude;
            lastPos = newPos;
            // Each unit moved adds 0.01 × stretchMod to the velocity, so moving 20 units with
            // stretchMod 1 adds 0.2. The value is then integrated, clamped and pulled back toward
            // zero by the damped spring.
            stretchVel += travel * 0.01f * stretchMod;
            stretch += stretchVel * Time.deltaTime;
            stretch = Mathf.Clamp(stretch, -stretchMax, stretchMax);
            stretchVel -= (stretchSpring * stretch + stretchVel * stretchDamp) * Time.deltaTime;
            // A stretch of 0.2 scales root1 to (1.2, 0.8), widening it as it flattens.
            root1.localScale = new Vector3(1 + stretch, 1 - stretch, 1);
            // Once the crawl direction is found, it is faced every frame while leaving the
            // overlap.
            if (avatar.isLeavingOverlap && avatar.leaveOverlapDir != Vector2.zero)
            {
                FaceDirection(avatar.leaveOverlapDir);
            }

        }

        private void OnStartMove()
        {
            ShowFullHand();
            animator.SetTrigger("Run");
        }

        private void OnTakeStep(int stepCount, MovePath movePath)
        {
            FaceDirection(projectile.moveDir);
            // On the last step, the stop trigger follows the dominant axis. A tie counts as
            // vertical, so (1,1) gives StopUp.
            if (projectile.stepsRemaining <= 1)
            {
                ShowEmptyHand();
                bool isHorizontal = Mathf.Abs(projectile.moveDir.x) > Mathf.Abs(projectile.moveDir.y);
                if (isHorizontal)
                {
                    animator.SetTrigger("StopSide");
                }
                else if (projectile.moveDir.y > 0)
                {
                    animator.SetTrigger("StopUp");
                }
                else
                {
                    animator.SetTrigger("StopDown");
                }
                stretch = 0;
            }

            // Each step spawns an effect at the alternate foot, rotated to the move direction.
            StepEffect step = Instantiate(stepEffectPrefab);

            if (stepIndex == 0)
            {
                step.transform.position = stepPlacement1.position;
                step.transform.rotation = Vo.VoHelp2D.GetQuaternion(Vo.VoHelp2D.GetAngle(projectile.moveDir));
                stepIndex = 1;
            }
            else if (stepIndex == 1)
            {
                step.transform.position = stepPlacement2.position;
                step.transform.rotation = Vo.VoHelp2D.GetQuaternion(Vo.VoHelp2D.GetAngle(projectile.moveDir));
                stepIndex = 0;
            }
        }

        private void OnImpact(ImpactRecord impact, MovePath movePath)
        {
            // Snaps to full squash and faces opposite the impact normal, that is, into the surface
            // hit.
            stretch = -stretchMax;
            FaceDirection(-impact.normalDir);
        }

        private void OnEndMove(MovePath movePath)
        {
            // Uses the same trigger choice as the last step in OnTakeStep.
            bool isHorizontal = Mathf.Abs(projectile.moveDir.x) > Mathf.Abs(projectile.moveDir.y);
            if (isHorizontal)
            {
                animator.SetTrigger("StopSide");
            }
            else if (projectile.moveDir.y > 0)
            {
                animator.SetTrigger("StopUp");
            }
            else
            {
                animator.SetTrigger("StopDown");
            }
            ShowEmptyHand();
            stretch = 0;
        }

        private void OnAim(AimData aimData)
        {
            if (aimData.hasMovement)
            {
                FaceDirection(aimData.startDir);
                ShowFullHand();
            }
            else
            {
                // Aiming with no movement turns the body but leaves the aim bone where it was.
                FaceDirection(aimData.startDir, false);
                ShowEmptyHand();
            }
        }

        private void OnStopAiming()
        {
            ShowEmptyHand();
        }

        private void OnLeaveOverlapStart()
        {
            animator.SetTrigger("Crawl");
            crawlTimeStart = Time.time;
        }

        private void OnLeaveOverlapStop()
        {
            // A crawl shorter than 0.15 seconds returns to Idle instead of playing StopCrawl.
            if (Time.time - crawlTimeStart < 0.15f)
            {
                animator.SetTrigger("Idle");
            }
            else
            {
                animator.SetTrigger("StopCrawl");
            }
        }

        private void OnDie(Records.DeathRecord record)
        {
            animator.SetTrigger("Die");
        }

        private void ShowFullHand()
        {
            fullHandGameObject.SetActive(true);
            emptyHandGameObject.SetActive(false);
        }

        private void ShowEmptyHand()
        {
            emptyHandGameObject.SetActive(true);
            fullHandGameObject.SetActive(false);
        }

        private void FaceDirection(Vector2 direction, bool moveAimBone = true)
        {
            float angle = 0;
            float dirAngle = VoHelp2D.GetAngle(direction);
            // root2 gets the opposite rotation to root1.
            root1.localRotation = Quaternion.AngleAxis(dirAngle, Vector3.forward);
            root2.localRotation = Quaternion.AngleAxis(-dirAngle, Vector3.forward);
            // Angles beyond ±90 keep scale x at 1 and aim at dirAngle − 180, so 135 aims at −45.
            // Other angles mirror x to −1 and aim at dirAngle, so 30 aims at 30.
            if (dirAngle < -90 || dirAngle > 90)
            {
                transform.localScale = new Vector3(1, 1, 1);
                angle = dirAngle - 180;
            }
            else
            {
                transform.localScale = new Vector3(-1, 1, 1);
                angle = dirAngle;
            }
            if (moveAimBone)
            {
                aimBone.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
            }
        }
    }
}
