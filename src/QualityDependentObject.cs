/*
 * Sets its GameObject active once, in Awake, only when the current quality is within the
 * threshold: not above it for DeactivateIfQualityGreaterThan, not below it otherwise.
 */
using UnityEngine;
using Zenmetor.ContractKiller3;

public class QualityDependentObject : MonoBehaviour 
{
	public enum Condition
	{
		DeactivateIfQualityGreaterThan,
		DeactivateIfQualityLowerThan,
	};
	
	public Condition condition;
	public GraphicsQuality.Quality qualityLevel;
	
	private void Awake()
	{
		bool shouldRemain = condition == Condition.DeactivateIfQualityGreaterThan ? qualityLevel >= Env.qualitySettings.Quality.currentQualityLevel : qualityLevel <= Env.qualitySettings.Quality.currentQualityLevel;
		gameObject.SetActive(shouldRemain);
	}
}
