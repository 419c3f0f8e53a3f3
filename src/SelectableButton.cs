/*
 * Each frame tints the button green if it is the buy panel's selected ship or ability, white if
 * its collider is enabled, and otherwise its disabled color.
 */
using UnityEngine;

[System.Serializable]
public class SelectableButton : MonoBehaviour 
{
    public UIButton button;
    public UILabel hoverBack;
    public BuySelectedShip buyButton;

    public void Update()
    {
        // Because && binds tighter than ||, a match on either the ship or the ability alone gives
        // green.
        if (buyButton.selectedButton && buyButton.selectedButton.gameObject == button.gameObject || buyButton.selectedAbility && buyButton.selectedAbility.gameObject == button.gameObject)
            TweenColor.Begin( button.tweenTarget, button.duration, Color.green );
        else if (button.GetComponent<Collider>().enabled)
            TweenColor.Begin( button.tweenTarget, button.duration, Color.white );
        else
            TweenColor.Begin( button.tweenTarget, button.duration, button.disabledColor );
    }
}
