/*
 * Shows a crime level as a row of up to six star images and animates the star for the current
 * level popping in. Awake collects the stars from children named 1 to 6 and subscribes to
 * EvntGameCrimeLevel. Each event or game start clears the stars, stops running animations and
 * starts CrimeLevelProcess, which sets every star's sprite and then waits on StarPopUpProcess.
 * StarIcons[0] marks stars up to the level and StarIcons[1] the rest, so these routines do nothing
 * when fewer than two icons are set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class InGameCrimeMeter : InGameBase
{
    public Sprite[] StarIcons;
    /// <summary>
    /// Pop-up scale path: from 0.5 up to 1.5 over 0.2 s, then down to 1 over 0.05 s.
    /// </summary>
    private readonly float _kStartScale = 0.5f;
    private readonly float _kExpandScale = 1.5f;
    private readonly float _kExpandDuration = 0.2f;
    private readonly float _kContractScale = 1f;
    private readonly float _kContractDuration = 0.05f;

    // 하위 리소스
    private List<StarInfo> _imgStars;

    protected override void Awake()
    {
        base.Awake();

        // Missing children are skipped, so the list may hold fewer than six entries and an entry's
        // Level need not equal its index plus one.
        _imgStars = new List<StarInfo>(6);

        for (int i = 1; i <= 6; ++i)
        {
            Transform tr = transform.FindChild(i.ToString());
            if (tr == null)
            {
                continue;
            }

            StarInfo info = new StarInfo();
            info.Level = i;
            info.Rttr = tr as RectTransform;
            info.Img = tr.GetComponent<UnityEngine.UI.Image>();

            Transform trHighlight = tr.FindChild("Highlight");
            if (trHighlight != null)
            {
                info.Highlight = trHighlight.gameObject;
            }
            _imgStars.Add(info);
        }

        // Removed again in OnDestroy, which checks EventManager.Instance for null first.
        EventManager.Instance.AddListener<EvntGameCrimeLevel>(OnEvent);
    }

    private void OnDestroy()
    {
        EventManager em = EventManager.Instance;
        if (em != null)
        {
            em.RemoveListener<EvntGameCrimeLevel>(OnEvent);
        }
    }

    protected override void Register()
    {
        Common.InGameGUIInfo info = new Common.InGameGUIInfo(gameObject, this);
        UIManager.Instance.RegisterIngameGUI(Common.InGameGUIType.CrimeMeter, info);
    }

    public override void OnStartGame()
    {
        ClearStars();
        StopAllCoroutines();
        // A new game always starts by showing level 1 with its pop-up.
        StartCoroutine(CrimeLevelProcess(1));
    }

    public override void OnEndGame()
    {
        StopAllCoroutines();
    }

    public override void Enter()
    {
        ClearStars();
    }

    private void ClearStars()
    {
        if (_imgStars == null)
        {
            return;
        }

        if (StarIcons == null)
        {
            return;
        }

        if (StarIcons.Length < 2)
        {
            return;
        }

        for (int i = 0; i < _imgStars.Count; ++i)
        {
            StarInfo info = _imgStars[i];

            if (info.Img != null)
            {
                info.Img.sprite = StarIcons[1];
                info.Img.SetNativeSize();
            }

            if(info.Highlight != null)
            {
                info.Highlight.SetActive(false);
            }
        }
    }

    private IEnumerator CrimeLevelProcess(int level)
    {
        if (_imgStars == null)
        {
            yield break;
        }

        if (StarIcons == null)
        {
            yield break;
        }

        if (StarIcons.Length < 2)
        {
            yield break;
        }

        for (int i = 0; i < _imgStars.Count; ++i)
        {
            StarInfo info = _imgStars[i];

            if (info.Img != null)
            {
                // Example: level 3 gives StarIcons[0] to stars 1 and 2 and StarIcons[1] to stars 3
                // to 6; star 3 then switches to StarIcons[0] in the pop-up.
                info.Img.sprite = info.Level < level ? StarIcons[0] : StarIcons[1];
                info.Img.SetNativeSize();
            }

            // Highlights change only above level 3: level 5 lights stars 1 to 5 and hides star 6;
            // at level 3 or below they stay as ClearStars left them.
            if(level > 3 && info.Highlight != null)
            {
                info.Highlight.SetActive(info.Level <= level ? true: false);
            }
        }

        // The nested coroutine is started on this object, so StopAllCoroutines halts the pop-up as
        // well.
        yield return StartCoroutine(StarPopUpProcess(level));
    }

    private IEnumerator StarPopUpProcess(int level)
    {
        if (_imgStars == null)
        {
            yield break;
        }

        if (StarIcons == null)
        {
            yield break;
        }

        if (StarIcons.Length < 2)
        {
            yield break;
        }

        RectTransform rttr = null;

        for (int i = 0; i < _imgStars.Count; ++i)
        {
            StarInfo info = _imgStars[i];
            // Only the star whose Level equals level animates; if none matches, nothing is scaled.
            if (info.Level != level)
            {
                continue;
            }

            info.Img.sprite = StarIcons[0];
            info.Img.SetNativeSize();

            rttr = info.Rttr;

            break;
        }

        if (rttr == null)
        {
            yield break;
        }

        float ratio = 0f;

        while (ratio < 1f)
        {
            // ratio advances by elapsed time over the duration, so at 60 fps the expansion takes
            // about 12 frames; Lerp clamps ratio above 1, and the assignment after the loop sets
            // the exact end scale.
            ratio += Time.deltaTime * (1f / _kExpandDuration);

            float scale = Mathf.Lerp(_kStartScale, _kExpandScale, ratio);

            rttr.localScale = Vector3.one * scale;

            yield return null;
        }

        rttr.localScale = Vector3.one * _kExpandScale;

        ratio = 0f;

        while (ratio < 1f)
        {
            ratio += Time.deltaTime * (1f / _kContractDuration);

            float scale = Mathf.Lerp(_kExpandScale, _kContractScale, ratio);

            rttr.localScale = Vector3.one * scale;

            yield return null;
        }

        rttr.localScale = Vector3.one * _kContractScale;
    }

    private void OnEvent(EvntGameCrimeLevel e)
    {
        ClearStars();
        // Stopping first keeps an earlier pop-up from still scaling its star while the new level
        // is shown.
        StopAllCoroutines();
        StartCoroutine(CrimeLevelProcess(e.Level));
    }

    private struct StarInfo
    {
        public GameObject Highlight;
        public int Level;
        public RectTransform Rttr;
        public UnityEngine.UI.Image Img;
    }
}
