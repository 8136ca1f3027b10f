/*
 * Shows the like and star counts from CoreManager, counting each displayed number toward its
 * current value every frame instead of jumping. Awake finds both Count labels and sets them to 0.
 */
using UnityEngine;
using TMPro;

public class LobbyMoneyPanel : MonoBehaviour
{
	#region Constants

	private readonly int _kDefaultVariation = 5;

	#endregion

	#region Variables
	
	private TextMeshProUGUI _txtLike;
	private TextMeshProUGUI _txtStar;
	private int _currentLike;
	private int _currentStar;
	
	#endregion

	#region MonoBehaviour functions

	void Awake()
	{
		_currentLike = 0;
		_currentStar = 0;

		var like = transform.FindChild("Like/Count");
		if (like != null)
		{
			_txtLike = like.GetComponent<TextMeshProUGUI>();
			if (_txtLike != null)
			{
				_txtLike.SetText("0");
			}
		}
		
		var star = transform.FindChild("Star/Count");
		if (star != null)
		{
			_txtStar = star.GetComponent<TextMeshProUGUI>();
			if (_txtStar != null)
			{
				_txtStar.SetText("0");
			}
		}
	}

	void Update()
	{
		UpdateLike();
		UpdateStar();
	}
	
	#endregion

	#region Private functions

	private void UpdateLike()
	{
		if (_txtLike == null)
			return;
		
		var targetValue = CoreManager.Instance.CurrentLike;
		if (_currentLike == targetValue)
			return;
		
		// Speed grows with the remaining gap, and the extra five per frame keeps small gaps
		// moving. For example, going from 0 to 100 with a 1/60 s frame gives a speed of 760 and a
		// delta of 13, so the count reaches 18; Min stops it at the target.
		float speed = (targetValue - _currentLike) * 7.5f + 10.0f;
		int delta = Mathf.RoundToInt(speed * Time.deltaTime);
		if (_currentLike > targetValue)
		{
			// Falling from 100 to 0 gives a speed of -740 and a delta of -12, and subtracting 5
			// makes 83; Max prevents going below the target.
			_currentLike = Mathf.Max(targetValue, _currentLike + (delta - _kDefaultVariation));
		}
		else
		{
			_currentLike = Mathf.Min(targetValue, _currentLike + (delta + _kDefaultVariation));
		}	
		
		// N0 adds the culture's group separators and shows no decimals.
		_txtLike.SetText(_currentLike.ToString("N0"));
	}
	
	/// <summary>
	/// Uses the same stepping as UpdateLike, applied to the star count.
	/// </summary>
	private void UpdateStar()
	{
		if (_txtStar == null)
			return;
		
		var targetValue = CoreManager.Instance.CurrentStar;
		if (_currentStar == targetValue)
			return;
		
		float speed = (targetValue - _currentStar) * 7.5f + 10.0f;
		int delta = Mathf.RoundToInt(speed * Time.deltaTime);
		if (_currentStar > targetValue)
		{
			_currentStar = Mathf.Max(targetValue, _currentStar + (delta - _kDefaultVariation));
		}
		else
		{
			_currentStar = Mathf.Min(targetValue, _currentStar + (delta + _kDefaultVariation));
		}	
		
		_txtStar.SetText(_currentStar.ToString("N0"));
	}

	#endregion
}
