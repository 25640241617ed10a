/*
 * A component that only holds a required PrefabPool reference.
 */
using UnityEngine;
using Vo;

namespace BeastBreaker.DamageZones
{
    public class DamageZonesView : VoBehaviour
    {
        [RequireReference]
        public PrefabPool viewPool;
    }
}
