/*
 * Beast organ bound to the nearest BeastBone at or above it. When the core dies, it tells the
 * owning beast, if there is one, and then kills its bone. The death handler is subscribed only
 * while the component is enabled.
 */
using BeastBreaker.Beasts;
using Vo;

namespace BeastBreaker.Beasts.Parts
{
    public class BeastCore : BeastOrgan
    {
        public BeastBone bone { get; private set; }

        protected override GameLayer layer => GameLayer.BeastCore;
        protected override string tag => "BeastCore";

        protected override void Awake()
        {
            base.Awake();
            // GetComponentInParent checks this object first and then each ancestor in turn.
            bone = GetComponentInParent<BeastBone>();

            if (bone == null)
            {
                UnityEngine.Debug.LogError("ERROR: BeastCore requires a bone parent!", this);
            }
        }

        /// <summary>
        /// Subscribing in OnEnable and unsubscribing in OnDisable means a disabled core ignores
        /// deaths.
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();
            entity.onDie += OnDie;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            entity.onDie -= OnDie;
        }

        /// <summary>
        /// The beast hears about the core's death before the bone dies.
        /// </summary>
        public void OnDie(Records.DeathRecord record)
        {
            if (beast != null)
            {
                beast.OnCoreDie(this, record);
            }
            bone.Die(record);
        }
    }

}
