using UnityEngine;

/// <summary>
/// Empty component with no behaviour; adding to it has no existing callers to account for.
/// </summary>
public class WorldTile : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
