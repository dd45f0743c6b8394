/*
 * Controls the main menu. Start saves the session id and fills four dropdowns from the
 * GameModeManager dictionaries, selecting the stored choices. The UI callbacks write each new
 * selection back through GameModeManager, and changing the interaction type also swaps the
 * illustration image. Other callbacks show and hide popups, clear stored scores, load the grid
 * scene or quit the application.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class EventManagerScript : MonoBehaviour {

  [Header("Game Objects :")]
  public GameObject Image, AidePopup, SupprScoresPopup, AProposPopup, QuitterAppPopup;
  public RectTransform MainPanelRectTransform;
  Vector3 _initialPosition;
  Vector3 _wantedPosition;
  [Header("Images Interactions :")]
  public Texture clavier, tactile, objets;
  public InputField sessionId;
  public Button PlayButton;
  public Dropdown InteractionTypeDropdown;
  public Dropdown NavigationTypeDropdown;
  public Dropdown AideVisuelleCodeTypeDropdown;
  public Dropdown GameModeDropdown;
  bool multiTouches;

  void Update() {
    if (!multiTouches && Input.touchCount > 1) {
      multiTouches = true;
    }
  }

  void Start(){
    identifierSession();
    // Options follow the enumeration order of the dictionary keys. IndexOf converts the stored
    // string into the matching option index.
    InteractionTypeDropdown.options = GameModeManager.InteractionTypeNameDictionary.Keys.ToList()
                                                      .ConvertAll(input => new Dropdown.OptionData(input));
    InteractionTypeDropdown.value = GameModeManager.InteractionTypeNameDictionary.Keys.ToList()
                                             .IndexOf(GameModeManager.CurrentInteractionTypeValue);
    NavigationTypeDropdown.options = GameModeManager.NavigationTypeNameDictionary.Keys.ToList()
                                                    .ConvertAll(input => new Dropdown.OptionData(input));
    NavigationTypeDropdown.value = GameModeManager.NavigationTypeNameDictionary.Keys.ToList()
                                                  .IndexOf(GameModeManager.CurrentNavigationTypeValue);
    AideVisuelleCodeTypeDropdown.options = GameModeManager.AideVisuelleCodeTypeNameDictionary.Keys.ToList()
                                                          .ConvertAll(input => new Dropdown.OptionData(input));
    AideVisuelleCodeTypeDropdown.value = GameModeManager.AideVisuelleCodeTypeNameDictionary.Keys.ToList()
                                                        .IndexOf(GameModeManager.CurrentAideVisuellesCodeTypeValue);
    GameModeDropdown.options = GameModeManager.ModeNameDictionary.Keys.ToList()
                                              .ConvertAll(input => new Dropdown.OptionData(input));
    GameModeDropdown.value = GameModeManager.ModeNameDictionary.Keys.ToList()
                                            .IndexOf(GameModeManager.CurrentGameModeValue);
  }

  /// <summary>
  /// Copies the input field text into PlayerPrefs under "sessionId". This runs once at Start and
  /// again from the field's update callback.
  /// </summary>
  void identifierSession(){
     PlayerPrefs.SetString("sessionId", sessionId.text);
  }

  public void onUpdateSessionId()
  {
    identifierSession();
  }

  public void OnStartButtonPressed(){
    // Loads the "grid" scene. The choices saved in PlayerPrefs are read from there through
    // GameModeManager.
    SceneManager.LoadScene("grid");
  }

  public void OnInteractionTypeDropDownValueChanged(){
    // The selected option's text is itself a dictionary key, because Start builds the options from
    // those keys.
    GameModeManager.CurrentInteractionTypeValue = InteractionTypeDropdown.options[InteractionTypeDropdown.value].text;
    print(GameModeManager.CurrentInteractionTypeValue);
	  // Compares against the exact key strings defined in GameModeManager. Any other value leaves
	  // the current texture unchanged.
	  if(GameModeManager.CurrentInteractionTypeValue == "Ordinateur - clavier-souris"){
		  Image.GetComponent<RawImage>().texture = clavier;
	  } else if(GameModeManager.CurrentInteractionTypeValue == "Tablette - interactions tactiles"){
		  Image.GetComponent<RawImage>().texture = tactile;
	  } else if(GameModeManager.CurrentInteractionTypeValue == "Tablette - objets tangibles"){
		  Image.GetComponent<RawImage>().texture = objets;
    }
  }
  public void OnNavigationTypeDropDownValueChanged(){
    GameModeManager.CurrentNavigationTypeValue = NavigationTypeDropdown.options[NavigationTypeDropdown.value].text;
    print(GameModeManager.CurrentNavigationTypeValue);
  }

  public void OnGameModeDropDownValueChanged(){
    GameModeManager.CurrentGameModeValue = GameModeDropdown.options[GameModeDropdown.value].text;
    print(GameModeManager.CurrentGameModeValue);
  }

  public void OnAidevisuelleCodeTypeDropDownValueChanged(){
    GameModeManager.CurrentAideVisuellesCodeTypeValue = AideVisuelleCodeTypeDropdown.options[AideVisuelleCodeTypeDropdown.value].text;
    print(GameModeManager.CurrentAideVisuellesCodeTypeValue);
  }

  public void effacerScoresButtonClick(){
    PlayerPrefs.DeleteKey("niveauCourant");
    // Clears the two per-level score keys for levels 0 to 19, along with the current level key
    // above.
    for(int i = 0; i < 20; i++){
      PlayerPrefs.DeleteKey("reussiteParNiveau"+i);
      PlayerPrefs.DeleteKey("nbErreurParNiveau"+i);
    }
    SupprScoresPopup.SetActive( false );

  }

  public void afficherAide(){
    AidePopup.SetActive( true );
  }

  public void cacherAide(){
    AidePopup.SetActive( false );
  }

  public void afficherSupprimerScores(){
    SupprScoresPopup.SetActive( true );
  }

  public void cacherSupprimerScores(){
    SupprScoresPopup.SetActive( false );
  }

  public void afficherAPropos(){
    AProposPopup.SetActive( true );
  }

  public void cacherAPropos(){
    AProposPopup.SetActive( false );
  }

  public void afficherQuitterApp(){
    QuitterAppPopup.SetActive( true );
  }

  public void cacherQuitterApp(){
    QuitterAppPopup.SetActive( false );
  }

  public void OnQuit(){
    Application.Quit();
  }
}
