using UnityEngine;

/// <summary>
/// Moves the bears (GameManager's playerController) forward along z each fixed step while the run
/// is going, at the speed of the current map section, faster with the combo, in fever or a gogo,
/// and with TOTO's (or the Alice costume's) sprint; LULU's flight lifts the row. Keeps the run's
/// distance (meter, one per unit of z) and score.
/// </summary>
public class PlayerMove : MonoBehaviour
{
	public int score;
	public int meter;
	public bool isToto;
	public bool isAliceToto;
	public bool isFlying;

	/// <summary>Speed of each 1000 m section, units per second.</summary>
	public float[] defaultSpeeds = { 18f, 20f, 22f, 24f, 26f, 28f, 30f };
	public float comboSpeedUnit = 0.5f;
	public float sprintRate = 1.45f;
	public float aliceSprintRate = 1.2f;
	public float gogoRate = 1.5f;
	public float flyHeight = 3f;
	public float speed;

	float defaultSpeed;
	float startZ;

	void FixedUpdate()
	{
		GameManager game = GameManager.Instance;
		if (game == null || game.gameStage != GAME_STAGE.INGAME_GO || game.isPause)
			return;
		Vector3 position = game.playerController.position;
		position.z += speed * Time.fixedDeltaTime;
		position.y = isFlying ? flyHeight : 0f;
		game.playerController.position = position;
		meter = (int)(position.z - startZ);
	}

	/// <summary>A new run: no score, no distance, the first section's speed.</summary>
	public void ResetValue(bool fivePlayer)
	{
		score = 0;
		meter = 0;
		isToto = isAliceToto = isFlying = false;
		startZ = GameManager.Instance.playerController.position.z;
		SetDefaultSpeedByMap(0);
	}

	public void SetDefaultSpeedByMap(int mapIndex)
	{
		defaultSpeed = defaultSpeeds[Mathf.Min(mapIndex, defaultSpeeds.Length - 1)] + GameManager.Instance.additiveDefaultSpeed;
		SetMoveValue();
	}

	/// <summary>Works the speed out again from the section, the combo and the state.</summary>
	public void SetMoveValue()
	{
		GameManager game = GameManager.Instance;
		speed = defaultSpeed + game.comboSpeed * comboSpeedUnit;
		if (game.playerState == PLAYER_STATE.FEVER || game.playerState >= PLAYER_STATE.GOGO_OVER && game.playerState <= PLAYER_STATE.WILD_GOGO_END)
			speed *= gogoRate;
		if (isToto)
			speed *= sprintRate;
		if (isAliceToto)
			speed *= aliceSprintRate;
	}

	public void ApplyTotoSpeed(bool on)
	{
		isToto = on;
		SetMoveValue();
	}

	public void ApplyAliceTotoSpeed(bool on)
	{
		isAliceToto = on;
		SetMoveValue();
	}

	public void ApplyLuluFly(bool on)
	{
		isFlying = on;
	}
}
