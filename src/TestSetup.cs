/*
 * Test scene setup. It hides the five weapon views, shows the choice view, and queues two
 * reactions on ReactionTree before resolving it. The first reaction asks the player to choose a
 * weapon, and each option stores and activates that weapon. The second starts a fight with the
 * chosen weapon against a random beast, with base stats at level and a random element. The tree
 * resolves the queued reactions one after another, so the fight starts only after the choice
 * promise completes and weapon is set.
 */
using RSG;
using UnityEngine;

using Vo;

namespace BeastBreaker
{
	public class TestSetup : MonoBehaviour
	{
		public Player.Avatar avatarPrefab;
		public Beasts.Beast[] possibleBeasts;
		public Beasts.BeastElement[] possibleElements;

		public int beastCount = 1;

		public int level = 7;

		public RegionChoiceViewController choiceController;

		public Player.Weapons.WeaponViewController sword;
		public Player.Weapons.WeaponViewController bow;
		public Player.Weapons.WeaponViewController daggers;
		public Player.Weapons.WeaponViewController hammer;
		public Player.Weapons.WeaponViewController spellbook;

		private Player.Weapons.WeaponViewController weapon;

		private void Start()
		{
			sword.gameObject.SetActive(false);
			bow.gameObject.SetActive(false);
			daggers.gameObject.SetActive(false);
			hammer.gameObject.SetActive(false);
			spellbook.gameObject.SetActive(false);

			choiceController.gameObject.SetActive(true);
			RegionChoice choice = new RegionChoice("Choose Your Weapon");
			choice.AddOption("Sword", () => SelectWeapon(sword), true);
			choice.AddOption("Bow", () => SelectWeapon(bow), true);
			choice.AddOption("Daggers", () => SelectWeapon(daggers), true);
			choice.AddOption("Warhammer", () => SelectWeapon(hammer), true);
			choice.AddOption("Spellbook", () => SelectWeapon(spellbook), true);

			ReactionTree.I.Add(() =>
			{
				return choiceController.ResolveChoice(choice);
			},
			"TestSetup: Choose Weapon");

			ReactionTree.I.Add(() =>
			{
				var chosenBeast = possibleBeasts.PickRandom();
				var beastStats = chosenBeast.GenerateBaseStats(level, possibleElements.PickRandom());

				FightManager.I.StartFight(avatarPrefab, weapon, chosenBeast, beastStats);

				return Promise.Resolved();
			},
			"TestSetup: Start Fight");

			// Resolve returns at once without running anything if the tree is disabled or already
			// resolving. In that case the two reactions stay queued on the root.
			ReactionTree.I.Resolve();
		}

		private IPromise SelectWeapon(Player.Weapons.WeaponViewController weapon)
		{
			this.weapon = weapon;
			this.weapon.gameObject.SetActive(true);

			return Promise.Resolved();
		}
	}
}
