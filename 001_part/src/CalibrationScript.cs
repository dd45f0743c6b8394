/*
 * Runs the touch calibration screen and then a detection check. Until calibrated, the user holds
 * four touches on a target that visits four viewport corners in turn. After a short settling time
 * at each corner, the pairwise touch distances are sampled and the overall minimum and maximum are
 * tracked. Moving past the last corner saves these values through CalibrationManager and switches
 * to check mode. Check mode is also entered at once in the editor or when a calibration already
 * exists. In check mode, holding a detected square near the screen centre for TimeToWait seconds
 * loads the menu scene. The _calibrationSucceeded flag chooses between the two branches of Update.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class CalibrationScript : MonoBehaviour
{
  /// <summary>
  /// Seconds spent at each corner. The first second is settling time, and the remaining two seconds
  /// are sampling time.
  /// </summary>
  const float TimeToWait = 3f;
  /// <summary>
  /// Starts at infinity so the first sample always becomes the minimum. _distanceMax starts at 0
  /// for the same reason.
  /// </summary>
  float _distanceMin = Mathf.Infinity;
  float _distanceMax;
  bool _calibrationSucceeded;
  float _validTouchCountTime;
  float _totalCenterTime;
  Vector3[] _cornerPositions;
  ImageState _imageState;
  int _currentCorner;
  Sprite _circleRingSprite;
  Sprite _tickSprite;
  public Image CenterImage;
  public GameObject ScanCorner;
  public Text IndicationText;
  public Color CalibrationSpinnerColor;
  public Color ContinueSpinnerColor;
  public Color TickColor;
  /// <summary>
  /// Setting an index below 4 moves the target and the hint text to that corner. Setting 4 computes
  /// precision as max minus min and saves the calibration, then ends calibration. For example, min
  /// 80 and max 120 give precision 40.
  /// </summary>
  int CurrentCorner
  {
    get => _currentCorner;
    set
    {
      if (value < _cornerPositions.Length)
      {
        ScanCorner.transform.position = _cornerPositions[value];
        IndicationText.transform.position = Camera.main.WorldToScreenPoint(_cornerPositions[value]);
      }
      else
      {
        float precision = _distanceMax - _distanceMin;
        CalibrationManager.SaveConfiguration(new CalibrationConfiguration(_distanceMin,
                                                                          _distanceMax,
                                                                          precision));
        OnCalibrationSuccess();
      }
      _currentCorner = value;
    }
  }
  /// <summary>
  /// The spinner states use the ring sprite with its fill reset to empty and rotated 180°. The tick
  /// state uses a full, unrotated fill.
  /// </summary>
  public ImageState ImageState
  {
    get => _imageState;
    set
    {
      _imageState = value;
      if (ImageState == ImageState.CalibrationSpinner
          || ImageState == ImageState.ContinueSpinner)
      {
        CenterImage.color = ImageState == ImageState.CalibrationSpinner
                            ? CalibrationSpinnerColor
                            : ContinueSpinnerColor;
        CenterImage.sprite = _circleRingSprite;
        CenterImage.fillAmount = 0f;
        CenterImage.transform.rotation = Quaternion.Euler(new Vector3(0, 0, 180f));
      }
      else
      {
        CenterImage.color = TickColor;
        CenterImage.sprite = _tickSprite;
        CenterImage.fillAmount = 1f;
        CenterImage.transform.rotation = Quaternion.identity;
      }
    }
  }

  void Awake()
  {
    _circleRingSprite = Resources.Load<Sprite>("Images/CircleRing");
    _tickSprite = Resources.Load<Sprite>("Images/Tick");
    ImageState = ImageState.CalibrationSpinner;
    // Skips to check mode in the editor or when this resolution already has a calibration. This
    // destroys ScanCorner, but the corner positions are still computed below.
    if (Application.isEditor || CalibrationManager.LoadConfiguration() != null)
    {
      OnCalibrationSuccess();
    }

    // Four points 10 units in front of the camera, in the order top-right, bottom-right,
    // bottom-left, top-left. The viewport's y axis points up.
    _cornerPositions = new[]
    {
      Camera.main.ViewportToWorldPoint(new Vector3(.75f, .75f, 10f)),
      Camera.main.ViewportToWorldPoint(new Vector3(.75f, .25f, 10f)),
      Camera.main.ViewportToWorldPoint(new Vector3(.25f, .25f, 10f)),
      Camera.main.ViewportToWorldPoint(new Vector3(.25f, .75f, 10f))
    };
  }

  void Start()
  {
    // Already calibrated in Awake: the corner targets are not used.
    if (_calibrationSucceeded)
    {
      return;
    }
    // Scales the target by the diagonal from corner 0 (0.75, 0.75) to corner 2 (0.25, 0.25), which
    // is half the viewport on each axis.
    ScanCorner.transform.localScale = _cornerPositions[0] - _cornerPositions[2];
    // Goes through the setter so the target and the text move to the first corner.
    CurrentCorner = 0;
  }

  void Update()
  {
    if (!_calibrationSucceeded)
    {
      // Time accumulates only while the input stays valid. Any invalid frame restarts the count
      // from zero, so a corner needs 3 uninterrupted seconds.
      _validTouchCountTime += Time.deltaTime;
      if (!IsInputValid())
      {
        _validTouchCountTime = 0f;
      }
      if (_validTouchCountTime > 1f)
      {
        // IsInputValid guarantees exactly four touches here, so Choose yields 6 pairs and
        // therefore 6 distances.
        List<float> distances = Combinations.Choose(Input.touches, 2)
                                            .ConvertAll(touchPair =>
                                            {
                                              Vector3 touch1 = new Vector3(touchPair[0].position.x,
                                                                           touchPair[0].position.y);
                                              Vector3 touch2 = new Vector3(touchPair[1].position.x,
                                                                           touchPair[1].position.y);
                                              return Vector3.Distance(touch1, touch2);
                                            });
        distances.Sort();
        // After an ascending sort, this drops indices 4 and 5, the two largest distances. For four
        // points on a square, those are the diagonals. The four shorter distances are kept.
        distances.RemoveRange(4,2);
        _distanceMin = Mathf.Min(_distanceMin, distances.Min());
        _distanceMax = Mathf.Max(_distanceMax, distances.Max());
        // Each corner fills one quarter of the ring. For example, at corner 2 with t = 2 s, the
        // fill is (2 − 1) × 0.125 + 2 × 0.25 = 0.625, and it reaches 0.75 at t = 3 s.
        CenterImage.fillAmount = (_validTouchCountTime - 1f) * 0.125f + CurrentCorner * 0.25f;
      }
      if (_validTouchCountTime > TimeToWait)
      {
        _validTouchCountTime = 0f;
        // Incrementing from 3 to 4 triggers the save and the switch to check mode in the
        // CurrentCorner setter.
        CurrentCorner++;
      }
    }
    else
    {
      bool squareInCenter = false;
      // Re-reads the calibration file every frame and passes it to SquareProcessor. Each square is
      // drawn as a red cross for feedback.
      foreach (Square square in SquareProcessor.GetSquares(CalibrationManager.LoadConfiguration()))
      {
        Vector2 squareCenter = square.Center;
        VisualDebug.DrawCross(Camera.main.ScreenToWorldPoint(new Vector3(squareCenter.x,
                                                                         squareCenter.y,
                                                                         1f)),
                              Color.red,
                              2f,
                              .06f,
                              square.RightMostRotation);
        // A square counts as centred when its world position lies within 2 units of the camera
        // position. Later squares are still drawn but are no longer tested.
        if (!squareInCenter &&
            Vector3.Distance(Camera.main.ScreenToWorldPoint(new Vector3(squareCenter.x,
                                                                        squareCenter.y)),
                             Camera.main.transform.position) <= 2f)
        {
          squareInCenter = true;
        }
      }
      if (squareInCenter)
      {
        // A zero timer marks the first centred frame. Switching to the continue spinner here
        // resets the fill to empty.
        if (_totalCenterTime == 0f)
        {
          ImageState = ImageState.ContinueSpinner;
        }
        _totalCenterTime += Time.deltaTime;
        CenterImage.fillAmount = Mathf.Min(_totalCenterTime / TimeToWait, 1f);
        // Reaching 3 s of continuous centring loads the menu.
        if (_totalCenterTime >= TimeToWait)
        {
          Continue();
        }
      }
      else
      {
        // Losing the square resets the timer, so the next centring starts over from the spinner.
        _totalCenterTime = 0f;
        ImageState = ImageState.Tick;
      }
    }
  }

  void OnCalibrationSuccess()
  {
    _calibrationSucceeded = true;
    // The guard lets this run whether or not the target has already been removed.
    if (ScanCorner != null)
    {
      Destroy(ScanCorner);
    }
    ImageState = ImageState.Tick;
    IndicationText.color = Color.white;
    IndicationText.text = "Calibration terminée, vous pouvez maintenant vérifier que la détection " +
                          "fonctionne correctement";
    // Places the message above the centre image, offset by 0.75 of the image's rect height.
    IndicationText.transform.position = CenterImage.transform.position +
                                        new Vector3(0,CenterImage
                                            .GetComponent<RectTransform>().rect.height * 0.75f);
  }

  static void Continue()
  {
    SceneManager.LoadScene("menu");
  }

  /// <summary>
  /// Input is valid only with exactly four touches, each of whose rays hits ScanCorner's 2D
  /// collider. A single touch that misses the target makes the whole frame invalid.
  /// </summary>
  bool IsInputValid()
  {
    if (Input.touchCount != 4)
    {
      return false;
    }
    foreach (Touch touch in Input.touches)
    {
      Ray cameraRay = Camera.main.ScreenPointToRay(new Vector3(touch.position.x,
                                                               touch.position.y,
                                                               Camera.main.transform.position.z));
      List<GameObject> hitObjects = Physics2D.RaycastAll(cameraRay.origin,
                                                          cameraRay.direction,
                                                          Mathf.Infinity)
                                        .ToList()
                                        .ConvertAll(raycastHit => raycastHit.transform.gameObject);
      if (!hitObjects.Contains(ScanCorner))
      {
        return false;
      }
    }
    return true;
  }
}

/// <summary>
/// Choose returns every n-element combination in index order, each as its own array. For example,
/// choosing 2 from 4 items gives (0,1), (0,2), (0,3), (1,2), (1,3), (2,3).
/// </summary>
public static class Combinations {
  public static List<T[]> Choose<T>(this IList<T> array, int n) {
    List<T[]> allResults = new List<T[]>();
    _choose(array, n, 0, new T[n], allResults);
    return allResults;
  }

  /// <summary>
  /// len counts the slots left to fill, and result.Length − len is the next slot to fill. The loop
  /// bound leaves enough items for the remaining slots. A clone is stored because result is reused
  /// as a buffer across the recursion.
  /// </summary>
  static void _choose<T>(IList<T> arr, int len, int startPosition, T[] result, ICollection<T[]> allResults) {
    if (len == 0) {
      allResults.Add((T[])result.Clone());
      return;
    }

    for (int i = startPosition; i <= arr.Count - len; i++) {
      result[result.Length - len] = arr[i];
      _choose(arr, len - 1, i + 1, result, allResults);
    }
  }
}
