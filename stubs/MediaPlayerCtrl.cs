// Stand-in for MediaPlayerCtrl, the commercial video-texture plug-in (a renderer): it keeps the loaded file
// and the player's state for the screen, and decodes nothing.
using UnityEngine;

public class MediaPlayerCtrl : MonoBehaviour
{
	public bool m_bAutoPlay = true;
	public bool m_bLoop;
	string file;
	string state = "unloaded";
	int position;

	public void Load(string strFileName)
	{
		file = strFileName;
		position = 0;
		state = m_bAutoPlay ? "playing" : "stopped";
	}

	public void SeekTo(int iSeek)
	{
		position = iSeek;
	}

	public void Play()
	{
		state = "playing";
	}

	public void Pause()
	{
		state = "paused";
	}

	public void Stop()
	{
		state = "stopped";
	}

	public void UnLoad()
	{
		file = null;
		state = "unloaded";
	}

	internal override string Show()
	{
		return file == null ? "player " + state : "player " + state + " " + file + " at " + position + " ms";
	}
}
