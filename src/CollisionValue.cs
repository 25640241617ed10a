/*
 * Builds a LayerMask from a list of add and remove modifiers and recalculates it whenever one is
 * added or removed.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BeastBreaker
{
	public class CollisionValue
	{
		List<CollisionModifier> modifiers = new List<CollisionModifier>();
		public LayerMask layerMask { get; private set; }

		class LayerMath
		{
			public bool enabled;
			public int priority = int.MinValue;
		}

		public void AddModifier(CollisionModifier mod)
		{
			modifiers.Add(mod);
			RecalculateLayerMask();
		}

		public void RemoveModifier(CollisionModifier mod)
		{
			modifiers.Remove(mod);
			RecalculateLayerMask();
		}

		void RecalculateLayerMask()
		{
			var layerWinners = new Dictionary<GameLayer, LayerMath>();
			foreach (var mod in modifiers)
			{
				bool enable = (mod.type == CollisionModifier.Type.Add);
				foreach (var layer in mod.layers)
				{
					if (!layerWinners.ContainsKey(layer))
					{
						layerWinners[layer] = new LayerMath();
					}
					// For each layer, the modifier with the strictly highest priority decides, and
					// ties keep the earlier one. For example, Add at priority 1 and Remove at
					// priority 5 on the same layer leave that layer off.
					if (mod.priority > layerWinners[layer].priority)
					{
						layerWinners[layer].enabled = enable;
						layerWinners[layer].priority = mod.priority;
					}
				}
			}

			var names = new List<string>();
			foreach (var pair in layerWinners)
			{
				if (pair.Value.enabled)
				{
					// Layers that no modifier mentions stay out of the mask.
					names.Add(LayerMask.LayerToName((int)pair.Key));
				}
			}
			layerMask = LayerMask.GetMask(names.ToArray());
		}
	}
}
