/*
 * Holds one serializable Emotion slot per facial feature, each a flag for whether it is used plus
 * the sprite to show.
 */
using UnityEngine;

public class ManagerAnimations : MonoBehaviour
{
	public Emotion EyeOpen = new Emotion();
	public Emotion EyeClose = new Emotion();
	public Emotion MouthOpen = new Emotion();
	public Emotion MouthClose = new Emotion();
	public Emotion Moustache = new Emotion();
	public Emotion Glass = new Emotion();
	public Emotion Brows = new Emotion();

	[System.Serializable]
	public class Emotion
	{
		public bool IsUse;
		public Sprite Sprite_;
	}
}
