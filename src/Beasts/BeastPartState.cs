/*
 * Plain class that declares no members.
 */
using UnityEngine;

namespace BeastBreaker.Beasts
{
    public class BeastPartState
    {
        
    }
}
