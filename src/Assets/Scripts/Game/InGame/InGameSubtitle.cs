/*
 * Runs a scrolling ticker that alternates between random localized tips and a strip of donation
 * entries. Each frame Update moves the active strip left by SubtitleSpeed per second. Once the
 * strip has fully passed the left edge, ProcessChangeMode picks the next content. Tip mode keeps
 * producing tips until at least two have scrolled and at least one donation exists; then one
 * donation pass runs before tips resume. Donation entries come from the object pool on each
 * star-chat event, accumulate over the game and are returned in OnEndGame.
 */
using DarkTonic.MasterAudio;
using I2.Loc;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Common;

public class InGameSubtitle : InGameBase
{
    private struct DonationInfo
    {
        public int IconIndex;
        public int Count;

        public DonationInfo(int icon_index, int count)
        {
            IconIndex = icon_index;
            Count = count;
        }
    }

    private enum SubtitleType
    {
        Tip,
        Donation,
    }

    /// <summary>
    /// Number of localized tip keys available; tips are picked from 1 through this value.
    /// </summary>
    public int TipCount;
    /// <summary>
    /// Scroll speed in UI units per second, shared by both modes.
    /// </summary>
    public float SubtitleSpeed = 100f;
    public float DonationEntryWidth = 200f;
    public float DonationEntryPadding = 50f;

    private GameObject _subtitle;
    private GameObject _donation;
    private RectTransform _rttrSubtitle;
    private RectTransform _rttrDonation;
    private TMPro.TextMeshProUGUI _txtTitle;
    private TMPro.TextMeshProUGUI _txtSubtitle;
    private SubtitleType _mode;
    /// <summary>
    /// Number of donation entries added this game, which is also the slot index for the next one.
    /// </summary>
    private int _donationIndex;
    /// <summary>
    /// Tips shown since the last switch into tip mode.
    /// </summary>
    private int _tipCount;
    private List<GameObject> _donations;

    protected override void Awake()
    {
        base.Awake();

        _donations = new List<GameObject>();

        Transform title = transform.FindChild("Title/Text");

        if (title != null)
        {
            _txtTitle = title.GetComponent<TMPro.TextMeshProUGUI>();
        }

        Transform subtitle = transform.FindChild("Subtitle");

        if (subtitle != null)
        {
            _subtitle = subtitle.gameObject;
            _rttrSubtitle = subtitle as RectTransform;

            _txtSubtitle = subtitle.GetComponent<TMPro.TextMeshProUGUI>();
        }

        Transform donation = transform.FindChild("Donation");

        if (donation != null)
        {
            _donation = donation.gameObject;
            _rttrDonation = donation as RectTransform;
        }
    }

    private void Start()
    {
        EventManager.Instance.AddListener<EvntGameStarChat>(OnEvent);
    }

    private void Update()
    {
        UpdateSubtitlePosition();
        CheckEndingSubtitle();
    }

    protected override void Register()
    {
        InGameGUIInfo info = new InGameGUIInfo(gameObject, this);
        UIManager.Instance.RegisterIngameGUI(InGameGUIType.Subtitle, info);
    }

    public override void OnStartGame()
    {
        _donationIndex = 0;
        _tipCount = 0;

        // The order matters: AssignMode resets the tip counter, then MakeTipSubtitle shows the
        // first tip and raises the counter to 1.
        AssignMode(SubtitleType.Tip);
        MakeTipSubtitle();
    }

    public override void OnEndGame()
    {
        if (_donations != null)
        {
            for (int i = 0; i < _donations.Count; ++i)
            {
                // Entries go back to the pool, but _donationIndex is reset only at the next
                // OnStartGame.
                ObjectPoolManager.Instance.ReturnGameObject(_donations[i]);
            }

            _donations.Clear();
        }
    }

    /// <summary>
    /// Switches which strip is visible, sets the title text and parks the new strip 100 units past
    /// Screen.width so it scrolls in. Only tip mode resets _tipCount; donation mode leaves it
    /// unchanged.
    /// </summary>
    private void AssignMode(SubtitleType mode)
    {
        switch (mode)
        {
            case SubtitleType.Donation:
                if (_txtTitle != null)
                {
                    _txtTitle.SetText(ScriptLocalization.Get("InGame/bb_title_donator"));
                }

                if (_donation != null)
                {
                    _donation.SetActive(true);
                }

                if (_subtitle != null)
                {
                    _subtitle.SetActive(false);
                }

                if (_rttrDonation != null)
                {
                    _rttrDonation.anchoredPosition = new Vector2(Screen.width + 100.0f, 0f);
                }
                break;
            case SubtitleType.Tip:
                if (_txtTitle != null)
                {
                    _txtTitle.SetText(ScriptLocalization.Get("InGame/bb_title_tip"));
                }

                if (_donation != null)
                {
                    _donation.SetActive(false);
                }

                if (_subtitle != null)
                {
                    _subtitle.SetActive(true);
                }

                if (_rttrSubtitle != null)
                {
                    _rttrSubtitle.anchoredPosition = new Vector2(Screen.width + 100f, 0f);
                }

                _tipCount = 0;
                break;
        }

        _mode = mode;
    }

    private void ProcessChangeMode()
    {
        switch (_mode)
        {
            case SubtitleType.Tip:
                {
                    // Because AssignMode resets the counter, two tips scroll between donation
                    // passes. The first leaves _tipCount at 1 and triggers another tip. The second
                    // reaches 2, which allows the switch once any donation has arrived.
                    if (_tipCount >= 2 && _donationIndex > 0)
                    {
                        AssignMode(SubtitleType.Donation);
                    }
                    else
                    {
                        MakeTipSubtitle();
                    }
                }
                break;
            // A donation pass runs once, then tips resume with a fresh tip.
            case SubtitleType.Donation:
                {
                    AssignMode(SubtitleType.Tip);
                    MakeTipSubtitle();
                }
                break;
        }
    }

    private void MakeTipSubtitle()
    {
        if (_txtSubtitle == null)
        {
            return;
        }

        StringBuilder builder = ResourceManager.Instance.StringBuilder;

        if (builder == null)
        {
            return;
        }

        // Random.Range with int arguments excludes the upper bound, so adding 1 keeps TipCount
        // reachable; an index of 7 builds the key Tips/tip_007.
        int randIndex = UnityEngine.Random.Range(1, (TipCount + 1));

        builder.Length = 0;
        builder.AppendFormat("Tips/tip_{0:D3}", randIndex);
        string text = ScriptLocalization.Get(builder.ToString());
        // The strip width is set to the text's preferred width, so the exit check in
        // CheckEndingSubtitle waits until the whole line has passed.
        Vector2 textSize = _txtSubtitle.GetPreferredValues(text);

        if (_rttrSubtitle != null)
        {
            _rttrSubtitle.sizeDelta = new Vector2(textSize.x, _rttrSubtitle.sizeDelta.y);
            _rttrSubtitle.anchoredPosition = new Vector2(Screen.width + 100.0f, 0f);
        }

        _txtSubtitle.SetText(text);
        ++_tipCount;
    }

    private void UpdateSubtitlePosition()
    {
        switch (_mode)
        {
            case SubtitleType.Donation:
                if (_rttrDonation != null)
                {
                    Vector2 pos = _rttrDonation.anchoredPosition;
                    pos.x -= SubtitleSpeed * Time.deltaTime;
                    _rttrDonation.anchoredPosition = pos;
                }
                break;
            case SubtitleType.Tip:
                if (_rttrSubtitle != null)
                {
                    Vector2 pos = _rttrSubtitle.anchoredPosition;
                    pos.x -= SubtitleSpeed * Time.deltaTime;
                    _rttrSubtitle.anchoredPosition = pos;
                }
                break;
        }
    }

    private void CheckEndingSubtitle()
    {
        // Only the strip for the current mode is tested, matching the one UpdateSubtitlePosition
        // moves.
        RectTransform rttr = _mode == SubtitleType.Donation ? _rttrDonation : _rttrSubtitle;

        if (rttr == null)
        {
            return;
        }

        Vector2 size = rttr.sizeDelta;

        // The strip ends once its x is past its own width plus 100 units to the left; a 600-wide
        // strip ends beyond x = -700.
        if (rttr.anchoredPosition.x < -(size.x + 100.0f))
        {
            ProcessChangeMode();
        }
    }

    private void OnEvent(EvntGameStarChat e)
    {
        GameObject entryObject = ObjectPoolManager.Instance.GetGameObject("Donation_Entry");

        if (entryObject == null)
        {
            return;
        }

        RectTransform entryRttr = entryObject.transform as RectTransform;
        InGameDonationEntry entry = entryObject.GetComponent<InGameDonationEntry>();

        if (entry != null)
        {
            entry.IconIndex = e.IconIndex;
            entry.Count = e.Count;

            // OnUsed parents the entry to the donation strip before it is positioned.
            entry.OnUsed(_rttrDonation);
        }

        if (entryRttr != null)
        {
            // Slots run left to right: with width 200 and padding 50, the third entry (index 2)
            // sits at x 450.
            float x = DonationEntryWidth * _donationIndex + DonationEntryPadding;

            entryRttr.localScale = Vector3.one;
            entryRttr.anchoredPosition = new Vector2(x, 0.0f);
        }

        if (_donations != null)
        {
            _donations.Add(entryObject);
        }

        ++_donationIndex;

        if (_rttrDonation != null)
        {
            // After the increment the strip width covers all entries plus padding. Three entries
            // give 650, which the exit check then uses.
            float x = DonationEntryWidth * _donationIndex + DonationEntryPadding;

            _rttrDonation.sizeDelta = new Vector2(x, _rttrDonation.sizeDelta.y);
        }
    }
}
