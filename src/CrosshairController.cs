/*
 * Tints a set of crosshair sprites with a colour saved in player preferences and shows only the
 * sprites chosen by index. Start applies the stored colour once, and ActivateCrosshair and
 * DeactivateCrosshair switch the sprites on and off.
 */
using System;
using UnityEngine;
using Boo.Lang;
using UnityScript.Lang;


[Serializable]
public class CrosshairController : MonoBehaviour
{
	public UISprite[] spriteList;
	
	public CrosshairController ()  {
	}
	
	public virtual void Start ()
	    {
	        // White is used when no colour is stored. Only red, green and blue are copied, so each
	        // sprite keeps its own alpha.
	        string curHex = PlayerPrefs.GetString("CrossColor", "FFFFFF");
	        Color curColor = DataUtils.HexToRGB(curHex);
	        foreach(UISprite spr in spriteList)
	        {
	            Color sprColor = spr.color;
	            sprColor.r = curColor.r;
	            sprColor.g = curColor.g;
	            sprColor.b = curColor.b;
	            spr.color = sprColor;
	        }
	    }
	
	public virtual void ActivateCrosshair (int[] indexes)
	    {
	        foreach(UISprite spr in spriteList)
	            spr.gameObject.SetActive(false);
	        // Every sprite is hidden first, so exactly the listed indexes end up visible. An index
	        // outside spriteList throws.
	        foreach(int index in indexes)
	            spriteList[index].gameObject.SetActive(true);
	    }
	
	public virtual void DeactivateCrosshair ()
	    {
	        ActivateCrosshair (new int[0]);
	    }
}
