/*
 * Keeps a UI Image's fill equal to current over total health, repainting whenever either value is
 * set; 30 of 120 gives a fill of 0.25.
 */
using UnityEngine;
using UnityEngine.UI;

public class HealthbarHandler  {
	
	float _totalHealth;
	float _currentHealth;

	public HealthbarHandler(Image _healthbar, float totalHealth) {
		HealthBar = _healthbar;
		_totalHealth = totalHealth;
		_currentHealth = totalHealth;
		RepaintHealthbar ();
	}
	
	Image HealthBar {get;set;}


	public float TotalHealth {
		get {
			return _totalHealth;
		}
		set {
			_totalHealth = value;
			RepaintHealthbar();
		}
	}

	public float CurrentHealth {
		get {
			return _currentHealth;
		}
		set {
			_currentHealth = value;
			RepaintHealthbar();
		}
	}

	void RepaintHealthbar(){
		// This is float division, so a zero total yields infinity or NaN rather than an exception.
		HealthBar.fillAmount = CurrentHealth/TotalHealth;
	}
}
