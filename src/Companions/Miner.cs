/*
 * Destroys a beast-buff crystal the player has already seen. A click is accepted only on a cell
 * whose last visible object was the crystal definition; that cell is revealed, and if the crystal
 * is still there its buff slot is cleared and the object removed. The clicked coordinates are
 * stored so OnAvatarLeaveCell can hide the cell again.
 */
using BeastBreaker.RegionObjects;
using RSG;
using UnityEngine;

namespace BeastBreaker.Companions
{
	public class MinerDefinition : CompanionDefinition
	{
		public RegionObjectDefinition crystalDef;
	}

	public class Miner : Companion
	{
		private Vector3 coords;

		public Miner(CompanionDefinition definition)
		: base(definition)
		{
		}

		public MinerDefinition def
		{
			get
			{
				return definition as MinerDefinition;
			}
		}
		
		public override void OnClickCoords(Region region, Vector3 coords)
		{
			this.coords = coords;
			var cell = region.GetCell(coords);
			if(cell.lastVisibleObjDef != null && cell.lastVisibleObjDef == def.crystalDef)
			{
				cell.SetVisible(true);
				if(cell.regionObject?.definition == def.crystalDef)
				{
					var crystal = cell.regionObject as Crystal;
					region.stats.beastBuffs[crystal.crystalIndex].type = RegionStats.BeastBuffType.None;
					region.stats.beastBuffs[crystal.crystalIndex].wasDiscovered = true;
					region.stats.onUpdateBuffs?.Invoke();
					region.DestroyObject(cell.regionObject);

					RegionViewController.I.Stamp("Crystal destroyed!", coords);
				}
				else
				{
					// Reached when a crystal was seen here but is gone now; the companion is still
					// used up by the Deselect below.
					RegionViewController.I.Stamp("Too late!", coords);
				}
				Deselect(true);
				return;
			}

			ShowError("Miner must be sent to a known crystal location!");
		}

		public override void OnAvatarLeaveCell(Region region)
		{
			region.GetCell(coords).SetVisible(false);
		}
	}
}
