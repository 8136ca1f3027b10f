/*
 * A pooled chat bubble that stamps the current game time and types out Script one character at a
 * time, widening as it goes, then stays Activated for a fixed hold. OnUsed resets size and text
 * and starts typing. ForceCompleteTyping swaps that coroutine for one that shows the full text at
 * once. Script must be set before OnUsed, since both coroutines read it.
 */
using System.Collections;
using System.Text;
using UnityEngine;

public class InGameSpeechBubble : ObjectPoolEntry
{
	[HideInInspector]
    public string Script;

    private RectTransform _rttr;
    private TMPro.TextMeshProUGUI _txtGameTime;
    private TMPro.TextMeshProUGUI _txtScript;
    private Vector2 _kDefaultSize;
    private bool _activated;
    private bool _typing;
    /// <summary>
    /// Seconds the bubble stays Activated after its text is complete.
    /// </summary>
    private readonly float _kActiveDuration = 8.0f;

    public bool Activated
    {
        get
        {
            return _activated;
        }
    }

    public bool Typing
    {
        get
        {
            return _typing;
        }
    }
	
	protected override void Awake()
	{
        base.Awake();

        _rttr = transform as RectTransform;

        if (_rttr != null)
        {
            _kDefaultSize = _rttr.sizeDelta;
        }

        Transform gameTime = transform.FindChild("Time");

        if (gameTime != null)
        {
            _txtGameTime = gameTime.GetComponent<TMPro.TextMeshProUGUI>();
        }

        Transform script = transform.FindChild("Script");

        if (script != null)
        {
            _txtScript = script.GetComponent<TMPro.TextMeshProUGUI>();
        }
    }

    public override void OnUsed(Transform parent)
    {
        base.OnUsed(parent);

        _activated = true;

        if (_rttr != null)
        {
            _rttr.sizeDelta = _kDefaultSize;
        }

        if (_txtScript != null)
        {
            _txtScript.SetText(string.Empty);
            // Forcing a mesh update after clearing the text keeps later bounds reads from
            // reflecting the previous text.
            _txtScript.ForceMeshUpdate();
        }

        UpdateGameTimeText();
        StartCoroutine(TypeScriptProcess());
    }
	
	public override void OnReturnToObjectPool()
	{
		base.OnReturnToObjectPool();

        StopAllCoroutines();
    }

    /// <summary>
    /// Stopping the typing coroutine also cancels its pending hold, so the 8-second hold restarts
    /// from this call.
    /// </summary>
    public void ForceCompleteTyping()
    {
        StopAllCoroutines();
        StartCoroutine(ForceCompleteProcess());
    }

    private void UpdateGameTimeText()
    {
        if (_txtGameTime == null)
        {
            return;
        }

        StringBuilder builder = ResourceManager.Instance.StringBuilder;

        if (builder == null)
        {
            return;
        }

        float gameTime = GameManager.Instance.GameTime;
        // Only the Minutes and Seconds components are shown, so hours drop out: 3725 s displays as
        // 02:05.
        System.TimeSpan timeSpan = System.TimeSpan.FromSeconds(gameTime);

        builder.Length = 0;
        builder.AppendFormat("{0:D2}:{1:D2}", timeSpan.Minutes, timeSpan.Seconds);

        _txtGameTime.SetText(builder.ToString());
    }

    private IEnumerator TypeScriptProcess()
    {
        if (_txtScript == null)
        {
            yield break;
        }

        _typing = true;

        yield return null;

        int index = 0;

        while (index < Script.Length)
        {
            _txtScript.SetText(Script.Substring(0, index + 1));

            // Width follows the rendered text plus 70 units of margin, capped at 250. The first
            // character is skipped and keeps the default width.
            if (index > 0 && _rttr != null)
            {
                Bounds bounds = _txtScript.bounds;
                float width = Mathf.Min(250f, bounds.size.x + 70f);

                _rttr.sizeDelta = new Vector2(width, _rttr.sizeDelta.y);
            }

            // One character every 0.05 s, so a 20-character script takes about one second to type.
            yield return new WaitForSeconds(0.05f);
            ++index;
        }

        _typing = false;

        _txtScript.SetText(Script);

        yield return new WaitForSeconds(_kActiveDuration);

        _activated = false;
    }

    private IEnumerator ForceCompleteProcess()
    {
        _typing = false;

        if (_txtScript != null)
        {
            _txtScript.SetText(Script);
        }

        if (_rttr != null)
        {
            // Width here is estimated from the character count rather than measured: 12 characters
            // give 230, and this path has no 250 cap.
            float width = 10 * Script.Length + 110f;

            _rttr.sizeDelta = new Vector2(width, _rttr.sizeDelta.y);
        }

        yield return new WaitForSeconds(_kActiveDuration);

        _activated = false;
    }
}
