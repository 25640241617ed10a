/*
 * Shows a Resource as a fill bar whose width is percentBar's anchorMax.x, animating it toward the
 * new percent whenever the resource raises onGain or onLose. Handlers are attached only while the
 * component is enabled and has a resource. The bar snaps to the current value without animation on
 * enable and on SetResource.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Vo;

namespace BeastBreaker.Resources
{
	public class ResourceBarView : ResourceView
	{
		public Resource							resource { get; private set; }

		[Tooltip("PercentBar is controlled by AnchorMax.x")]
		public RectTransform				percentBar;
		public ResourceLabelView			label;

		public ChangeAnimation				gainAnimation;
		public ChangeAnimation				loseAnimation;
		public ChangeAnimation				flashAnimation;

		public Image[]						colorTargets;

		/// <summary>
		/// Each animation takes the next value of this counter; once a newer one starts, older
		/// coroutines stop at their next frame.
		/// </summary>
		int									animId;

		public float							percent
		{
			get => percentBar.anchorMax.x;
			// Clamped to 0..1, so a negative percent from a resource without a max shows an empty
			// bar.
			set => percentBar.anchorMax = new Vector2(Mathf.Clamp01(value), percentBar.anchorMax.y);
		}

		void OnEnable()
		{
			StartListening();
			UpdateInstant();
		}
		void OnDisable()
		{
			StopListening();
		}

		void StartListening()
		{
			if (resource == null) return;

			resource.onGain += OnGainResource;
			resource.onLose += OnLoseResource;

		}
		void StopListening()
		{
			if (resource == null) return;
			
			resource.onGain -= OnGainResource;
			resource.onLose -= OnLoseResource;
		}

		void OnGainResource(ResourceChangeRecord record)
		{
			var endPerc = resource.percent;
			// Starts from the bar's current value, which may be part way through an earlier
			// animation.
			StartCoroutine(AnimateChangeCo(percent, endPerc, gainAnimation));
		}
		void OnLoseResource(ResourceChangeRecord record)
		{
			var endPerc = resource.percent;
			StartCoroutine(AnimateChangeCo(percent, endPerc, loseAnimation));
		}

		void UpdateInstant()
		{
			if (resource == null) return;
			percent = resource.percent;
		}

		IEnumerator AnimateChangeCo(float startPercent, float endPercent, ChangeAnimation anim)
		{
			animId += 1;
			var id = animId;

			var t = 0f;
			while(t < anim.duration)
			{
				t += Time.deltaTime;
				// Normalised time is clamped so the final frame evaluates both curves at exactly
				// 1.
				var x = Mathf.Clamp01(t / anim.duration);

				var effectAmount = anim.movementCurve.Evaluate(x);
				percent = VoHelp.FreeLerp(startPercent, endPercent, effectAmount);

				var color = anim.colorCurve.Evaluate(x);
				foreach (var img in colorTargets)
				{
					img.color = color;
				}

				yield return null;

				// if we started a new animation, this one dies
				if (id != animId) yield break;
			}
		}
		public override void	Flash()
		{
			// Start and end are equal, so only the colour gradient plays.
			StartCoroutine(AnimateChangeCo(percent, percent, flashAnimation));
		}
		public override void SetResource(Resource resource)
		{
			if (!resource.hasMax)
			{
				// Only logs; the resource is still bound.
				Debug.LogError("ResourceBarView can only display resources with max values!", this);
			}

			if (this.resource != null) StopListening();
			this.resource = resource;
			// When inactive, OnEnable does the subscribing later.
			if (isActiveAndEnabled) StartListening();

			UpdateInstant();

			label?.SetResource(resource);
		}
		public override void ClearResource()
		{
			label?.ClearResource();
			StopListening();

			resource = null;
		}

		[System.Serializable]
		public class ChangeAnimation
		{
			public Gradient					colorCurve;
			public float					duration = 1f;
			public AnimationCurve			movementCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
		}
	}
}
