/*
 * Writes a Resource into a TextMeshPro label by filling the placeholders in format, and redraws
 * whenever the resource raises onChangeAmount or onChangeMax. Optionally it tints the text by
 * comparing the amount with the resource's start amount. With autoActivate it shows its GameObject
 * only while the amount is above 0.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Vo;


namespace BeastBreaker.Resources
{
	[RequireComponent(typeof(TMP_Text))]
	public class ResourceLabelView : ResourceView
	{
		public enum AnimationType
		{
			None,
			Speed,
			Lerp,
		}

		public Resource					resource { get; private set; }

		[Tooltip("{value} = current value\n{max} = max value\n{remaining} = max-value")]
		public string					format = "{value}/{max}";

		public TMP_Text					label;
		public AnimationType			animationType;

		[Tooltip("Turn this on to have this GameObject automatically enable/disable if the value is >0")]
		public bool						autoActivate;

		public bool						changeColor;
		[ShowIfBool(nameof(changeColor))]
		public Color					defaultColor;
		[ShowIfBool(nameof(changeColor))]
		public Color					aboveStartAmntColor;
		[ShowIfBool(nameof(changeColor))]
		public Color					belowStartAmntColor;

		/// <summary>
		/// Unity calls Reset when the component is added or reset in the editor, filling label from
		/// the required TMP_Text.
		/// </summary>
		void Reset()
		{
			label = GetComponent<TMP_Text>();
		}

		void OnEnable()
		{
			// With autoActivate the GameObject is switched off at an amount of 0, so subscriptions
			// are not tied to enable and disable; otherwise disabling would stop the updates that
			// switch it back on.
			if(!autoActivate) StartListening();
			UpdateDisplay();

		}
		void OnDisable()
		{
			if(!autoActivate) StopListening();
		}


		void StartListening()
		{
			if (resource == null) return;

			resource.onChangeAmount += OnChangeAmount;
			resource.onChangeMax += OnChangeMax;
		}
		void StopListening()
		{
			if (resource == null) return;

			resource.onChangeAmount -= OnChangeAmount;
			resource.onChangeMax -= OnChangeMax;
		}


		void OnChangeMax(int oldMax, int newMax)
		{
			UpdateDisplay();
		}
		void OnChangeAmount(ResourceChangeRecord record)
		{
			UpdateDisplay();
		}

		void UpdateDisplay()
		{
			if (resource == null) return;

			if (autoActivate)
				gameObject.SetActive(resource.amount > 0);

			var str = format;
			str = str.Replace("{value}", resource.amount.ToString());
			str = str.Replace("{max}", resource.max.ToString());
			// With amount 3 and max 10, "{value}/{max}" gives 3/10 and {remaining} gives 7;
			// without a max {max} prints -1 and {remaining} prints ∞.
			str = str.Replace("{remaining}", resource.hasMax ? 
				(resource.max-resource.amount).ToString() : "∞");

			label.text = str;

			if (changeColor)
			{
				if(resource.amount > resource.startAmount)
				{
					label.color = aboveStartAmntColor;
				}
				else if(resource.amount < resource.startAmount)
				{
					label.color = belowStartAmntColor;
				}
				else
				{
					label.color = defaultColor;
				}
			}

			// Only None is handled; any other type logs a warning on every redraw.
			switch (animationType)
			{
				case AnimationType.None:
				break;

				default:
					Debug.LogWarning("ResourceLabelView animation type " + 
					                 animationType + " not implemented!", this);
				break;
			}
		}

		public override void	SetResource(Resource resource)
		{
			if(this.resource != null) StopListening();
			this.resource = resource;
			StartListening();

			UpdateDisplay();
		}
		public override void	ClearResource()
		{
			StopListening();

			resource = null;
		}

		public override void	DisplayUnknown()
		{
			ClearResource();
			// Unbinds first, so later changes cannot overwrite the question mark.
			label.text = "?";
		}


	}
}
