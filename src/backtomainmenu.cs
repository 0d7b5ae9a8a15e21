using UnityEngine;
using UnityEngine.SceneManagement;

public class backtomainmenu : MonoBehaviour {

	/// <summary>
	/// Loads the level select scene and restores normal time scale.
	/// </summary>
	public void backToMainMenu () {
		SceneManager.LoadScene("Level Select Scene");
        Time.timeScale = 1;
	}
}
