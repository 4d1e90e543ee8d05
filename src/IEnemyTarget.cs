/// <summary>
/// Something that can be shot: hit zones (EnemyTargetBehaviour) forward their hits to it and read
/// its health for the enemy health bar.
/// </summary>
public interface IEnemyTarget
{
	void OnHit(HitParametersObject hitParams);

	float GetHealthPercentage();
}
