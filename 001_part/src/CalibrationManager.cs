/*
 * Persists calibration values in one JSON file that is shared by every resolution. Save and
 * per-resolution delete both read the whole file, change only the entry for the current
 * resolution, and write the file back, so entries for other resolutions survive. Load and delete
 * check CalibrationFileExists first and return quietly when the file or the entry is absent.
 * CalibrationPath and ResolutionKey are recomputed on each access.
 */
using System.IO;
using JSONObjectLibrary;
using UnityEngine;

/// <summary>
/// Stores one calibration per screen resolution in a single JSON file under the streaming assets
/// folder (the persistent data folder on Android and iOS, where streaming assets are read-only),
/// keyed by ResolutionKey such as "1920x1080".
/// </summary>
public static class CalibrationManager
{
  public const string MinimumKey = "Minimum";
  public const string MaximumKey = "Maximum";
  public const string PrecisionKey = "Precision";
  /// <summary>
  /// Read from the current Screen size on every access. A resolution change between saving and
  /// loading therefore targets a different entry, and LoadConfiguration then returns null.
  /// </summary>
  public static string ResolutionKey => Screen.width + "x" + Screen.height;

  static string CalibrationPath => Path.Combine(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer
                                                ? Application.persistentDataPath : Application.streamingAssetsPath, "calibration.json");

  public static CalibrationConfiguration LoadConfiguration()
  {
    if (!CalibrationFileExists())
    {
      return null;
    }
    // The whole file is parsed on every call; nothing is cached between calls.
    JSONObject json = new JSONObject(File.ReadAllText(CalibrationPath), -2, false, false);
    if (!json.HasField(ResolutionKey))
    {
      return null;
    }
    JSONObject field = json.GetField(ResolutionKey);
    // Reads the float value (.f) of each of the three fields stored by SaveConfiguration under the
    // same key names.
    return new CalibrationConfiguration(field.GetField(MinimumKey).f, field.GetField(MaximumKey).f, field.GetField(PrecisionKey).f);
  }

  public static void SaveConfiguration(CalibrationConfiguration config)
  {
    // A missing file starts from an empty object. Otherwise the existing object is kept, and
    // SetField below replaces only the current resolution's entry.
    JSONObject json = CalibrationFileExists() ? new JSONObject(File.ReadAllText(CalibrationPath), -2, false, false) : new JSONObject();
    JSONObject configJson = new JSONObject();
    configJson.SetField(MinimumKey, new JSONObject(config.Minimum));
    configJson.SetField(MaximumKey, new JSONObject(config.Maximum));
    configJson.SetField(PrecisionKey, new JSONObject(config.Precision));
    json.SetField(ResolutionKey, configJson);
    File.WriteAllText(CalibrationPath, json.Print(true));
  }

  public static void DeleteCurrentConfiguration()
  {
    if (!CalibrationFileExists())
    {
      return;
    }
    JSONObject json = new JSONObject(File.ReadAllText(CalibrationPath), -2, false, false);
    if (!json.HasField(ResolutionKey))
    {
      return;
    }
    json.RemoveField(ResolutionKey);
    // When the last resolution entry is removed, the file itself is deleted, so
    // CalibrationFileExists reports false afterwards.
    if (json.keys.Count == 0)
    {
      File.Delete(CalibrationPath);
    }
    else
    {
      File.WriteAllText(CalibrationPath, json.Print(true));
    }
  }

  public static void DeleteAllConfigurations()
  {
    if (CalibrationFileExists())
    {
      File.Delete(CalibrationPath);
    }
  }

  public static bool CalibrationFileExists()
  {
    return File.Exists(CalibrationPath);
  }
}

/// <summary>
/// Holds one calibration as plain float fields. CalibrationScript fills them with pairwise touch
/// distances in screen pixels, and Precision is Maximum minus Minimum.
/// </summary>
public class CalibrationConfiguration {
  public float Minimum;
  public float Maximum;
  public float Precision;

  public CalibrationConfiguration(float minimum, float maximum, float precision) {
    Minimum = minimum;
    Maximum = maximum;
    Precision = precision;
  }
}
