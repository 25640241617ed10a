/*
 * Places a lure object on a visible cell, either an empty one or one whose object is not listed as
 * indestructible.
 */
using System.Linq;
using BeastBreaker.RegionObjects;
using RSG;
using UnityEngine;

namespace BeastBreaker.Companions
{
	public class PerfumerDefinition : CompanionDefinition
	{
		[Header("Perfumer")]
		public RegionObjectDefinition lureDef;

		public RegionObjectDefinition[] indestructableDefs;
	}

	public class Perfumer : Companion
	{
		public Perfumer(CompanionDefinition definition)
		: base(definition)
		{
		}

		public PerfumerDefinition def
		{
			get
			{
				return definition as PerfumerDefinition;
			}
		}

		public override void OnClickCoords(Region region, Vector3 coords)
		{
			var cell = region.GetCell(coords);
			if(!cell.isVisible)
			{
				ShowError("Perfumer must be sent to a visible location!");
				return;
			}

			if(cell.regionObject == null)
			{
				region.SpawnObject(def.lureDef, coords);
				Deselect(true);
				return;
			}

			// On a listed object the method returns without spawning, showing an error or calling
			// Deselect.
			if(def.indestructableDefs.Contains(cell.regionObject.definition))
			{
				return;
			}

			region.SpawnObject(def.lureDef, coords);
			Deselect(true);
		}
	}
}
