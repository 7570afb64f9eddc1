/*
 * Runs a channel search for the stored Keyword through ChannelSearch.Instance.
 */
using UnityEngine;

public class SampleChannel : MonoBehaviour {

	public static SampleChannel Instance;

	public string Keyword;

	private void Awake() {
		Instance = this;
	}

	public void InitSearch () {
		ChannelSearch.Instance.Search(Keyword);
	}

}
