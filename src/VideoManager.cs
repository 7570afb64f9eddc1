/*
 * Runs viewing of a downloaded video or still image. DownloadVideo or PlayDemo records the item in
 * the shared vid object and shows the play options. SelectViewOption then sets the VR choice and
 * starts DownloadAndPlayVid, which fetches the file into persistentDataPath if needed and calls
 * PlayLoadedVideo. That method sends videos to Play and stills to Render, and each maps texture
 * halves onto the eye meshes, then switches VRManager mode. The www field is shared with
 * FixedUpdate, which copies its progress into the fill bar, and persistentDataPath is emptied at
 * startup and on quit.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.IO;
using System;

public class VideoManager : MonoBehaviour
{

    #region variables
    /// <summary>
    /// Set in Awake so other scripts can reach the manager; any later instance overwrites it.
    /// </summary>
    public static VideoManager Instance;
    private MediaPlayerCtrl PlayerCtrl;
    public GameObject VRMode;
    public GameObject VRModeR;
    public MeshRenderer EyeR;
    public MeshRenderer EyeL;
    public GameObject DownloadMenu;
    public GameObject PlayOptions;
    public Image DownloadFill;
    private WWW www;
    bool isVideoDownloading;

    /// <summary>
    /// Shared by every step from DownloadVideo through PlayLoadedVideo; it is created in Start, so
    /// calls made before Start would find it null.
    /// </summary>
    private VideoToPlay vid;

    /// <summary>
    /// Set by Play and cleared by Stop; Render leaves it unchanged, so showing a still does not by
    /// itself enable pausing.
    /// </summary>
    private bool Playing;
    private bool paused;
    #endregion

    #region Public Datatypes

    public class VideoToPlay
    {
        public string path;
        public bool stereo;
        public bool vr;
        public bool loaded;
        public string filename;
        public bool still;
        public Texture2D stillTexture;
    }
    #endregion

    #region init methods
    void Awake()
    {
        Instance = this;
    }
    void Start()
    {
        // Expects a MediaPlayerCtrl in the scene; every playback method uses it.
        PlayerCtrl = FindObjectOfType<MediaPlayerCtrl>();
        vid = new VideoToPlay();
        // Begins clearing whatever files are already in persistentDataPath.
        StartCoroutine(CleanUp());
    }

    #endregion


    #region video methods
    /// <summary>
    /// Loads the clip to loop from the start, hides both eye roots while the textures are set up,
    /// then shows them for the chosen layout.
    /// </summary>
    public void Play(string video, bool stereo, bool vr)
    {
        PlayerCtrl.m_bAutoPlay = true;
        PlayerCtrl.m_bLoop = true;
        PlayerCtrl.Load(video);
        PlayerCtrl.SeekTo(0);
        Playing = true;
        VRMode.SetActive(false);
        VRModeR.SetActive(false);
        // Stereo sources are stacked top and bottom: scale (1, 0.5) shows half the height, offset
        // 0.5 puts EyeR on the upper half, and EyeL keeps offset 0, the lower half.
        if (stereo)
        {
            EyeR.material.mainTextureScale = Vector2.right + (Vector2.up * 0.5f);
            EyeR.material.mainTextureOffset = Vector2.up * 0.5f;
            EyeL.material.mainTextureScale = Vector2.right + (Vector2.up * 0.5f);
            EyeL.material.mainTextureOffset = Vector2.zero;

            Debug.Log(LayerMask.NameToLayer("L").ToString() + LayerMask.NameToLayer("R").ToString());

            EyeL.gameObject.layer = LayerMask.NameToLayer("R");
            EyeR.gameObject.layer = LayerMask.NameToLayer("L");

            VRMode.SetActive(true);
            // VRModeR is shown only for stereo input in VR mode.
            if (vr)
            {
                VRModeR.SetActive(true);
            }
            else
                VRModeR.SetActive(false);
            
        }
        else
        {
            // Mono uses EyeL alone with the full texture on default layer 0; EyeR keeps its
            // previous settings and VRModeR stays hidden.
            EyeL.material.mainTextureScale = Vector2.one;
            EyeL.material.mainTextureOffset = Vector2.zero;
            EyeL.gameObject.layer = 0;

            VRMode.SetActive(true);
            VRModeR.SetActive(false);
        }
        PlayerCtrl.Play();
    }

    /// <summary>
    /// Stops the player and puts vid.stillTexture on both eye materials, with the same layout rules
    /// as Play; DownloadAndPlayVid must have loaded that texture first.
    /// </summary>
    public void Render(string video, bool stereo, bool vr)
    {
        PlayerCtrl.m_bAutoPlay = false;
        PlayerCtrl.m_bLoop = false;
        PlayerCtrl.Stop();
        VRMode.SetActive(false);
        VRModeR.SetActive(false);
        // Load the still
        EyeL.material.mainTexture = vid.stillTexture;
        EyeR.material.mainTexture = vid.stillTexture;
        if (stereo)
        {
            EyeR.material.mainTextureScale = Vector2.right + (Vector2.up * 0.5f);
            EyeR.material.mainTextureOffset = Vector2.up * 0.5f;
            EyeL.material.mainTextureScale = Vector2.right + (Vector2.up * 0.5f);
            EyeL.material.mainTextureOffset = Vector2.zero;

            Debug.Log(LayerMask.NameToLayer("L").ToString() + LayerMask.NameToLayer("R").ToString());

            EyeL.gameObject.layer = LayerMask.NameToLayer("R");
            EyeR.gameObject.layer = LayerMask.NameToLayer("L");

            VRMode.SetActive(true);
            if (vr)
            {
                VRModeR.SetActive(true);
            }
            else
                VRModeR.SetActive(false);

        }
        else
        {
            EyeL.material.mainTextureScale = Vector2.one;
            EyeL.material.mainTextureOffset = Vector2.zero;
            EyeL.gameObject.layer = 0;

            VRMode.SetActive(true);
            VRModeR.SetActive(false);
        }
    }

    /// <summary>
    /// Picks Render or Play from vid.still, then switches VRManager to match vid.vr, so vid must be
    /// fully filled in before this call.
    /// </summary>
    public void PlayLoadedVideo()
    {
        if (vid.still)
            Render(vid.path, vid.stereo, vid.vr);
        else
            Play(vid.path, vid.stereo, vid.vr);

        if (vid.vr)
            VRManager.Instance.GoVR();
        else
            VRManager.Instance.GoNoVR();
    }

    public void Stop()
    {
        PlayerCtrl.Stop();
        PlayerCtrl.UnLoad();
        Playing = false;
        paused = false;
        // This also ends a running download or the startup cleanup.
        StopAllCoroutines();
        CancelInvoke();
    }

    public void TogglePause()
    {
        // Has no effect unless Play has set Playing.
        if (Playing == true)
        {
            if (paused)
            {
                PlayerCtrl.Play();
                paused = false;
            }
            else
            {
                PlayerCtrl.Pause();
                paused = true;
            }
        }
    }

    void Update()
    {
        if (Playing == true && Input.GetMouseButtonDown(0))
        {
            TogglePause();
        }
    }

    public void SelectViewOption(bool v)
    {
        vid.vr = v;
        DownloadMenu.SetActive(true);
        PlayOptions.SetActive(false);
        StartCoroutine(DownloadAndPlayVid());
    }

    public void DownloadVideo(string url, string filename, bool stereo)
    {
        // Only the last path segment is kept, so the local copy always sits directly in
        // persistentDataPath.
        filename = Path.GetFileName(filename);
        FileInfo finfo = new FileInfo(Application.persistentDataPath + "/" + filename);
        Debug.Log(finfo.Extension);
        // The check ignores case, so photo.JPG counts as a still; any other extension is treated
        // as video.
        if (finfo.Extension.ToLower() == ".jpg" || finfo.Extension.ToLower() == ".png")
        {
            vid.still = true;
        }
        else
            vid.still = false;

        if (finfo.Exists)
        {
            vid.path = "file:///" + Application.persistentDataPath + "/" + filename;
            vid.stereo = stereo;
            vid.loaded = true;
            vid.filename = filename;
        }
        else
        {
            vid.path = url;
            vid.stereo = stereo;
            vid.loaded = false;
            vid.filename = filename;
        }
        // vid.vr is set afterwards by SelectViewOption.
        PlayOptions.SetActive(true);
    }

    public void PlayDemo()
    {
        vid.path = "bball_48.mp4";
        vid.still = false;
        vid.stereo = true;
        // Marked loaded so DownloadAndPlayVid plays it at once; the bare file name goes to the
        // player unchanged.
        vid.loaded = true;
        vid.filename = "bball_48.mp4";
        PlayOptions.SetActive(true);
    }

    void FixedUpdate()
    {
        if (isVideoDownloading == true)
        {
            if (www != null)
            {
                // Progress runs from 0 to 1, matching the fill range.
                DownloadFill.fillAmount = www.progress;
            }
        }
    }

    IEnumerator CleanUp()
    {
        // Deletes only top-level files, not subfolders, pausing 0.1 s after each.
        DirectoryInfo dirInfo = new DirectoryInfo(Application.persistentDataPath);
        FileInfo[] fileInfo = dirInfo.GetFiles();

        foreach (FileInfo fi in fileInfo)
        {
            fi.Delete();
            yield return new WaitForSeconds(0.1f);
        }
    }
    #endregion

    #region coroutines
    /// <summary>
    /// Each attempt that returns an error or no bytes counts as one try; after the third, the menu closes and a
    /// message is shown.
    /// </summary>
    IEnumerator DownloadAndPlayVid()
    {
        DownloadMenu.SetActive(true);
        DownloadFill.fillAmount = 0;
        int tries = 0;
        isVideoDownloading = true;
        // Skipped entirely when vid is already loaded; each pass is a new request to vid.path.
        while (!vid.loaded)
        {
            string url = vid.path;
            www = new WWW(url);
            yield return www;
            // On success the bytes are written to persistentDataPath and vid.path switches to the
            // local file URL, which ends the loop.
            if (www.error == null && www.bytesDownloaded > 0)
            {
                byte[] filedata = www.bytes;
                File.WriteAllBytes(Application.persistentDataPath + "/" + vid.filename, filedata);
                vid.path = "file:///" + Application.persistentDataPath + "/" + vid.filename;
                vid.loaded = true;
            }
            else
            {
                Debug.Log("ERROR: " + www.error);
                tries++;
                if (tries >= 3)
                {
                    DownloadMenu.SetActive(false);
                    // The wording depends on whether the last reported progress passed 5%; either
                    // way nothing is played afterwards.
                    if (DownloadFill.fillAmount > 0.05f)
                    {
                        if (vid.still)
                            MessageManager.ShowMessage("ERROR: Unable to download 360 Image. Please make sure you are connected to a WiFi Network and try again");
                        else
                            MessageManager.ShowMessage("ERROR: Unable to download video. Please make sure you are connected to a WiFi Network and try again");
                    }
                    else
                    {
                        if (vid.still)
                            MessageManager.ShowMessage("ERROR: Download 360 Image Failed. Please make sure you are connected to a WiFi Network and try again");
                        else
                            MessageManager.ShowMessage("ERROR: Download video Failed. Please make sure you are connected to a WiFi Network and try again");

                    }
                    break;
                }
            }
            // Runs after every pass, including the successful one, but a third failure breaks out
            // before reaching it.
            yield return new WaitForSeconds(1f);
        }
        isVideoDownloading = false;
        // False only when three tries failed.
        if (vid.loaded)
        {
            DownloadFill.fillAmount = 1;
            if (vid.still)
            {
                // Stills are read back from the local file to build the texture Render needs.
                WWW wwtex = new WWW(vid.path);
                yield return wwtex;
                vid.stillTexture = wwtex.texture;
            }
            PlayLoadedVideo();
        }
    }

    #endregion

    void OnApplicationQuit()
    {
        // Deletes the same top-level files all at once, with no delay between them.
        DirectoryInfo dirInfo = new DirectoryInfo(Application.persistentDataPath);
        FileInfo[] fileInfo = dirInfo.GetFiles();

        foreach (FileInfo fi in fileInfo)
        {
            fi.Delete();
        }
    }
}
