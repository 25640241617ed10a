// Stand-in written for this project: the maker's framework behaviour base (VoBehaviour).
using UnityEngine;

namespace Vo
{
	public class VoBehaviour : MonoBehaviour
	{
	}
}
