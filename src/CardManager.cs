/*
 * An empty component that can only be added alongside a Player.Avatar.
 */
using UnityEngine;

namespace BeastBreaker
{
	[RequireComponent(typeof(Player.Avatar))]
	public class CardManager : MonoBehaviour
	{
	}
}
