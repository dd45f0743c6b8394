/*
 * Stores four menu choices as their display strings in PlayerPrefs and maps each string to its
 * enum value through a dictionary keyed by those strings. The static constructor fills the
 * dictionaries and writes a default for every choice. As a result, the first use of the class in
 * each run overwrites whatever was stored before. The menu builds its dropdown options from the
 * dictionary keys, so the saved strings stay valid keys.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class GameModeManager
{
  const string GameModeKey = "game_mode";
  const string InteractionTypeKey = "interaction_type";
  const string NavigationTypeKey = "navigation_type";
  const string AideVisuelleCodeTypeKey = "aide_visuelle_code";

  public static string CurrentGameModeValue
  {
    // The fallback applies only when the key is absent. The static constructor writes a value
    // before any getter can be reached.
    get => PlayerPrefs.GetString(GameModeKey, "Erreurs permises");
    set => PlayerPrefs.SetString(GameModeKey, value);
  }
  public static string CurrentInteractionTypeValue
  {
    get => PlayerPrefs.GetString(InteractionTypeKey, "Table tactile et pions ou clavier - souris");
    set => PlayerPrefs.SetString(InteractionTypeKey, value);
  }
  public static string CurrentNavigationTypeValue
  {
    get => PlayerPrefs.GetString(NavigationTypeKey, "Progressif");
    set => PlayerPrefs.SetString(NavigationTypeKey, value);
  }
  public static string CurrentAideVisuellesCodeTypeValue
  {
    get => PlayerPrefs.GetString(AideVisuelleCodeTypeKey, "Normal");
    set => PlayerPrefs.SetString(AideVisuelleCodeTypeKey, value);
  }
  /// <summary>
  /// The dictionary indexer throws KeyNotFoundException if the stored string is not one of the
  /// keys.
  /// </summary>
  public static GameMode CurrentGameMode => ModeNameDictionary[CurrentGameModeValue];
  public static InteractionType CurrentInteractionType =>
    InteractionTypeNameDictionary[CurrentInteractionTypeValue];
  public static NavigationType CurrentNavigationType =>
    NavigationTypeNameDictionary[CurrentNavigationTypeValue];
  public static AideVisuelCodeType CurrentAideVisuelleCodeType =>
    AideVisuelleCodeTypeNameDictionary[CurrentAideVisuellesCodeTypeValue];
  public static Dictionary<string, GameMode> ModeNameDictionary;
  public static Dictionary<string, InteractionType> InteractionTypeNameDictionary;
  public static Dictionary<string, NavigationType> NavigationTypeNameDictionary;
  public static Dictionary<string, AideVisuelCodeType> AideVisuelleCodeTypeNameDictionary;

  static GameModeManager()
  {
    ModeNameDictionary = new Dictionary<string, GameMode>();
    ModeNameDictionary["Erreurs permises"] = GameMode.Permissif;
    ModeNameDictionary["Pas à pas"] = GameMode.StepByStep;
    ModeNameDictionary["Correction"] = GameMode.Automatic;
    ModeNameDictionary["Libre"] = GameMode.Free;
    // Takes the first key as the dictionary enumerates it, and writes it to PlayerPrefs through
    // the setter.
    CurrentGameModeValue = ModeNameDictionary.First().Key;

    InteractionTypeNameDictionary = new Dictionary<string, InteractionType>();
    InteractionTypeNameDictionary["Tablette - objets tangibles"] = InteractionType.TabletteObjetsTangibles;
    InteractionTypeNameDictionary["Ordinateur - clavier-souris"] = InteractionType.OrdiObjetsTangiblesOuClavier;
    InteractionTypeNameDictionary["Tablette - interactions tactiles"] = InteractionType.UniquementTactile;
    // On Android the default is the last enumerated interaction key; on every other platform it is
    // the first.
    if (Application.platform == RuntimePlatform.Android)
    {
      CurrentInteractionTypeValue = InteractionTypeNameDictionary.Last().Key;
    }
    else
    {
      CurrentInteractionTypeValue = InteractionTypeNameDictionary.First().Key;
    }

    NavigationTypeNameDictionary = new Dictionary<string, NavigationType>();
    NavigationTypeNameDictionary["Pas à pas"] = NavigationType.Progressif;
    NavigationTypeNameDictionary["Accès à tous les niveaux"] = NavigationType.Libre;
    CurrentNavigationTypeValue = NavigationTypeNameDictionary.First().Key;

    AideVisuelleCodeTypeNameDictionary = new Dictionary<string, AideVisuelCodeType>();
    AideVisuelleCodeTypeNameDictionary["Facile"] = AideVisuelCodeType.ActionsFaitesEtAFaire;
    AideVisuelleCodeTypeNameDictionary["Normal"] = AideVisuelCodeType.ActionsFaites;
    // Defaults to the last enumerated aid key.
    CurrentAideVisuellesCodeTypeValue = AideVisuelleCodeTypeNameDictionary.Last().Key;
  }
}
