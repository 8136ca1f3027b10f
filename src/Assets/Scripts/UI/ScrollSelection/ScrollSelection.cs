/*
 * Keeps one entry of a scrolling list selected and eases the ScrollRect content so that entry sits
 * centred in the visible area. Subclasses fill _entries in LoadEntries. LoadEntriesProcess, run as
 * a coroutine, returns the old entries to the pool, resets state, loads, waits for the frame to
 * end, sizes the content from the entry count and Offset, and selects _initialEntryIndex.
 * SelectEntry computes a target with CalculateSnapPosition and clears _snap, and Update then moves
 * anchoredPosition toward that target each frame until it is within 3 units. The public drag
 * handlers either hold the easing and select the entry nearest a baseline, or stop the easing so
 * the ScrollRect scrolls freely.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public abstract class ScrollSelection : MonoBehaviour
{
    /// <summary>
    /// Space before the first entry (left/top) and after the last (right/bottom).
    /// CalculateEntryPosition shifts entries by PaddingLT, and CalculateContentsSizeAndPosition
    /// adds both paddings to the content length.
    /// </summary>
    public Vector2 PaddingLT = Vector2.zero;
    public Vector2 PaddingRB = Vector2.zero;
    /// <summary>
    /// When true, a drag selects the entry nearest CalculateDraggingSelectionBaseline as it goes.
    /// When false, a drag stops the automatic easing and leaves the scrolling to the ScrollRect.
    /// </summary>
    public bool UseDraggingSelection = false;
    /// <summary>
    /// Step between neighbouring entries on each axis. The snap math also adds half of it to reach
    /// an entry's centre.
    /// </summary>
    public Vector2 Offset = Vector2.zero;
    /// <summary>
    /// Content anchoredPosition applied right after the content is resized, before the initial
    /// selection measures its snap target.
    /// </summary>
    public Vector2 SelectionOffset = Vector2.zero;
    protected RectTransform _rttrSelection = null;
    protected RectTransform _rttrContents = null;
    protected ScrollRect _sr = null;
    protected List<GameObject> _entries = null;
    /// <summary>
    /// Indices into _entries, where -1 means none. _initialEntryIndex is left for LoadEntries to
    /// set and is selected when loading ends.
    /// </summary>
    protected int _currentEntryIndex = -1;
    protected int _prevEntryIndex = -1;
    protected int _initialEntryIndex = -1;
    protected bool _dragging = false;
    /// <summary>
    /// False while Update is easing the content toward _snapPosition. True once it has arrived,
    /// after a reset, or when a non-selecting drag takes over.
    /// </summary>
    protected bool _snap = false;
    protected Vector2 _snapPosition = Vector2.zero;

    /// <summary>
    /// scroll selection을 구성하는 entry들을 로드한다.
    /// _entries에 모든 entry들이 등록되어야 한다.
    /// </summary>
    protected abstract void LoadEntries();

    //============================================================
    // unity methods
    //------------------------------------------------------------
    protected virtual void Awake()
    {
        _entries = new List<GameObject>();

        // selection element
        var t = transform.FindChild("Selection");
        if (t != null)
        {
            _sr = t.GetComponent<ScrollRect>();
            _rttrSelection = t as RectTransform;
            _rttrContents = (_sr != null) ? _sr.content : null;
        }

        ResetVariables();
    }
    
    protected virtual void Update()
    {
        // 이동 중이 아니라면 return
        if (_snap)
            return;

        // 드래깅 중일 때는 갱신하지 않는다.
        if (_dragging)
            return;

        if (_rttrContents == null)
            return;
        if (_sr == null)
            return;

        // On an axis that does not scroll, the target value is written directly.
        // CalculateSnapPosition leaves that component equal to the current position.
        var ap = _rttrContents.anchoredPosition;
        var snapPosition = _snapPosition;

        // 거의 다 이동했다면 강제로 이동시키고 이동을 정지시킨다.
        if (Mathf.Abs(ap.x - snapPosition.x) < 3f && Mathf.Abs(ap.y - snapPosition.y) < 3f)
        {
            // Within 3 units on both axes the content is placed exactly on the target and easing
            // stops, so the shrinking lerp steps do not leave it hovering short of the target.
            _rttrContents.anchoredPosition = _snapPosition;
            _snap = true;
            return;
        }

        // Each frame covers deltaTime*5 of the remaining gap. At 60 fps that is about 0.0167*5 ≈
        // 8%, so the motion slows as the content nears the target.
        if (_sr.horizontal)
            snapPosition.x = Mathf.Lerp(ap.x, snapPosition.x, Time.deltaTime * 5f);
        if (_sr.vertical)
            snapPosition.y = Mathf.Lerp(ap.y, snapPosition.y, Time.deltaTime * 5f);
        _rttrContents.anchoredPosition = snapPosition;
    }

    //============================================================
    // private methods
    //------------------------------------------------------------

    /// <summary>
    /// Resets all variables.
    /// </summary>
    protected void ResetVariables()
    {
        _snapPosition = Vector2.zero;
        _currentEntryIndex = -1;
        _prevEntryIndex = -1;
        _initialEntryIndex = -1;
        // With _snap set to true, Update leaves the content alone while the entries are rebuilt.
        _snap = true;

        _rttrContents.anchoredPosition = Vector2.zero;
    }

    /// <summary>
    /// entry들을 로드하는 과정
    /// </summary>
    protected virtual IEnumerator LoadEntriesProcess()
    {
        // 모든 entry들을 삭제한다.
        ClearEntries();
        // 변수를 초기화한다.
        ResetVariables();
        // entry들을 로드한다.
        LoadEntries();

        // content의 siz를 계산한다.
        yield return new WaitForEndOfFrame();
        // Sizes are computed only after the end-of-frame wait, so the new entries have been laid
        // out first. ResetVariables runs before LoadEntries, so an _initialEntryIndex set during
        // loading survives. The initial snap target is then measured from the SelectionOffset
        // position set here.
        CalculateContentsSizeAndPosition();

        // 초기 entry를 선택한다.
        SelectEntry(_initialEntryIndex);
    }

    /// <summary>
    /// 입력된 인덱스에 해당하는 엔트리를 선택시키고 이동한다.
    /// </summary>
    protected virtual void SelectEntry(int index)
    {
        // Out-of-range indices are ignored, and so is re-selecting the current entry, so
        // OnSelected fires once per change. An entry without a SelectionEntry is also skipped, and
        // in that case the indices stay untouched.
        if (index < 0)
            return;
        if (index >= _entries.Count)
            return;
        if (index == _currentEntryIndex)
            return;

        var go = _entries[index];
        if (go == null)
            return;

        var rttrEntry = go.transform as RectTransform;
        var ap = rttrEntry.anchoredPosition;
        var selectionEntry = go.GetComponent<SelectionEntry>();
        if (selectionEntry == null)
            return;

        // The indices change before the callbacks run, so GetPrevEntry below returns the entry
        // being replaced. On the first selection _prevEntryIndex is -1, so no entry is deselected.
        _prevEntryIndex = _currentEntryIndex;
        _currentEntryIndex = index;
        _snapPosition = CalculateSnapPosition(ap);
        // Clearing _snap starts Update's easing toward the new target, unless a drag is holding
        // it.
        _snap = false;

        selectionEntry.OnSelected();

        // deselect the prev entry
        var go_prev = GetPrevEntry();
        if (go_prev != null)
        {
            var selectionEntry_prev = go_prev.GetComponent<SelectionEntry>();
            if (selectionEntry_prev != null)
                selectionEntry_prev.OnDeselected();
        }
    }

    /// <summary>
    /// 현재 선택되어 있는 entry를 deselected 상태로 바꾼다.
    /// </summary>
    protected void DeselectCurrentEntry()
    {
        // The current index moves into the previous one and becomes -1. A later SelectEntry then
        // records -1 as previous and does not deselect this entry a second time.
        _prevEntryIndex = _currentEntryIndex;
        _currentEntryIndex = -1;

        var go = GetPrevEntry();
        if (go != null)
        {
            var selectionEntry = go.GetComponent<SelectionEntry>();
            if (selectionEntry != null)
                selectionEntry.OnDeselected();
        }
    }

    /// <summary>
    /// Returns the entry game object.
    /// </summary>
    protected GameObject GetEntry(int index)
    {
        if (_entries == null)
            return null;
        if (_entries.Count <= 0)
            return null;
        if (_entries.Count <= index)
            return null;

        return _entries[index];
    }

    /// <summary>
    /// Returns the entry game object.
    /// </summary>
    protected GameObject GetCurrentEntry()
    {
        if (_entries == null)
            return null;
        if (_currentEntryIndex < 0)
            return null;
        if (_currentEntryIndex >= _entries.Count)
            return null;

        return _entries[_currentEntryIndex];
    }

    /// <summary>
    /// Returns the entry game object.
    /// </summary>
    protected GameObject GetPrevEntry()
    {
        if (_entries == null)
            return null;
        if (_prevEntryIndex < 0)
            return null;
        if (_prevEntryIndex >= _entries.Count)
            return null;

        return _entries[_prevEntryIndex];
    }

    /// <summary>
    /// 재사용을 위해서 object pool로 반환시킨 후 리스트를 clear한다.
    /// </summary>
    protected void ClearEntries()
    {
        if (_entries == null)
            return;

        // Entries go back to the object pool instead of being destroyed. The list is then emptied
        // for the next LoadEntries.
        for (int i = 0, count = _entries.Count; i < count; ++i)
            ObjectPoolManager.Instance.ReturnGameObject(_entries[i]);
        _entries.Clear();
    }

    //============================================================
    // virtual methods
    //------------------------------------------------------------
    /// <summary>
    /// on start dragging
    /// </summary>
    public virtual void OnStartDragging()
    {
        if (UseDraggingSelection)
        {
            // Easing is held by _dragging but armed by _snap being false. When OnStopDragging
            // clears _dragging, Update moves the content to whichever entry the drag selected.
            _dragging = true;
            _snap = false;
        }
        else
        {
            // Easing stops so the ScrollRect moves freely. It restarts only on the next
            // SelectEntry.
            _snap = true;
        }
    }

    /// <summary>
    /// on dragging
    /// </summary>
    public virtual void OnDragging(Vector2 position)
    {
        if (UseDraggingSelection == false)
            return;
        if (_dragging == false)
            return;

        // The nearest entry is found by squared distance in the Selection rect's space. Because
        // the comparison is strict, the lower index wins on equal distances.
        var db = CalculateDraggingSelectionBaseline();
        var min_d = float.MaxValue;
        int min_index = -1;

        // find the nearest button
        for (int i = 0, count = _entries.Count; i < count; ++i)
        {
            var go = _entries[i];
            var rttrEntry = go.transform as RectTransform;
            var localEntryPoint = rttrEntry.ConvertAnchoredPosition(_rttrSelection);
            var d = (db - localEntryPoint).SqrMagnitude();
            if (d < min_d)
            {
                min_d = d;
                min_index = i;
            }
        }

        if (min_index >= 0 && 
            _currentEntryIndex != min_index)
        {
            SelectEntry(min_index);
        }
    }

    /// <summary>
    /// On stop dragging
    /// </summary>
    public virtual void OnStopDragging()
    {
        if (UseDraggingSelection)
            _dragging = false;
    }

    /// <summary>
    /// 현재 자동으로 선택되어야 하는 selection element의 기준점을 계산한다.
    /// </summary>
    protected virtual Vector2 CalculateDraggingSelectionBaseline()
    {
        // The base version returns the origin. Subclasses override it to place the point that
        // dragging measures against.
        return Vector2.zero;
    }

    /// <summary>
    /// 자동으로 위치 보정이 되야하는 position을 계산한다.
    /// </summary>
    protected virtual Vector2 CalculateSnapPosition(Vector2 ap)
    {
        if (_rttrSelection == null)
            return Vector2.zero;
        if (_rttrContents == null)
            return Vector2.zero;
        if (_sr == null)
            return Vector2.zero;

        var contentPosition = _rttrContents.anchoredPosition;
        var contentSize = _rttrContents.rect;

        if (_sr.horizontal)
        {
            // Content that fits inside the view keeps its current position on that axis.
            if (contentSize.width > _rttrSelection.rect.width)
            {
                // Shifts the content so the entry's centre (ap.x plus half of Offset.x) lands at
                // the middle of the visible width, clamped so the content never scrolls past its
                // ends. For example, with width 400, content 1000, ap.x 350 and Offset.x 100: x1 =
                // 200 - 400 = -200, and clamping to [-600, 0] keeps -200.
                var x1 = _rttrSelection.rect.width * 0.5f - (ap.x + Offset.x * 0.5f);
                var x2 = Mathf.Max(0f, contentSize.width - _rttrSelection.rect.width);
                contentPosition.x = Mathf.Clamp(x1, -x2, 0f);
            }
        }
        if (_sr.vertical)
        {
            if (contentSize.height > _rttrSelection.rect.height)
            {
                // Vertical mirror of the horizontal case, with entry y growing downward
                // (negative). For example, with height 400, ap.y -350 and Offset.y 100: y1 = -(200
                // - 350 - 50) = 200, which is then clamped to [0, content height - 400].
                var y1 = (_rttrSelection.rect.height * 0.5f + (ap.y + Offset.y * -0.5f)) * -1;
                var y2 = Mathf.Max(0f, contentSize.height - _rttrSelection.rect.height);
                contentPosition.y = Mathf.Clamp(y1, 0f, y2);
            }
        }

        return contentPosition;
    }

    /// <summary>
    /// 모든 entry가 다 차지하는 contents의 크기를 계산한다.
    /// </summary>
    protected virtual void CalculateContentsSizeAndPosition()
    {
        if (_rttrSelection == null)
            return;
        if (_rttrContents == null)
            return;
        if (_entries == null)
            return;

        var size = _rttrContents.sizeDelta;

        // Padding is first added to the current size. On a scrolling axis that value is replaced
        // by the count times Offset plus both paddings. For example, 5 entries with Offset.x 100
        // and paddings of 20 and 20 give a width of 540.
        size.x += Mathf.Abs(PaddingLT.x) + Mathf.Abs(PaddingRB.x);
        size.y += Mathf.Abs(PaddingLT.y) + Mathf.Abs(PaddingRB.y);

        if (_sr != null && _sr.horizontal)
            size.x = _entries.Count * Offset.x + PaddingLT.x + PaddingRB.x;
        if (_sr != null && _sr.vertical)
            size.y = _entries.Count * Offset.y + PaddingLT.y + PaddingRB.y;

        _rttrContents.sizeDelta = size;

        var ap = SelectionOffset; 
        _rttrContents.anchoredPosition = ap;
    }

    /// <summary>
    /// entry의 position을 계산한다.
    /// </summary>
    protected Vector2 CalculateEntryPosition(int h_index, int v_index)
    {
        if (_sr == null)
            return Vector2.zero;

        // Column and row indices map onto a grid, with rows going down. For example, h_index 2 and
        // v_index 1 with Offset (100, 80) and PaddingLT (20, 10) give (220, -90).
        var x = h_index * Offset.x + PaddingLT.x;
        var y = (v_index * Offset.y + PaddingLT.y) * -1f;
        return new Vector2(x, y);
    }
}
