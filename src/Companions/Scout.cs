/*
 * Reveals the clicked cell together with all its neighbours, then hides that same group again when
 * the avatar leaves the cell.
 */
using System.Collections.Generic;
using BeastBreaker.RegionObjects;
using RSG;
using UnityEngine;

namespace BeastBreaker.Companions
{
	public class ScoutDefinition : CompanionDefinition
	{
	}

	public class Scout : Companion
	{
		private Vector3 coords;
		public Scout(CompanionDefinition definition)
		: base(definition)
		{
		}

		public ScoutDefinition def
		{
			get
			{
				return definition as ScoutDefinition;
			}
		}

		public override void OnClickCoords(Region region, Vector3 coords)
		{
			this.coords = coords;
			var cell = region.GetCell(coords);
			// Accepts only an empty cell or one whose object does not block paths; otherwise the
			// method returns without revealing anything or calling Deselect.
			if(cell.regionObject == null || cell.regionObject.definition.blocksPath == false)
			{
				var cells = new List<RegionCell>();
				cells.Add(cell);
				cells.AddRange(cell.neighbors);
				foreach(var cellX in cells)
				{
					cellX.SetVisible(true);
				}
				Deselect(true);
			}
		}

		public override void OnAvatarLeaveCell(Region region)
		{
			// Rebuilds the same cell-plus-neighbours list from the stored coordinates to undo the
			// reveal.
			var cell = region.GetCell(coords);
			var cells = new List<RegionCell>();
			cells.Add(cell);
			cells.AddRange(cell.neighbors);
			foreach(var cellX in cells)
			{
				cellX.SetVisible(false);
			}
		}
	}
}
