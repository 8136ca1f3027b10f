/*
 * Fills the result panel's TextMeshPro labels from GameManager when StartProcess is called. It
 * shows the viewer count, play time as minutes and seconds, mileage in metres, and the star and
 * like amounts that CoreManager.CalculateRunEarnings derives from the run's counts.
 */
using System;
using UnityEngine;
using TMPro;

/// <summary>
/// 게임 결과 화면: 한 판의 시청자 수, 방송 시간, 주행 거리와 남는 별, 좋아요.
/// </summary>
public class InGameResult : MonoBehaviour
{
    public void StartProcess()
    {
        GameManager game = GameManager.Instance;

        int star;
        int like;
        CoreManager.Instance.CalculateRunEarnings(game.CurrentStarCount, game.CurrentLikeCount, out star, out like);

        TimeSpan time = TimeSpan.FromSeconds(game.GameTime);

        SetText("Panel/Viewer Count", game.CurrentViewerCount.ToString("N0"));
        // Only Minutes and Seconds are shown, so hours drop out: a GameTime of 3725 s shows 02:05.
        SetText("Panel/Game Time", string.Format("{0:D2}:{1:D2}", time.Minutes, time.Seconds));
        SetText("Panel/Mileage", string.Format("{0:N0} m", game.Mileage));
        SetText("Panel/Star/Count", star.ToString("N0"));
        SetText("Panel/Like/Count", like.ToString("N0"));
    }

    private void SetText(string path, string value)
    {
        // A missing child or text component leaves that label as it was.
        Transform tr = transform.FindChild(path);
        TextMeshProUGUI text = tr != null ? tr.GetComponent<TextMeshProUGUI>() : null;
        if (text != null)
        {
            text.SetText(value);
        }
    }
}
