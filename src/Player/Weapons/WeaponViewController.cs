/*
 * Base for weapon panels: equip and unequip do nothing, and ResolveInput returns an already
 * resolved promise.
 */
using BeastBreaker.Player.Ability;
using BeastBreaker.StatusEffects;
using BeastBreaker.Resources;
using BeastBreaker.UI;
using UnityEngine;
using RSG;
using Vo;

namespace BeastBreaker.Player.Weapons
{
	public class WeaponViewController : VoBehaviour
	{
		public virtual void EquipTo(Avatar avatar) {}
		public virtual void Unequip() {}
		public virtual IPromise ResolveInput() {return Promise.Resolved();}
	}
}
