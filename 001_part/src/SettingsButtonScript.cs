/*
 * Settings button handler: calls Trace.ajouterEvt with the stored sessionId, then loads the "menu"
 * scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SettingsButtonScript : MonoBehaviour
{
	[Header("Game Objects :")]
	public GameObject settingsCodePopupWindow;
	public GameObject settingsCodeStarText;

	public void OnSettingsButtonClick()
	{
		openSettings();
	}

	public void openSettings()
    {
        Trace.ajouterEvt("Fin Session " + PlayerPrefs.GetString("sessionId"), "Clic sur parametres");
        SceneManager.LoadScene("menu");
    }
}
