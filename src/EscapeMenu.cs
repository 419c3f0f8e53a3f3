/*
 * Toggles a pause panel each time the "Menu" input is pressed. Opening shows the panel, frees the
 * cursor, gives UI focus to selectedButton and disables a living player's controller; closing
 * reverses each step. Start hides the panel, so the first press opens it.
 */
using System;

[Serializable]
public class EscapeMenu : UnityEngine.MonoBehaviour
{
  public PlayerManager pManager;
  public TeamUI teamUI;
  public PlayerController myController;
  public UnityEngine.GameObject escapePanel;
  public UIButtonKeys selectedButton;
  public virtual void Start()
  {
    escapePanel.SetActive(false);
  }
  public virtual void Update()
  {
    if (cInput.GetKeyDown("Menu"))
    {
      if (escapePanel.activeSelf)
      {
        escapePanel.SetActive(false);
        UnityEngine.Screen.lockCursor = true;
        // Control comes back on closing only for a living player, as only then did opening stop it.
        if (teamUI.PlayerAlive() && myController != null)
        {
          myController.enabled = true;
        }
      }
      else
      {
        escapePanel.SetActive(true);
        UnityEngine.Screen.lockCursor = false;
        // Focus is set so menu navigation starts from this button; it needs selectedButton to be
        // assigned.
        UICamera.selectedObject = selectedButton.gameObject;
        if (teamUI.PlayerAlive() && myController != null)
        {
          myController.enabled = false;
        }
      }
    }
  }
  public EscapeMenu()
  {
  }
  public virtual void Main()
  {
  }
}
