/*
 * Keeps a list of 2D points. New entries are added as zero vectors, and the PickRandom extension
 * samples one of them.
 */
using BeastBreaker.Beasts.Appearance;
using BeastBreaker.Player.Ability;
using RSG;
using System.Collections.Generic;
using BeastBreaker.Resources;
using UnityEngine;
using Vo;

namespace BeastBreaker.Beasts
{
    public class AvatarSpawnPoints : MonoBehaviour
    {
        public List<Vector2> points = new List<Vector2>();
        
        public void CreateSpawnPoint()
        {
            points.Add(Vector2.zero);
        }

        public Vector2 GetRandom()
        {
            return points.PickRandom();
        }
    }
}
