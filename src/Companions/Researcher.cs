/*
 * Investigates a remembered clue: the clicked cell must have last shown tracks or a crystal. The
 * cell is revealed; tracks start a recon at that spot, while a crystal runs its avatar-enter
 * reaction as if the avatar had stepped there. Coordinates are kept so OnAvatarLeaveCell can hide
 * the cell again.
 */
using BeastBreaker.RegionObjects;
using RSG;
using UnityEngine;

namespace BeastBreaker.Companions
{
	public class ResearcherDefinition : CompanionDefinition
	{
		public RegionObjectDefinition tracksDef;
		public RegionObjectDefinition crystalDef;
	}

	public class Researcher : Companion
	{
		private Vector3 coords;
		public Researcher(CompanionDefinition definition)
		: base(definition)
		{
		}

		public ResearcherDefinition def
		{
			get
			{
				return definition as ResearcherDefinition;
			}
		}

		public override void OnClickCoords(Region region, Vector3 coords)
		{
			this.coords = coords;
			var cell = region.GetCell(coords);
			if(cell.lastVisibleObjDef != null)
			{
				if(cell.lastVisibleObjDef == def.tracksDef || cell.lastVisibleObjDef == def.crystalDef)
				{
					cell.SetVisible(true);
					if(cell.regionObject?.definition == def.tracksDef)
					{
						RegionViewController.I.PerformRecon(coords);
					}
					else if(cell.regionObject?.definition == def.crystalDef)
					{
						cell.regionObject.OnAvatarEnter(region);
					}
					else
					{
						// The cell held tracks or a crystal when last seen but holds neither now;
						// the companion is still used up.
						RegionViewController.I.Stamp("Nothing here!", coords);
					}
					Deselect(true);
					return;
				}
			}

			ShowError("Researcher must be sent to something to research!");
		}

		public override void OnAvatarLeaveCell(Region region)
		{
			region.GetCell(coords).SetVisible(false);
		}
	}
}
