/*
 * Declares TurnUI, an empty MonoBehaviour with no fields or behaviour.
 */
using UnityEngine;

#pragma warning disable

namespace BeastBreaker.UI
{
    public class TurnUI : MonoBehaviour
    {
        
    }
}
