using System.Collections;
using System.Collections.Generic;
using BeastBreaker.Records;
using Rewired;
using UnityEngine;
using Vo;

namespace BeastBreaker.UI
{
	public class FightViewController : VoBehaviour {

		public static FightViewController I;

		[RequireReference]
		public FightView view;

		[RequireReference]
		public BeastBreaker.Beasts.BeastStatsView beastView;

		[RequireReference]
		public WorldCamera worldCamera;

		[RequireReference]
		public BeastBreaker.Resources.ResourceView fleeView;

		[RequireReference]
		public RectTransform canvasTransform;

		[RequireReference]
		public FightManager fightManager;

		[RequireReference]
		public FightOverViewController fightOver;

		[RequireReference]
		public CanvasGroup damageFlashGroup;

		void Awake()
		{
			if (I != null) Destroy(gameObject);
			I = this;
		}

		

		void OnEnable()
		{
			fightManager.onFightStart += OnFightStart;
			fightManager.onFightEnd += OnFightEnd;
		}

		void OnDisable()
		{
			fightManager.onFightStart -= OnFightStart;
			fightManager.onFightEnd -= OnFightEnd;
		}

		/// <summary>
		/// The damage handler is added per fight and removed in OnFightEnd, so the same avatar
		/// entity must still be in fightManager.avatar at that point.
		/// </summary>
		void OnFightStart()
		{
			beastView.SetBeastStats(fightManager.beast.stats, fightManager.beast);
			fleeView.SetResource(fightManager.flee);
			fightManager.avatar.entity.onDamaged += OnAvatarDamaged;
		}

		void OnFightEnd(EndCondition endCondition)
		{
			fightOver.EndFight(endCondition);
			fightManager.avatar.entity.onDamaged -= OnAvatarDamaged;
		}

		/// <summary>
		/// Scales so the arena's width fills the playfield rect's share of the canvas. Example:
		/// arena width 10, a canvas 1920 wide and a playfield 960 wide give canvasWorldWidth 20 and
		/// 20/1920 units per pixel. At aspect 16/9 the visible height is 11.25, so the FOV is
		/// 2·atan(5.625 / cameraDist) in degrees. The camera is offset by the negated canvas-space
		/// playfield centre, converted to world units.
		/// </summary>
		public void AlignCameraToArena()
		{
			//project arena to canvas space
			Vector3 arenaCenter = view.playfield.parent.TransformPoint(view.playfield.rect.center);

			Vector3 arenaInCanvas = canvasTransform.InverseTransformPoint(arenaCenter);

			var canvasWorldWidth = VoSingleton<FightManager>.I.arena.width * (canvasTransform.rect.width / view.playfield.rect.width);
			var fieldHeight = canvasWorldWidth / worldCamera.camera.aspect;
			var unitsPerPixel = canvasWorldWidth / canvasTransform.rect.width;

			Vector2 cameraPos = new Vector2(-arenaInCanvas.x, -arenaInCanvas.y) * unitsPerPixel;
			var cameraFOV = 2 * Mathf.Atan((fieldHeight / 2) / worldCamera.cameraDist) * Mathf.Rad2Deg;

			worldCamera.camera.fieldOfView = cameraFOV;
			worldCamera.position = cameraPos;
		}

		void OnAvatarDamaged(DamageRecord damageRecord)
		{
			if (damageRecord.damageApplied > 0)
			{
				StartCoroutine(FlashDamageCo());
			}
		}

		/// <summary>
		/// Each flash takes a new id; an older coroutine sees the mismatch after its next yield and
		/// stops, so only the newest one writes alpha.
		/// </summary>
		int flashId = 0;
		IEnumerator FlashDamageCo()
		{
			flashId++;
			int id = flashId;
			
			float flashTime = 0.75f;
			float t = 0;
			while (t < flashTime)
			{
				t += Time.deltaTime;
				// Alpha falls from about 1 to 0 over 0.75 seconds, eased by VoHelp.SmoothOut.
				var ratio = VoHelp.SmoothOut(Mathf.Clamp01(t / flashTime));

				damageFlashGroup.alpha = 1 - ratio;
				
				yield return null;

				if (id != flashId) yield break;
			}
		}
	}
}
