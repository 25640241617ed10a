/*
 * Shows an object's icon tinted with its definition colour, and hides itself entirely when given
 * null.
 */
using UnityEngine;

public class RegionObjectView : MonoBehaviour
{
    public SpriteRenderer icon;

    RegionObject obj;

    public void SetObject(RegionObject obj)
    {
        this.obj = obj;
        if (this.obj != null)
        {
            gameObject.SetActive(true);
            icon.sprite = obj.definition.icon;
            icon.color = obj.definition.color;
        }
        else
        {
            gameObject.SetActive(false);
        }
    }
}
