/*
 * Fills one list entry's texts, stereo badge, size and thumbnail, and forwards its download button
 * to ChannelSearch by stored ID. SetTitleID shows the loader and hides the play button until
 * SetThumbImage supplies the image.
 */
using UnityEngine;
using UnityEngine.UI;

public class VideoThumbnailElement : MonoBehaviour
{
    #region variables
    public Text Title;
    public Text Title2;
    public Text ShortDescription;
    public Text LongDescription;
    public Text size;
    public RawImage Thumb;
    public GameObject stereo;
    public GameObject Loader;
    public GameObject PlayButton;
    private int ID;
    #endregion

    public void SetDescription(string desc, string dur)
    {
        LongDescription.text = "Description:\n" + desc;
        // Keeps at most 16 characters: a 40-character text keeps its first 16 and a 10-character
        // one stays whole, so Substring never runs past the end.
        ShortDescription.text = desc.Substring(0, Mathf.Min(desc.Length, 16))+" | "+dur;
    }

    public void SetTitleID(string t, int id)
    {
        Title.text = Title2.text = t;
        ID = id;
        Loader.SetActive(true);
        PlayButton.SetActive(false);
    }

    public void SetStereo(bool s)
    {
        if (s)
        {
            stereo.SetActive(true);
        }
        else
            stereo.SetActive(false);
    }

    public void SetSize(int _bytes)
    {
        if (_bytes > 0)
        {
            // 1048576 is 1024 × 1024; 1,572,864 bytes gives 1.5, shown as 1.5 MB.
            float mb = _bytes / 1048576.0f;
            size.text = mb.ToString("##0.## \'MB\'");
        }
        else
        {
            // Zero or negative byte counts mean the size is not known.
            size.text = "unknown size";
        }
    }

    public void SetThumbImage(Texture2D tex)
    {
        Thumb.texture = tex;
        Loader.SetActive(false);
        PlayButton.SetActive(true);
    }

    public void DownloadVideo()
    {
        // Uses the ID stored by SetTitleID.
        ChannelSearch.Instance.DownloadVideo(ID);
    }

}
