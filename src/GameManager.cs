/*
 * Holds game-wide settings and helpers. Awake fixes the frame rate at 60 with vsync off and turns
 * off automatic 2D physics simulation. Static helpers snap directions to 32 steps and bounce them
 * off surfaces, Log tags messages with a filter, and IsIntentionButtonDown polls the first
 * player's attack and jab buttons.
 */
using BeastBreaker.Player;
using BeastBreaker.UI;
using CsvHelper;
using Rewired;
using UnityEngine;
using Vo;
using System;
using System.Text;
using BeastBreaker.Arenas;
using RSG;
using UnityEngine.SceneManagement;

namespace BeastBreaker
{
    public class GameManager : VoSingleton<GameManager>
    {
        /// <summary>
        /// Shared by every Log call and cleared at the start of each one.
        /// </summary>
        public static StringBuilder logStringBuilder = new StringBuilder();
        
        //For Collisions
        public const int BEAST_LAYER = 10;
        public const int ATTACK_LAYER = 11;
        public const int NUM_SNAP_DIRECTIONS = 32;

        [Header("Pointers")]
        public FightManager fightManager;
        public Camera worldCamera;

        public int addedDifficulty { get; set; }

        public override void Awake()
        {
            base.Awake();
            QualitySettings.vSyncCount = 0;
            Application.targetFrameRate = 60;
            Physics2D.autoSimulation = false;
        }

        #region Vector Helpers

        public static Vector2 SnapDirection(Vector2 dir)
        {
            return VoHelp2D.SnapDirection(dir, NUM_SNAP_DIRECTIONS);
        }

        public static float SnapAngle(float angle)
        {
            return VoHelp2D.SnapAngle(angle, NUM_SNAP_DIRECTIONS);
        }

        /// <summary>
        /// Reflects dir about the normal and snaps it. While the result points along or into the
        /// surface (dot with the normal at most 0.1), it is rotated one snap step of 360/32 = 11.25
        /// degrees and tried again. The sign of the step depends on which side of the tangent the
        /// result lies.
        /// </summary>
        public static Vector2 BounceAndSnapVectorOffOfSurface(Vector2 dir, Vector2 normal)
        {
            Vector2 result = SnapDirection(Vector2.Reflect(dir, normal));

            while (Vector2.Dot(result, normal) <= 0.1f)
            {
                var tangent1 = new Vector2(normal.y, -normal.x);

                //Whichever tangent is closest to the ideal angle will be used
                bool isT1 = Vector2.Dot(result, tangent1) < 0;
                result = VoHelp2D.GetVector(VoHelp2D.GetAngle(result) + (isT1 ? -1 : 1) * 360f / NUM_SNAP_DIRECTIONS, 1);
            }

            return result;
        }

        #endregion

        public static void Log(string text, LogFilter filter, UnityEngine.Object obj = null)
        {
            logStringBuilder.Clear();
            logStringBuilder.Append(text);
            // Example: Log("Phase: BEGIN", LogFilter.Game) prints the text, then a second line
            // CPAPI:{"cmd":"Filter" "name":"Game"}.
            logStringBuilder.Append("\nCPAPI:{\"cmd\":\"Filter\" \"name\":\"");
            logStringBuilder.Append(filter.ToString());
            logStringBuilder.Append("\"}");
            Debug.Log(logStringBuilder.ToString(), obj);
        }

        public static bool IsIntentionButtonDown()
        {
            // Uses Rewired player 0 and is true only on the frame one of the five buttons goes
            // down.
            var player = ReInput.players.GetPlayer(0);
            return player.GetButtonDown((int)ActionId.ATTACK_SHORT)
                   || player.GetButtonDown((int)ActionId.ATTACK_MID)
                   || player.GetButtonDown((int)ActionId.ATTACK_LONG)
                   || player.GetButtonDown((int)ActionId.JAB_LEFT)
                   || player.GetButtonDown((int)ActionId.JAB_RIGHT);
        }
    }
}
