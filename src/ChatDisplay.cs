/*
 * Keeps the last queueLength chat lines (17 by default) and rebuilds the label from them, oldest
 * first, one line each.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
 
public class ChatDisplay : MonoBehaviour {
	
	public Queue<string> chatQueue;	
	public int queueLength;
	public UILabel myLabel;
	
	public ChatDisplay(){
		chatQueue = new Queue<string>();
		queueLength = 17;
	}
		
	public virtual void UpdateChatDisplay(string newLine){
		chatQueue.Enqueue(newLine);
		// Only one line is dropped per call, so a lower queueLength takes effect over later
		// messages.
		if(chatQueue.Count > queueLength)
			chatQueue.Dequeue();
		BuildLabel();
	}
	
	public virtual void BuildLabel(){
		myLabel.text = string.Empty;
		string newline = string.Empty;
		foreach(string line in chatQueue.ToArray()){
			myLabel.text = myLabel.text + newline + line;
			// The separator starts empty, so the first line gets no leading newline.
			if(newline == string.Empty)
				newline = "\n";
		}
	}
}
