/*
 * Drives a boar's animator from the avatar's position. PlanTurn picks an attack name and a facing
 * flag. SetupTurn then sends them as a trigger and a bool, so it depends on PlanTurn having run
 * first.
 */
using BeastBreaker.Arenas;
using UnityEngine;
using Vo;

namespace BeastBreaker.Beasts.Brains
{
    public class RiggedBoarBrain : BeastBrain
    {
        /// <summary>
        /// Holds the animator trigger name that SetupTurn fires.
        /// </summary>
        string plan;
        bool turnedAround;

        public override void PlanTurn()
        {
            // The boar faces the other way when the avatar is in the east or south triangle.
            turnedAround = IsAvatarInArea(ArenaArea.EastTriangle) || IsAvatarInArea(ArenaArea.SouthTriangle);

            // The centre takes priority over the side triangles, and any other position, north or
            // south outside the centre, falls back to the top lunge.
            if (IsAvatarInArea(ArenaArea.CenterOfArena))
            {
                plan = "Impale Center";
            }
            else if (IsAvatarInArea(ArenaArea.WestTriangle) || IsAvatarInArea(ArenaArea.EastTriangle))
            {
                plan = "Swipe Side";
            }
            else
            {
                plan = "Lunge Top";
            }
        }

        public override void SetupTurn()
        {
            beast.animator.SetTrigger(plan);
            beast.animator.SetBool("Turned Around", turnedAround);
        }

        public override void ResolveTurn()
        {

        }
    }

}
