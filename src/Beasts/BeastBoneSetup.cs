/*
 * Marker MonoBehaviour with no fields or behaviour of its own.
 */
using UnityEngine;

namespace BeastBreaker.Beasts
{
    public class BeastBoneSetup : MonoBehaviour
    {
        
    }
}
