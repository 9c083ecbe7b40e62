using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The venue of the next game: loads its scene, which builds the GameWorld with the board, and
/// runs its camera cinematics. A cinematic lasts its length in game time, and
/// SelectedEnvironmentAnimating stays true until it ends.
/// </summary>
public class EnvironmentManager : MonoBehaviour
{
	public static EnvironmentManager Instance;

	public EnvironmentType SelectedEnvironment { get; set; }

	[Header("Cinematic lengths (seconds)")]
	public float IntroCinematicLength = 2.0f;
	public float TurnCinematicLength = 1.0f;
	public float EventCinematicLength = 1.5f;
	public float WinningCinematicLength = 2.0f;
	public float RoundCinematicLength = 1.5f;

	private string _loadedScene;
	private float _cinematicEnd;

	void Awake()
	{
		Instance = this;
	}

	/// <summary>
	/// Loads the scene named after the selected venue (e.g. "StandardPub") on top of the menu.
	/// </summary>
	public AsyncOperation LoadSelectedEnvrionment()
	{
		_loadedScene = SelectedEnvironment.ToString();
		Debug.Log("Environment: loading " + _loadedScene);
		return SceneManager.LoadSceneAsync(_loadedScene, LoadSceneMode.Additive);
	}

	/// <summary>
	/// Called once the venue is loaded; no cinematic is running at the start of a game.
	/// </summary>
	public void InitialiseSelectedEnvironment()
	{
		_cinematicEnd = Time.time;
		Debug.Log("Environment: " + _loadedScene + " ready");
	}

	public bool SelectedEnvironmentAnimating()
	{
		return Time.time < _cinematicEnd;
	}

	public void ShowIntroCinematic()
	{
		PlayCinematic("intro", IntroCinematicLength);
	}

	public void ShowTurnCinematic()
	{
		PlayCinematic("turn", TurnCinematicLength);
	}

	public void ShowEventCinematic()
	{
		PlayCinematic("event", EventCinematicLength);
	}

	public void ShowWinningCinematic()
	{
		PlayCinematic("winning", WinningCinematicLength);
	}

	public void ShowRoundCinematic()
	{
		PlayCinematic("round", RoundCinematicLength);
	}

	private void PlayCinematic(string cinematic, float length)
	{
		_cinematicEnd = Time.time + length;
		Debug.Log("Environment: " + cinematic + " cinematic, " + length + " s");
	}
}
