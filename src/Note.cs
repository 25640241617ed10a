/*
 * Empty component with no fields, methods or Unity messages.
 */
using UnityEngine;
using TMPro;

namespace BeastBreaker
{
    public class Note : MonoBehaviour
    {
        
    }
}
