/*
 * Queues notes, possibly sent by RPC from other peers, and shows them one at a time in a label
 * that fades in and out. Update swaps in the next note once messageTime seconds have passed since
 * the current one began, and hides the label when the queue is empty. The send methods run
 * AddNotification on every peer, this one included, or on a single player.
 */
using System;

[Serializable]
public class Notifications : UnityEngine.MonoBehaviour
{
  private System.Collections.Generic.Queue<string> messages;
  private string currentMessage;
  private float lastMessage;
  private float messageTime;
  public UILabel notificationLabel;
  public virtual void Start()
  {
    lastMessage = UnityEngine.Time.time;
  }
  public virtual void Update()
  {
    // Because Start stamps lastMessage, a note queued in the first messageTime seconds waits until
    // they pass.
    if (!((UnityEngine.Time.time - lastMessage) <= messageTime))
    {
      if (messages.Count > 0)
      {
          currentMessage = messages.Dequeue();
          lastMessage = UnityEngine.Time.time;
      }
      else
      {
        currentMessage = null;
        notificationLabel.enabled = false;
      }
    }
    if (currentMessage != null)
    {
      DrawMessage(currentMessage);
    }
  }
  public virtual void DrawMessage(string message)
  {
    notificationLabel.enabled = true;
    notificationLabel.text = message;
    // Alpha is sin(π·t/messageTime), where t is the time shown so far. With 5 s, it peaks at 1
    // when t = 2.5.
    float sine = UnityEngine.Mathf.Sin(UnityEngine.Mathf.PI * (1 - ((messageTime - (UnityEngine.Time.time - lastMessage)) / messageTime)));
    UnityEngine.Color c = notificationLabel.color;
    c.a = sine;
    notificationLabel.color = c;
  }
  [UnityEngine.RPC()]
  public virtual void AddNotification(string note)
  {
    // Only notes still waiting are compared; the note on screen has already been dequeued, so it
    // can be queued again.
    bool isDuplicate = false;
    System.Collections.IEnumerator iterator = UnityScript.Lang.UnityRuntimeServices.GetEnumerator(messages);
    while (iterator.MoveNext())
    {
      object elem = iterator.Current;
      if (!(elem is string))
      {
        elem = Boo.Lang.Runtime.RuntimeServices.Coerce(elem, typeof(string));
      }
      string msg = (string) elem;
      if (msg == note)
      {
        isDuplicate = true;
        break;
      }
    }
    if (!isDuplicate)
    {
      messages.Enqueue(note);
    }
  }
  public virtual void SendEveryoneNotification(string note)
  {
    networkView.RPC("AddNotification", UnityEngine.RPCMode.All, new object[]{note});
  }
  public virtual void SendPlayerNotification(UnityEngine.NetworkPlayer player, string note)
  {
    networkView.RPC("AddNotification", player, new object[]{note});
  }
  public Notifications()
  {
    messages = new System.Collections.Generic.Queue<string>();
    messageTime = 5;
  }
  public virtual void Main()
  {
  }
}
