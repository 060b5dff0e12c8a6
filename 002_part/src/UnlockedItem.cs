/*
 * Shows one unlocked item's avatar in the popup grid and keeps the item so a click can look up its
 * details.
 */
using UnityEngine;

public class UnlockedItem : MonoBehaviour
{
    GameObject sprtAvatar;
    public GameObject Item;

    void setupWidgets()
    {
        sprtAvatar = Util.utilizer.FindChildByName(transform, "SprtAvatar").gameObject;
    }


    /// <summary>
    /// Widgets are found here, so Setup must run before the avatar is used. Kunai avatars are
    /// turned 45 degrees.
    /// </summary>
    public void Setup(GameObject item)
    {
        Item = item;
        setupWidgets();
        if(item.GetComponent<BaseItem>() != null)
        {
            sprtAvatar.GetComponent<UISprite>().spriteName = item.GetComponent<BaseItem>().Avatar.spriteName ;
            sprtAvatar.GetComponent<UISprite>().MakePixelPerfect();
            if(item.GetComponent<BaseWeapon>() != null && item.GetComponent<BaseWeapon>().weaponForm == BaseWeapon.WeaponForm.Kunai)
            {
                sprtAvatar.transform.localEulerAngles = new Vector3(0, 0, 45.0f);
            }
        }            
    }

}
