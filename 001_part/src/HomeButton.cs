using UnityEngine;
using UnityEngine.UI;


//Permet la gestion du bouton d'accueil sur le menu d'edition 

public class HomeButton : MonoBehaviour
{
    [Header("Game Objects :")] public GameObject homePopupWindow;

    /// <summary>
    /// Shows the return-home confirmation popup; closeHomePopupWindow hides it again.
    /// </summary>
    public void OnHomeButtonClick()
    {
        homePopupWindow.SetActive(true);
    }

    public void closeHomePopupWindow()
    {
        homePopupWindow.SetActive(false);
    }
}
